/*
 * Models and loads configs whose attributes set a levels amount, a min and max parts amount, an
 * empty count, a coin probability, weights for speed, freeze, bomb and no-buff outcomes, and a
 * speed increase. Each config also holds lists of fields, bots and enemy passes. Load reads the
 * text resource at the given path through ServiceResources and deserializes it with XmlSerializer
 * into an NEConfigsContainer root.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;


[Serializable]
public class NEConfig
{
	[XmlAttribute("levelsAmount")]
	public int levelsAmount;
	
	[XmlAttribute("minPartsAmount")]
	public int minPartsAmount;
	
	[XmlAttribute("maxPartsAmount")]
	public int maxPartsAmount;
	
	[XmlAttribute("emptyCount")]
	public int emptyCount;
	
	[XmlAttribute("coinsProb")]
	public int coinsProb;
	
	[XmlAttribute("speedWeight")]
	public int speedWeight;
	
	[XmlAttribute("freezeWeight")]
	public int freezeWeight;
	
	[XmlAttribute("bombWeight")]
	public int bombWeight;
	
	[XmlAttribute("noBufWeight")]
	public int noBufWeight;
	
	/// <summary>
	/// XmlSerializer parses floats in invariant XML format, so the data must use a decimal point,
	/// for example 0.5.
	/// </summary>
	[XmlAttribute("speedIncrease")]
	public float speedIncrease;

	
	[XmlArray("fields")]
	[XmlArrayItem("field")]
	public List<NEField> fields = new List<NEField>();
	
	[XmlArray("bots")]
	[XmlArrayItem("bot")]
	public List<NEBot> bots = new List<NEBot>();
	
	[XmlArray("enemy_passes")]
	[XmlArrayItem("enemy_pass")]
	public List<NEEnemyPass> enemyPasses = new List<NEEnemyPass>();
}

[Serializable]
public class NEField
{
	[XmlAttribute("id")]
	public string id;
	
	/// <summary>
	/// XML booleans accept true, false, 1 or 0; a capitalised True makes deserialization throw.
	/// </summary>
	[XmlAttribute("isRandom")]
	public bool isRandom;
}

[Serializable]
public class NEBot
{
	/// <summary>
	/// Unlike the string bot ids in the other configs, this id is an int, so a non-numeric id fails
	/// to load.
	/// </summary>
	[XmlAttribute("id")]
	public int id;
	
	[XmlAttribute("probability")]
	public int probability;
}

[Serializable]
public class NEEnemyPass
{
	/// <summary>
	/// The XML name collision_number is mapped to collisionNumber.
	/// </summary>
	[XmlAttribute("collision_number")]
	public int collisionNumber;
	
	[XmlAttribute("pass")]
	public int pass;
}

[Serializable]
public class NEConfigsContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<NEConfig> configs = new List<NEConfig>();
	
	public static NEConfigsContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(NEConfigsContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as NEConfigsContainer;		
	}
}
