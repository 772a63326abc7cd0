/*
 * Keeps one team's running table figures and remembers the share of the last recorded match so
 * that it can be taken back once. SetMatchInfo scores 3, 1 or 0 points and adds that match's
 * figures to the totals; RevertMatchInfo subtracts them and zeroes the remembered share, so a
 * second revert changes nothing. Only the latest match can be undone, because each SetMatchInfo
 * overwrites what was remembered.
 */
using System;

[Serializable]
public class EPLTeam
{
    public EPLTeam(string _id)
    {
        id = _id;
    }

    public string id { get; private set; }
    public int points { get; private set; }
    public int games { get; private set; }
    public int goalsScored { get; private set; }
    public int goalsConceded { get; private set; }

    private int prevPoints;
    private int prevGames;
    private int prevGoalsScored;
    private int prevGoalsConceded;

    public void SetMatchInfo(int _goalsScored, int _goalsConceded)
    {
        // Example: 2:1 adds 3 points, 1 game, 2 goals scored and 1 conceded; 1:1 adds 1 point.
        if (_goalsScored > _goalsConceded)
            prevPoints = 3;
        else if (_goalsScored == _goalsConceded)
            prevPoints = 1;
        else
            prevPoints = 0;

        prevGames = 1;
        prevGoalsScored = _goalsScored;
        prevGoalsConceded = _goalsConceded;

        points += prevPoints;
        games += prevGames;
        goalsScored += prevGoalsScored;
        goalsConceded += prevGoalsConceded;
    }

    /// <summary>
    /// Only undoes the most recent SetMatchInfo since the last revert.
    /// </summary>
    public void RevertMatchInfo()
    {
        points -= prevPoints;
        games -= prevGames;
        goalsScored -= prevGoalsScored;
        goalsConceded -= prevGoalsConceded;

        prevPoints = 0;
        prevGames = 0;
        prevGoalsScored = 0;
        prevGoalsConceded = 0;
    }
}
