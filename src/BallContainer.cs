/*
 * Reads a list of purchasable balls from an XML text resource. Id, price and price type are
 * attributes, while the name is an element that localization can overwrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class Ball
{
	[XmlAttribute]
	public string id { get; set; }

	public string name { get; set; }

	[XmlAttribute] public int price { get; set; }

	[XmlAttribute] public string priceType { get; set; }

	public void SetLocalizedName(string value)
	{
		name = value;
	}
}

[Serializable]
public class BallContainer
{
	/// <summary>
	/// Maps to a "balls" wrapper element holding one "ball" element per entry.
	/// </summary>
	[XmlArray("balls")]
	[XmlArrayItem("ball")]
	public List<Ball> balls = new List<Ball>();

	public static BallContainer Load(string path)
	{
		var serializer = new XmlSerializer(typeof(BallContainer));
		var text = ServiceResources.Load(path);
		return serializer.Deserialize(new StringReader(text.text)) as BallContainer;
	}
}
