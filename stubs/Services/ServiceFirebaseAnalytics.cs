// Stand-in for the game's wrapper of Firebase Analytics and Remote Config (ServiceFirebaseAnalytics, a
// MonoBehaviour singleton kept across scenes). Nothing is sent: every Log* call takes its arguments and does
// nothing. The remote values are fixed: ads rate 1, store XMLs 0. As the fetched config would be, the ads rate
// is also kept in PlayerPrefs "ads_rate", which the game reads there.
using UnityEngine;

public class ServiceFirebaseAnalytics : MonoBehaviour
{
    private const string AdsRateKey = "ads_rate";

    public static ServiceFirebaseAnalytics Instance { get; private set; }

    // Remote config "ads rate": 0 shows no ads, above 1 shows banners too.
    private const int AdsRate = 1;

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
            PlayerPrefs.SetInt(AdsRateKey, AdsRate);
        }
    }

    public int GetAdsRate() => AdsRate;

    // Remote config: above 0 the game reads its second set of store XMLs.
    public int GetStoreXmls() => 0;

    public void LogBlockyWordsClicked() { }
    public void LogDefeatCC(int level) { }
    public void LogDefeatEPL(int day) { }
    public void LogDefeatEndless(int goals) { }
    public void LogDefeatWC(int level) { }
    public void LogDefeatZM(int wave) { }
    public void LogDrawEPL(int day) { }
    public void LogEPLRematch(int day) { }
    public void LogEarnSoftCurrency(string source, int amount) { }
    public void LogFBClicked() { }
    public void LogFirstTeamEPL(string teamId) { }
    public void LogFirstTeamWC(string teamId) { }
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
