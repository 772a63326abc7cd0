/*
 * Serializable record of a name and an isReward flag, both set by its constructor.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[Serializable]
public class SocialReward
{
    public string name;
    public bool isReward;

    public SocialReward(string name, bool isReward)
    {
        this.name = name;
        this.isReward = isReward;
    }
}
