/*
 * XML-attribute record of two team scores, a draw flag and a weight.
 */
using System.Xml.Serialization;
using System;

[Serializable]
public class EPLScore
{
    [XmlAttribute]
    public int team1;
    [XmlAttribute]
    public int team2;
    [XmlAttribute]
    public bool isDraw;
    [XmlAttribute]
    public int weight;

    public EPLScore() { }
}
