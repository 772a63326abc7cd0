/*
 * Models and loads per-level configs. Each config names a team, ball and field, and lists stages,
 * each with a stage number and bots given by id, probability and count. Load reads the text
 * resource at the given path through ServiceResources and deserializes it with XmlSerializer,
 * expecting a CCConfigsContainer root element.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;


[Serializable]
public class CCConfig
{
	[XmlAttribute("level")]
	public int level;

	[XmlAttribute("teamId")]
	public string teamId;

	[XmlAttribute("ballId")]
	public string ballId;

	[XmlAttribute("fieldId")]
	public string fieldId;

	[XmlArray("stages")]
	[XmlArrayItem("stage")]
	public List<CCStageconf> stages = new List<CCStageconf>();
}

[Serializable]
public class CCBotconf
{
	[XmlAttribute("id")]	
	public string id;
	
	/// <summary>
	/// The XML attribute is spelled probablity, so data files must use that spelling even though
	/// the field is named probability.
	/// </summary>
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class CCStageconf
{
	[XmlAttribute("stageNumber")]
	public int stageNumber;
	
	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<CCBotconf> bots = new List<CCBotconf>();
}

[Serializable]
public class CCConfigsContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<CCConfig> configs = new List<CCConfig>();
	
	/// <summary>
	/// Deserialize throws on malformed XML or on a root element not named CCConfigsContainer.
	/// </summary>
	public static CCConfigsContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(CCConfigsContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as CCConfigsContainer;		
	}
}
