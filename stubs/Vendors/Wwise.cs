// Stand-in for the Wwise sound engine's Unity API (global AkSoundEngine). There is no sound here: each posted
// event is recorded in AkSoundEngine.Posted, in order, for tests to read.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly List<(string eventName, GameObject gameObject)> Posted = new List<(string, GameObject)>();

    // Answers the playing id of the event (never 0, Wwise's "failed").
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        Posted.Add((in_pszEventName, in_gameObjectID));
        return (uint)Posted.Count;
    }
}
