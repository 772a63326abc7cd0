/*
 * Reads a fixture list from an XML text resource fetched by path: a games list of numbered
 * matchdays, each holding the matches played on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

[Serializable]
public class EPLGamesContainer
{

    [XmlArrayAttribute("games"), XmlArrayItemAttribute("matchday")]
    public List<MatchdayXML> matchdays = new List<MatchdayXML>();

    public EPLGamesContainer()
    {
    }

    public static EPLGamesContainer Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(EPLGamesContainer));
        TextAsset xml = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(xml.text)) as EPLGamesContainer;
    }
}

[Serializable]
public class MatchdayXML
{
    [XmlAttribute("number")]
    public int number;

    /// <summary>
    /// XmlElement on a list drops the wrapper element, so each match element sits directly inside
    /// its matchday element.
    /// </summary>
    [XmlElement("match")]
    public List<MatchXML> matches = new List<MatchXML>();

    public MatchdayXML()
    {
    }
}

[Serializable]
public class MatchXML
{
    // EPL team ids (epl_teams); team1 plays at home
    [XmlAttribute("team1")]
    public string team1;
    [XmlAttribute("team2")]
    public string team2;

    /// <summary>
    /// The empty constructor lets XmlSerializer create each match before it fills in the
    /// attributes.
    /// </summary>
    public MatchXML()
    {
    }
}
