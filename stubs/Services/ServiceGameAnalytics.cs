// Stand-in for the game's wrapper of the GameAnalytics SDK (ServiceGameAnalytics, a MonoBehaviour singleton
// kept across scenes). Nothing is sent: every Log* call takes its arguments and does nothing.
using UnityEngine;

public class ServiceGameAnalytics : MonoBehaviour
{
    public static ServiceGameAnalytics Instance { get; private set; }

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

    public void LogBlockyWordsClicked() { }
    public void LogDefeatCC(int level) { }
    public void LogDefeatEPL(int day) { }
    public void LogDefeatEndless(int goals) { }
    public void LogDefeatWC(int level) { }
    public void LogDefeatZM(int wave) { }
    public void LogDrawEPL(int day) { }
    public void LogEarnSoftCurrency(string source, int amount) { }
    public void LogFBClicked() { }
    public void LogFreeTeamEPL(string teamId) { }
    public void LogFreeTeamWC(string teamId) { }
    public void LogHoldITClicked() { }
    public void LogInstaClicked() { }
    public void LogLevel10() { }
    public void LogLevel30() { }
    public void LogLevelUp(int level) { }
    public void LogLevelUpCC(int level) { }
    public void LogLevelUpEPL(int day) { }
    public void LogLevelUpWC(int level) { }
    public void LogMatchScore(string score) { }
    public void LogMazeRaceClicked() { }
    public void LogQuitZM(int wave) { }
    public void LogRematchEPL(int day) { }
    public void LogRemoveAdsClicked(string placement) { }
    public void LogRewardedAdsWatched(string placement) { }
    public void LogShareScore() { }
    public void LogShoeLineClicked() { }
    public void LogSkeletonClicked() { }
    public void LogSoftCurrencyRematch() { }
    public void LogSpendSoftCurrency(string item, int amount) { }
    public void LogStartWCMatch(int level) { }
    public void LogTTUClicked() { }
    public void LogZMRematch() { }
    public void LogZMSoftCurrencyRematch() { }
}
