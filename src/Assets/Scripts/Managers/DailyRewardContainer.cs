using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class DailyReward
{
    [XmlAttribute("day")]
    public int day;
    // "coins", or the kind of item given: "team", "ball", "field"
    [XmlAttribute("type")]
    public string type;
    // the item id (type team/ball/field)
    [XmlAttribute("id")]
    public string id;
    // the coins given (type coins)
    [XmlAttribute("count")]
    public int count;
}

/// <summary>
/// Rewards are kept in file order. Nothing here sorts them by day or rejects duplicate days.
/// </summary>
[System.Serializable]
public class DailyRewardContainer
{
    [XmlArray("rewards"), XmlArrayItem("reward")]
    public List<DailyReward> rewards = new List<DailyReward>();

    /// <summary>
    /// Deserialization throws if the asset text is not well-formed XML of this shape.
    /// </summary>
    public static DailyRewardContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof(DailyRewardContainer));
        var text = ServiceResources.Load(path);
        return serializer.Deserialize(new StringReader(text.text)) as DailyRewardContainer;
    }
}

public class DayliRewards
{
    [System.Serializable]
    public class Skin
    {
    }
}
