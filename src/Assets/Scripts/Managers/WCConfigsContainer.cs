/*
 * Models and loads per-level bot lists, with an id, probability and count for each bot. Load
 * deserializes through WCConfigsContainer, whose configs list holds WCConfig entries with
 * WCBotconf bots. The group, group hard, group normal, hard and normal classes repeat the same
 * level-and-bots shape with their own bot item types, and each maps the same level, bots, bot, id,
 * probablity and count names.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class WCConfig
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconf> bots = new List<WCBotconf>();
}

[Serializable]
public class WCBotconf
{
	[XmlAttribute("id")]	
	public string id;
	
	/// <summary>
	/// The XML attribute is spelled probablity here, as in every bot class in this file.
	/// </summary>
	[XmlAttribute("probablity")]
	public int probability;
	
	/// <summary>
	/// Parsed as an int, so an empty or non-numeric count makes loading throw.
	/// </summary>
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class WCConfigGroup
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconfGroup> bots = new List<WCBotconfGroup>();
}

[Serializable]
public class WCBotconfGroup
{
	[XmlAttribute("id")]	
	public string id;
	
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}


[Serializable]
public class WCConfigGroupHard
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconfGroupHard> bots = new List<WCBotconfGroupHard>();
}

[Serializable]
public class WCBotconfGroupHard
{
	[XmlAttribute("id")]	
	public string id;
	
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}


[Serializable]
public class WCConfigGroupNormal
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconfGroupNormal> bots = new List<WCBotconfGroupNormal>();
}

[Serializable]
public class WCBotconfGroupNormal
{
	[XmlAttribute("id")]	
	public string id;
	
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class WCConfigHard
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconfHard> bots = new List<WCBotconfHard>();
}

[Serializable]
public class WCBotconfHard
{
	[XmlAttribute("id")]	
	public string id;
	
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class WCConfigNormal
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<WCBotconfNormal> bots = new List<WCBotconfNormal>();
}

[Serializable]
public class WCBotconfNormal
{
	[XmlAttribute("id")]	
	public string id;
	
	[XmlAttribute("probablity")]
	public int probability;
	
	[XmlAttribute("count")]
	public int count;
}

[Serializable]
public class WCConfigsContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<WCConfig> configs = new List<WCConfig>();
	
	/// <summary>
	/// The resource's text is wrapped in a StringReader because XmlSerializer reads from a
	/// TextReader. Since no XmlRoot attribute renames the root, it must be named
	/// WCConfigsContainer, or Deserialize throws.
	/// </summary>
	public static WCConfigsContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(WCConfigsContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as WCConfigsContainer;		
	}
}
