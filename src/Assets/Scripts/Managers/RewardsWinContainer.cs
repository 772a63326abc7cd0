using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class RewardWin
{
    [XmlAttribute("level")]
    public int level;
    [XmlAttribute("count")]
    public int count;
}

/// <summary>
/// The root element must be RewardsWinContainer. Each reward gives a level and a count, and either
/// reads as 0 when its attribute is missing.
/// </summary>
[System.Serializable]
public class RewardsWinContainer
{
    [XmlArray("rewards"), XmlArrayItem("reward")]
    public List<RewardWin> rewards = new List<RewardWin>();

    public static RewardsWinContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(RewardsWinContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as RewardsWinContainer;
    }
}
