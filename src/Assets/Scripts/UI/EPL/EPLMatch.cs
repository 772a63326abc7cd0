/*
 * Models one fixture between two EPLTeam objects and its score. SetResult records the goals and
 * passes each side's for and against figures to both teams, RevertResult asks both teams to undo
 * their match info, and PlayRandom simulates a score from ServiceXML data.
 */
using UnityEngine;
using System;

[Serializable]
public class EPLMatch
{
    public EPLMatch(int _id, EPLTeam _team1, EPLTeam _team2)
    {
        id = _id;
        team1 = _team1;
        team2 = _team2;
        team1Goals = 0;
        team2Goals = 0;
    }

    public int id { get; private set; }
    public EPLTeam team1 { get; private set; }
    public int team1Goals { get; private set; }
    public EPLTeam team2 { get; private set; }
    public int team2Goals { get; private set; }

    public void SetResult(int _team1Goals, int _team2Goals)
    {
        team1Goals = _team1Goals;
        team2Goals = _team2Goals;

        // Each team receives its own goals first, so team2's call gets the figures swapped.
        team1.SetMatchInfo(_team1Goals, _team2Goals);
        team2.SetMatchInfo(_team2Goals, _team1Goals);
    }

    public void RevertResult()
    {
        team1.RevertMatchInfo();
        team2.RevertMatchInfo();
    }

    public void PlayRandom()
    {
        // Range with int bounds excludes the upper bound, giving 0 to 4, so one roll in five uses
        // GetRandomScore(true).
        int drawRoll = UnityEngine.Random.Range(0, 5);
        if (drawRoll == 0)
        {
            Score randomResult = ServiceXML.Instance.GetRandomScore(true);
            SetResult(randomResult.team1, randomResult.team2);
        }
        else
        {
            Score randomResult = ServiceXML.Instance.GetRandomScore(false);
            int teamRating = ServiceXML.Instance.eplTeams.Find(t => t.id == team1.id).rating;
            int opponentRating = ServiceXML.Instance.eplTeams.Find(t => t.id == team2.id).rating;
            // Team1 keeps the score as given with chance teamRating/(teamRating+opponentRating).
            // For example, ratings 80 and 20 give a weight of 0 to 99, and 0 to 79 pass, which is
            // 80%; otherwise the two figures are swapped.
            int randomWeight = UnityEngine.Random.Range(0, teamRating + opponentRating);

            if (randomWeight < teamRating)
                SetResult(randomResult.team1, randomResult.team2);
            else
                SetResult(randomResult.team2, randomResult.team1);
        }
    }
}
