/*
 * Records one match between two teams at a given stage and picks its winner from the regular
 * score, falling back to the shootout score on a draw.
 */
using System;
using UnityEngine;

[Serializable]
public class Game
{
	public Game()
	{
	}

	public Game(Team _team1, Team _team2, int _stage)
	{
		team1 = _team1;
		team2 = _team2;
		stage = _stage;
	}

	public Team team1 { get; private set; }
	public int team1Score { get; private set; }
	public int team1ShootOutScore { get; private set; }
	public Team team2 { get; private set; }
	public int team2Score { get; private set; }
	public int team2ShootOutScore { get; private set; }
	public int stage { get; private set; }

	public void SetScore(int _team1Score, int _team2Score, int _team1ShootOutScore = 0, int _team2ShootOutScore = 0)
	{
		team1Score = _team1Score;
		team2Score = _team2Score;

		team1ShootOutScore = _team1ShootOutScore;
		team2ShootOutScore = _team2ShootOutScore;
	}


	public Team GetWinner()
	{
		if (team1Score > team2Score)
		{
			return team1;
		}

		if (team1Score < team2Score)
		{
			return team2;
		}


		// On a draw the shootout decides: for example 1-1 with a 4-3 shootout returns team1.
		if (team1ShootOutScore > team2ShootOutScore)
		{
			return team1;
		}

		// Equal shootout scores, including the default 0-0, also go to team2.
		return team2;
	}
}
