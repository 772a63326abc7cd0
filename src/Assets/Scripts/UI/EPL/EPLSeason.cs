/*
 * Holds one season's teams, its matchdays and the player's team id; the matchdays list starts
 * empty and the season starts unfinished.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class EPLSeason
{
    public bool isFinished;
    public List<EPLTeam> teams;

    public EPLSeason(int _id, int _number, List<EPLTeam> _teams, string _playerTeamID)
    {
        id = _id;
        number = _number;
        isFinished = false;
        teams = _teams;
        matchdays = new List<EPLMatchday>();
        playerTeamId = _playerTeamID;
    }

    /// <summary>
    /// Private setters mean only the constructor assigns these, though the matchdays list can still
    /// grow.
    /// </summary>
    public int id { get; private set; }
    public int number { get; private set; }
    public List<EPLMatchday> matchdays { get; private set; }
    public string playerTeamId { get; private set; }
}
