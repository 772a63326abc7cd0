/*
 * Turns XML into a list of enemy pass entries, read either from a text resource fetched by path
 * through ServiceResources or from a string already in memory. Both loaders build a new
 * XmlSerializer for the container type and read through a StringReader. The entry classes only
 * hold data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[Serializable]
public class EPLEnemyPassContainerGroup
{

    [XmlArrayAttribute("enemy_passes"), XmlArrayItemAttribute("enemy_pass")]
    public List<EPLEnemyPassGroup> eplEnemyPasses = new List<EPLEnemyPassGroup>();

    public EPLEnemyPassContainerGroup()
    {
    }

    public static EPLEnemyPassContainerGroup Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(EPLEnemyPassContainerGroup));
        TextAsset xml = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(xml.text)) as EPLEnemyPassContainerGroup;
    }

    public static EPLEnemyPassContainerGroup LoadFromText(string text)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(EPLEnemyPassContainerGroup));
        return serializer.Deserialize(new StringReader(text)) as EPLEnemyPassContainerGroup;
    }

}

[Serializable]
public class EPLEnemyPassGroup
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    /// <summary>
    /// With no XML attribute, this is read from a child element named pass rather than from an
    /// attribute.
    /// </summary>
    public int pass;

    public EPLEnemyPassGroup()
    {
    }
}
