/*
 * Reads a list of purchasable crazy teams from an XML text resource, in the same layout as the
 * ball and field catalogs: attributes for id, price and price type, and a name element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CrazyTeam
{
    [XmlAttribute]
    public string id { get; set; }

    public string name { get; set; }

    [XmlAttribute]
    public int price { get; set; }

    [XmlAttribute]
    public string priceType { get; set; }

    public void SetLocalizedName(string value)
    {
        name = value;
    }
}

[Serializable]
public class CrazyTeamsContainer
{
    [XmlArray("teams")] [XmlArrayItem("team")]
    public List<CrazyTeam> teams = new List<CrazyTeam>();

    public static CrazyTeamsContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(CrazyTeamsContainer));
        var text = ServiceResources.Load(path);
        // If the XML is malformed, the serializer's exception reaches the caller.
        return serializer.Deserialize(new StringReader(text.text)) as CrazyTeamsContainer;
    }
}
