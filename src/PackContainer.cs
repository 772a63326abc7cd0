/*
 * Reads purchasable packs from an XML text resource. Each pack has an id attribute and a list of
 * item strings, kept in an "items" element with one "item" per entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class Pack
{
    [XmlAttribute]
    public string id { get; set; }

    [XmlArray("items")]
    [XmlArrayItem("item")]
    public List<string> items = new List<string>();
}

[Serializable]
public class PackContainer
{
    [XmlArray("packs")]
    [XmlArrayItem("pack")]
    public List<Pack> packs = new List<Pack>();

    public static PackContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(PackContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as PackContainer;
    }
}
