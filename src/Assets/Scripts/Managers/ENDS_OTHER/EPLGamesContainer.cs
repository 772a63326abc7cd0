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
        TextAsset xml = ServiceResources.Load(path) as TextAsset;
        return serializer.Deserialize(new StringReader(xml.text)) as EPLGamesContainer;
    }
}
