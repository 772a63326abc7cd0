/*
 * Reads the team list from an XML text resource fetched through ServiceResources.Load, with
 * XmlSerializer turning each team item under teams into a Team.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;



[System.Serializable]
public class TeamsContainer {
    /// <summary>
    /// Team's XmlAttribute members are read from attributes on each team element; name and the
    /// standings come from child elements.
    /// </summary>
    [XmlArrayAttribute("teams"), XmlArrayItemAttribute("team")]
    public List<Team> teams = new List<Team>();

    public static TeamsContainer Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(TeamsContainer));
        TextAsset _xml = ServiceResources.Load(path);

        StringReader reader = new StringReader(_xml.text);

        return serializer.Deserialize(reader) as TeamsContainer;
    }
}
