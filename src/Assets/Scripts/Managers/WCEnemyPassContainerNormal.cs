/*
 * Turns XML text, taken either from a resource at a path or passed in directly, into a container
 * holding a list of enemy pass records, each carrying integer level, collision number and pass
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class WCEnemyPassContainerNormal
{    
    /// <summary>
    /// Items are read from enemy_pass elements nested under an enemy_passes element.
    /// </summary>
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPassNormal> wcEnemyPasses = new List<WCEnemyPassNormal>();

    public static WCEnemyPassContainerNormal Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerNormal));
        var text = ServiceResources.Load(path);
        // Parses the text of the loaded resource.
        return serializer.Deserialize(new System.IO.StringReader(text.text)) as WCEnemyPassContainerNormal;
    }

    public static WCEnemyPassContainerNormal LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerNormal));
        return serializer.Deserialize(new System.IO.StringReader(text)) as WCEnemyPassContainerNormal;
    }
}

[System.Serializable]
public class WCEnemyPassNormal
{
    /// <summary>
    /// All three values are read from XML attributes, not child elements.
    /// </summary>
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
