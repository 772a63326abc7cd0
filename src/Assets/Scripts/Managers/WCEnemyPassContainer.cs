/*
 * Parses XML text into lists of integer records, each carrying level, collision_number and pass
 * attributes. Five container classes share one layout: a list element named enemy_passes holding
 * enemy_pass items, each read into one of five record classes with identical fields. Each
 * container's Load fetches text through ServiceResources by path, while LoadFromText, where the
 * class has it, parses a string already in memory. Both build an XmlSerializer for the container
 * type and return the filled object.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class WCEnemyPassContainerGroup
{
    /// <summary>
    /// The list is created here, so a document without an enemy_passes element yields an empty list
    /// rather than null; each enemy_pass child is appended in document order.
    /// </summary>
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPassGroup> wcEnemyPasses = new List<WCEnemyPassGroup>();

    /// <summary>
    /// With no XmlRoot attribute, the serializer expects the root element to carry the class name,
    /// so the file must open with a WCEnemyPassContainerGroup element; malformed XML or a different
    /// root makes Deserialize throw InvalidOperationException.
    /// </summary>
    public static WCEnemyPassContainerGroup Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroup));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as WCEnemyPassContainerGroup;
    }

    /// <summary>
    /// Same parsing as Load without the resource lookup, so callers can pass XML obtained some
    /// other way.
    /// </summary>
    public static WCEnemyPassContainerGroup LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroup));
        return serializer.Deserialize(new StringReader(text)) as WCEnemyPassContainerGroup;
    }
}
/// <summary>
/// Same layout as the container above; only the expected root element name and the item type
/// differ, so a file written for one container will not load into another.
/// </summary>
[System.Serializable]
public class WCEnemyPassContainerGroupHard
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPassGroupHard> wcEnemyPasses = new List<WCEnemyPassGroupHard>();

    public static WCEnemyPassContainerGroupHard Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroupHard));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as WCEnemyPassContainerGroupHard;
    }

    public static WCEnemyPassContainerGroupHard LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroupHard));
        return serializer.Deserialize(new StringReader(text)) as WCEnemyPassContainerGroupHard;
    }
}
[System.Serializable]
public class WCEnemyPassContainerGroupNormal
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPassGroupNormal> wcEnemyPasses = new List<WCEnemyPassGroupNormal>();

    public static WCEnemyPassContainerGroupNormal Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroupNormal));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as WCEnemyPassContainerGroupNormal;
    }

    public static WCEnemyPassContainerGroupNormal LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerGroupNormal));
        return serializer.Deserialize(new StringReader(text)) as WCEnemyPassContainerGroupNormal;
    }
}
[System.Serializable]
public class WCEnemyPassContainerHard
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPassHard> wcEnemyPasses = new List<WCEnemyPassHard>();

    public static WCEnemyPassContainerHard Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerHard));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as WCEnemyPassContainerHard;
    }

    public static WCEnemyPassContainerHard LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainerHard));
        return serializer.Deserialize(new StringReader(text)) as WCEnemyPassContainerHard;
    }
}
[System.Serializable]
public class WCEnemyPassContainer
{
    [XmlArray("enemy_passes"), XmlArrayItem("enemy_pass")]
    public List<WCEnemyPass> wcEnemyPasses = new List<WCEnemyPass>();

    /// <summary>
    /// Expects a root element named WCEnemyPassContainer, following the same class-name rule as the
    /// other containers.
    /// </summary>
    public static WCEnemyPassContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(WCEnemyPassContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as WCEnemyPassContainer;
    }
}
[System.Serializable]
public class WCEnemyPass
{
    /// <summary>
    /// An enemy_pass element that omits this attribute leaves the field at 0, while a value that is
    /// not an integer makes deserialization throw.
    /// </summary>
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
[System.Serializable]
public class WCEnemyPassHard
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
[System.Serializable]
public class WCEnemyPassGroup
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
[System.Serializable]
public class WCEnemyPassGroupNormal
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
/// <summary>
/// Fields map to attributes exactly as in the other record classes, so the same enemy_pass element
/// fills each of them identically.
/// </summary>
[System.Serializable]
public class WCEnemyPassGroupHard
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("collision_number")]
    public int collisionNumber;
    [XmlAttribute("pass")]
    public int pass;
}
