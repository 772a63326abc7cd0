/*
 * Holds EPLScore entries read from XML: Load reads a TextAsset through ServiceResources and
 * deserializes its text, expecting a scores element that wraps score items.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Serialization;

[Serializable]
public class EPLScoresContainer
{
    [XmlArray("scores"), XmlArrayItem("score")]
    public List<EPLScore> scores = new List<EPLScore>();

    public static EPLScoresContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(EPLScoresContainer));
        TextAsset asset = ServiceResources.Load(path);
        return serializer.Deserialize(new System.IO.StringReader(asset.text)) as EPLScoresContainer;
    }
}
