// Stand-in for the game's wrapper of Google Play Games (ServiceGooglePlay, a MonoBehaviour singleton kept
// across scenes). The player is never signed in (see UnityEngine.Social), so OnGooglePlayConnected is never
// raised. Achievement and leaderboard reports are recorded for tests to read: Unlocked, Incremented, Scores.
using System.Collections.Generic;
using UnityEngine;

public class ServiceGooglePlay : MonoBehaviour
{
    public delegate void GooglePlayConnected();

    public static ServiceGooglePlay Instance { get; private set; }

    // Raised when the player signs in to Google Play.
    public static GooglePlayConnected OnGooglePlayConnected;

    public static readonly List<string> Unlocked = new List<string>();
    public static readonly List<(string achievementId, int steps)> Incremented = new List<(string, int)>();
    public static readonly List<(string leaderboardId, long score)> Scores = new List<(string, long)>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void UnlockAchievement(string achievementId) => Unlocked.Add(achievementId);

    public void IncrementAchievement(string achievementId, int steps) => Incremented.Add((achievementId, steps));

    public void ReportScoreLeaderboard(string leaderboardId, long score) => Scores.Add((leaderboardId, score));
}
