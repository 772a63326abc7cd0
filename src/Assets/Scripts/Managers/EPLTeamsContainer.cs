using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

/// <summary>
/// One team element. Fields with XmlAttribute are read from attributes. name has no attribute, so
/// it is read from a child element called "name".
/// </summary>
[Serializable]
public class EPLTeamXML
{
    [XmlAttribute("id")]
    public string id;
    public string name;
    [XmlAttribute("rating")]
    public int rating;
    [XmlAttribute("complexity")]
    public int complexity;
    [XmlAttribute("price")]
    public int price;
    [XmlAttribute("priceType")]
    public string priceType;

    public EPLTeamXML()
    {
    }
}

[Serializable]
public class EPLTeamsContainer
{

    [XmlArrayAttribute("teams"), XmlArrayItemAttribute("team")]
    public List<EPLTeamXML> teams = new List<EPLTeamXML>();

    public EPLTeamsContainer()
    {
    }

    /// <summary>
    /// The root element must be named EPLTeamsContainer. A different root or malformed text makes
    /// Deserialize throw.
    /// </summary>
    public static EPLTeamsContainer Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(EPLTeamsContainer));
        TextAsset xml = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(xml.text)) as EPLTeamsContainer;
    }
}
