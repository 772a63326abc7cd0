/*
 * Defines the XML shape of buff placement configs and loads them. Load fetches a text resource by
 * path through ServiceResources, and XmlSerializer maps its configs element into BuffConfig
 * entries. Each BuffConfig has a level attribute and three lists, low, middle and hard. Each list
 * holds groups whose buffs entries give an id, a place and a buff name as attributes. The three
 * tier classes have identical fields, and the tiers are distinguished only by the element names
 * set on BuffConfig.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class BuffConfig
{
	/// <summary>
	/// A missing level attribute leaves the default value of 0.
	/// </summary>
	[XmlAttribute("level")]
	public int level;

	[XmlArray("type_buff_low")]
	[XmlArrayItem("buffs_low")]
	public List<TypeBuffConfLow> typeBuffsLow = new List<TypeBuffConfLow>();
		
	[XmlArray("type_buff_middle")]
	[XmlArrayItem("buffs_middle")]
	public List<TypeBuffConfMiddle> typeBuffsMiddle = new List<TypeBuffConfMiddle>();
	
	[XmlArray("type_buff_hard")]
	[XmlArrayItem("buffs_hard")]
	public List<TypeBuffConfHard> typeBuffsHard = new List<TypeBuffConfHard>();
}

[Serializable]
public class TypeBuffLow
{
	[XmlAttribute("id")]
	public int id;

	/// <summary>
	/// Parsed as an integer, so a non-numeric place makes deserialization throw.
	/// </summary>
	[XmlAttribute("place")]
	public int place;
	
	[XmlAttribute("buff")]
	public string buff;
}

[Serializable]
public class TypeBuffConfLow
{
	[XmlArray("buffs")]
	[XmlArrayItem("buff")]
	public List<TypeBuffLow> typeBuff = new List<TypeBuffLow>();
}


[Serializable]
public class TypeBuffMiddle
{
	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("place")]
	public int place;
	
	[XmlAttribute("buff")]
	public string buff;
}

[Serializable]
public class TypeBuffConfMiddle
{
	[XmlArray("buffs")]
	[XmlArrayItem("buff")]
	public List<TypeBuffMiddle> typeBuff = new List<TypeBuffMiddle>();
}

[Serializable]
public class TypeBuffHard
{
	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("place")]
	public int place;
	
	[XmlAttribute("buff")]
	public string buff;
}

[Serializable]
public class TypeBuffConfHard
{
	[XmlArray("buffs")]
	[XmlArrayItem("buff")]
	public List<TypeBuffHard> typeBuff = new List<TypeBuffHard>();
}

[Serializable]
public class BuffContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<BuffConfig> configs = new List<BuffConfig>();

	/// <summary>
	/// With no XmlRoot attribute, the root element must be named BuffContainer. Malformed XML or a
	/// wrong root makes Deserialize throw InvalidOperationException; the as-cast does not absorb
	/// that.
	/// </summary>
	public static BuffContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(BuffContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as BuffContainer;
	}
}
