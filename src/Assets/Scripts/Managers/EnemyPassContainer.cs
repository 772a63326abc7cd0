using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class EnemyPass
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}

/// <summary>
/// If the enemy_passes element is missing, enemyPasses stays the empty list created here rather
/// than null.
/// </summary>
[System.Serializable]
public class EnemyPassContainer
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<EnemyPass> enemyPasses = new List<EnemyPass>();

    public static EnemyPassContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(EnemyPassContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as EnemyPassContainer;
    }

    /// <summary>
    /// Parses the same way as Load, but from text the caller already holds, so no resource lookup
    /// happens.
    /// </summary>
    public static EnemyPassContainer LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(EnemyPassContainer));
        return serializer.Deserialize(new StringReader(text)) as EnemyPassContainer;
    }
}
