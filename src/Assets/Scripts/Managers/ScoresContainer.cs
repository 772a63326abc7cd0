/*
 * Loads a score list from an XML text resource: ServiceResources.Load fetches the asset and
 * XmlSerializer reads it into this container.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;



[System.Serializable]
public class ScoresContainer {
    /// <summary>
    /// Each score child of the scores element becomes one Score entry.
    /// </summary>
    [XmlArrayAttribute("scores"), XmlArrayItemAttribute("score")]
	public List<Score> scores = new List<Score>();

	public static ScoresContainer Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ScoresContainer));
		TextAsset _xml = ServiceResources.Load(path);

		StringReader reader = new StringReader(_xml.text);

        return serializer.Deserialize(reader) as ScoresContainer;
	}
}
