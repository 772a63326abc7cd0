/*
 * Holds a matchday's number and its matches in the order they were added; the constructor starts
 * the list empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class EPLMatchday
{
    public EPLMatchday(int _matchdayNumber)
    {
        matchdayNumber = _matchdayNumber;
        matches = new List<EPLMatch>();
    }

    public int matchdayNumber { get; private set; }
    public List<EPLMatch> matches { get; private set; }

    public void AddMatch(EPLMatch _match)
    {
        matches.Add(_match);
    }
}
