/*
 * Data classes mapped to XML for wave setup. A container holds a "waves" list, and each wave has a
 * buff count, a buff cooldown, weights per buff kind and a "packs" list. Each pack holds a prefab
 * name and a delay. Load reads the text asset through ServiceResources and deserializes it with
 * XmlSerializer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
public class ZombieWave
{
    [XmlAttribute("buffs")]
    public int buffCount;
    [XmlAttribute("buffCooldown")]
    public float buffCooldown;
    [XmlAttribute("freezeWeight")]
    public int freezeWeight;
    [XmlAttribute("bombWeight")]
    public int bombWeight;
    [XmlAttribute("multiplierWeight")]
    public int multiplierWeight;
    [XmlAttribute("speedWeight")]
    public int speedWeight;
    [XmlArray("packs")]
    [XmlArrayItem("pack")]
    public List<ZombiePack> zombiePacks = new List<ZombiePack>();
}

[Serializable]
public class ZombiePack
{
    [XmlAttribute("prefabName")]
    public string packPrefabName;
    [XmlAttribute("delay")]
    public float delay;
}

public class ZombieWaveContainer
{
    
    [XmlArray("waves")]
    [XmlArrayItem("wave")]
    public List<ZombieWave> configs = new List<ZombieWave>();

    /// <summary>
    /// No root name is given, so XmlSerializer expects the root element to be named after the
    /// class. A null asset from ServiceResources would throw on _xml.text.
    /// </summary>
    public static ZombieWaveContainer Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ZombieWaveContainer));
        TextAsset _xml = ServiceResources.Load(path);
        return serializer.Deserialize(new System.IO.StringReader(_xml.text)) as ZombieWaveContainer;
    }
}
