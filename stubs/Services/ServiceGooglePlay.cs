// Stand-in for the game's wrapper of Google Play Games (ServiceGooglePlay, a MonoBehaviour singleton kept
// across scenes). The player is never signed in (see UnityEngine.Social), so OnGooglePlayConnected is never
// raised. Achievement and leaderboard reports go nowhere.
using UnityEngine;

public class ServiceGooglePlay : MonoBehaviour
{
    public delegate void GooglePlayConnected();

    public static ServiceGooglePlay Instance { get; private set; }

    // Raised when the player signs in to Google Play.
    public static GooglePlayConnected OnGooglePlayConnected;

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

    public void UnlockAchievement(string achievementId) { }

    public void IncrementAchievement(string achievementId, int steps) { }

    public void ReportScoreLeaderboard(string leaderboardId, long score) { }
}
