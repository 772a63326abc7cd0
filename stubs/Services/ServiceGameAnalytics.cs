// Stand-in for the game's wrapper of the GameAnalytics SDK (ServiceGameAnalytics, a MonoBehaviour singleton
// kept across scenes). Nothing is sent: every Log* call is recorded in Logged (the method's name and its
// arguments).
using System.Collections.Generic;
using UnityEngine;

public class ServiceGameAnalytics : MonoBehaviour
{
    public static ServiceGameAnalytics Instance { get; private set; }

    public static readonly List<(string name, object[] args)> Logged = new List<(string, object[])>();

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

    private static void Record(string name, params object[] args) => Logged.Add((name, args));

    public void LogBlockyWordsClicked() => Record(nameof(LogBlockyWordsClicked));
    public void LogDefeatCC(int level) => Record(nameof(LogDefeatCC), level);
    public void LogDefeatEPL(int day) => Record(nameof(LogDefeatEPL), day);
    public void LogDefeatEndless(int goals) => Record(nameof(LogDefeatEndless), goals);
    public void LogDefeatWC(int level) => Record(nameof(LogDefeatWC), level);
    public void LogDefeatZM(int wave) => Record(nameof(LogDefeatZM), wave);
    public void LogDrawEPL(int day) => Record(nameof(LogDrawEPL), day);
    public void LogEarnSoftCurrency(string source, int amount) => Record(nameof(LogEarnSoftCurrency), source, amount);
    public void LogFBClicked() => Record(nameof(LogFBClicked));
    public void LogFreeTeamEPL(string teamId) => Record(nameof(LogFreeTeamEPL), teamId);
    public void LogFreeTeamWC(string teamId) => Record(nameof(LogFreeTeamWC), teamId);
    public void LogHoldITClicked() => Record(nameof(LogHoldITClicked));
    public void LogInstaClicked() => Record(nameof(LogInstaClicked));
    public void LogLevel10() => Record(nameof(LogLevel10));
    public void LogLevel30() => Record(nameof(LogLevel30));
    public void LogLevelUp(int level) => Record(nameof(LogLevelUp), level);
    public void LogLevelUpCC(int level) => Record(nameof(LogLevelUpCC), level);
    public void LogLevelUpEPL(int day) => Record(nameof(LogLevelUpEPL), day);
    public void LogLevelUpWC(int level) => Record(nameof(LogLevelUpWC), level);
    public void LogMatchScore(string score) => Record(nameof(LogMatchScore), score);
    public void LogMazeRaceClicked() => Record(nameof(LogMazeRaceClicked));
    public void LogQuitZM(int wave) => Record(nameof(LogQuitZM), wave);
    public void LogRematchEPL(int day) => Record(nameof(LogRematchEPL), day);
    public void LogRemoveAdsClicked(string placement) => Record(nameof(LogRemoveAdsClicked), placement);
    public void LogRewardedAdsWatched(string placement) => Record(nameof(LogRewardedAdsWatched), placement);
    public void LogShareScore() => Record(nameof(LogShareScore));
    public void LogShoeLineClicked() => Record(nameof(LogShoeLineClicked));
    public void LogSkeletonClicked() => Record(nameof(LogSkeletonClicked));
    public void LogSoftCurrencyRematch() => Record(nameof(LogSoftCurrencyRematch));
    public void LogSpendSoftCurrency(string item, int amount) => Record(nameof(LogSpendSoftCurrency), item, amount);
    public void LogStartWCMatch(int level) => Record(nameof(LogStartWCMatch), level);
    public void LogTTUClicked() => Record(nameof(LogTTUClicked));
    public void LogZMRematch() => Record(nameof(LogZMRematch));
    public void LogZMSoftCurrencyRematch() => Record(nameof(LogZMSoftCurrencyRematch));
}
