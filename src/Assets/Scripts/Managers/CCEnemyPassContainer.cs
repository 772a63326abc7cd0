using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One row per level and collision_number. All three values are attributes and read as 0 when
/// absent.
/// </summary>
[System.Serializable]
public class CCEnemyPass
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}

[System.Serializable]
public class CCEnemyPassContainer
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<CCEnemyPass> ccEnemyPasses = new List<CCEnemyPass>();

    public static CCEnemyPassContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(CCEnemyPassContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as CCEnemyPassContainer;
    }
}
