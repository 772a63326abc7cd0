using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Each difficulty tier is a list of groups, and each group is a list of obstacles. The low tier
/// nests as type_obstacle_low, then obstacles_low, then obstacles, then obstacle.
/// </summary>
[Serializable]
public class ObstacleConfig
{
	[XmlAttribute("level")]
	public int level;

	[XmlArray("type_obstacle_low")]
	[XmlArrayItem("obstacles_low")]
	public List<TypeObstaclesConfLow> typeObstaclesLow = new List<TypeObstaclesConfLow>();

	[XmlArray("type_obstacle_middle")]
	[XmlArrayItem("obstacles_middle")]
	public List<TypeObstaclesConfMiddle> typeObstaclesMiddle = new List<TypeObstaclesConfMiddle>();

	[XmlArray("type_obstacle_hard")]
	[XmlArrayItem("obstacles_hard")]
	public List<TypeObstaclesConfHard> typeObstaclessHard = new List<TypeObstaclesConfHard>();
}

/// <summary>
/// The low, middle and hard obstacle types carry the same attributes but are distinct types. One
/// tier's list cannot hold another tier's items.
/// </summary>
[Serializable]
public class TypeObstacleLow
{
	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("place")]
	public int place;

	[XmlAttribute("obstacle")]
	public string obstacle;
}

[Serializable]
public class TypeObstaclesConfLow
{
	[XmlArray("obstacles")]
	[XmlArrayItem("obstacle")]
	public List<TypeObstacleLow> typeObstacle = new List<TypeObstacleLow>();
}

[Serializable]
public class TypeObstacleMiddle
{
	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("place")]
	public int place;

	[XmlAttribute("obstacle")]
	public string obstacle;
}

[Serializable]
public class TypeObstaclesConfMiddle
{
	[XmlArray("obstacles")]
	[XmlArrayItem("obstacle")]
	public List<TypeObstacleMiddle> typeObstacle = new List<TypeObstacleMiddle>();
}

[Serializable]
public class TypeObstacleHard
{
	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("place")]
	public int place;

	[XmlAttribute("obstacle")]
	public string obstacle;
}

[Serializable]
public class TypeObstaclesConfHard
{
	[XmlArray("obstacles")]
	[XmlArrayItem("obstacle")]
	public List<TypeObstacleHard> typeObstacle = new List<TypeObstacleHard>();
}

[Serializable]
public class ObstacleContainer
{
	[XmlArray("configs")]
	[XmlArrayItem("config")]
	public List<ObstacleConfig> configs = new List<ObstacleConfig>();

	/// <summary>
	/// The root element must be ObstacleContainer. A mismatch throws rather than returning null.
	/// </summary>
	public static ObstacleContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(ObstacleContainer));
		var textAsset = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(textAsset.text)) as ObstacleContainer;
	}
}
