using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// Root of the EPL bot config. Each level lists bot ids, each with a weight ("probablity") and a
/// count.
/// </summary>
[Serializable]
public class EPLConfigsContainerGroup
{

    [XmlArrayAttribute("configs"), XmlArrayItemAttribute("config")]
    public List<EPLConfigGroup> eplConfigs = new List<EPLConfigGroup>();

    /// <summary>
    /// Kept public and parameterless because XmlSerializer needs such a constructor.
    /// </summary>
    public EPLConfigsContainerGroup()
    {
    }

    /// <summary>
    /// An absent configs element leaves the list empty rather than null.
    /// </summary>
    public static EPLConfigsContainerGroup Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(EPLConfigsContainerGroup));
        TextAsset xml = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(xml.text)) as EPLConfigsContainerGroup;
    }
}

[Serializable]
public class EPLConfigGroup
{
    [XmlAttribute("level")]
    public int level;

    [XmlArray("bots")]
    [XmlArrayItem("bot")]
    public List<EPLBotconfGroup> bots = new List<EPLBotconfGroup>();
}

[Serializable]
public class EPLBotconfGroup
{
    [XmlAttribute("id")]
    public string id;
    [XmlAttribute("probablity")]
    public int probability;
    [XmlAttribute("count")]
    public int count;
}
