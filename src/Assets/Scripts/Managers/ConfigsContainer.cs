/*
 * Models and loads per-level bot lists. Each config carries a level attribute and bots given by
 * id, probability and count. Load deserializes the text resource at the given path into a
 * ConfigsContainer root with XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;


[Serializable]
public class Config
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<Botconf> bots = new List<Botconf>();
}

[Serializable]
public class Botconf
{
	[XmlAttribute("id")]	
	public string id;
	
	/// <summary>
	/// Data must spell this attribute probablity; a correctly spelled probability attribute would
	/// be ignored and leave 0.
	/// </summary>
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class ConfigsContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<Config> configs = new List<Config>();
	
	public static ConfigsContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(ConfigsContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as ConfigsContainer;		
	}
}
