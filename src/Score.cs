/*
 * Holds one possible scoreline with a draw flag and a weight, all read as XML attributes.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class Score
{
	[XmlAttribute] public int team1;

	[XmlAttribute] public int team2;

	[XmlAttribute] public bool isDraw;

	[XmlAttribute] public int weight;
}
