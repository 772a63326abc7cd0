// Stand-in for the game's wrapper of Firebase Analytics and Remote Config (ServiceFirebaseAnalytics, a
// MonoBehaviour singleton kept across scenes). Nothing is sent: every Log* call is recorded in Logged (the
// method's name and its arguments). The remote values come from settings a test may change: AdsRate (1) and
// StoreXmls (0). As the fetched config would be, the ads rate is also kept in PlayerPrefs "ads_rate", which
// the game reads there.
using System.Collections.Generic;
using UnityEngine;

public class ServiceFirebaseAnalytics : MonoBehaviour
{
    private const string AdsRateKey = "ads_rate";

    public static ServiceFirebaseAnalytics Instance { get; private set; }

    private static int adsRate = 1;

    // Remote config "ads rate": 0 shows no ads, above 1 shows banners too.
    public static int AdsRate
    {
        get => adsRate;
        set
        {
            adsRate = value;
            if (Instance != null) PlayerPrefs.SetInt(AdsRateKey, value);
        }
    }

    // Remote config: above 0 the game reads its second set of store XMLs.
    public static int StoreXmls = 0;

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
            PlayerPrefs.SetInt(AdsRateKey, adsRate);
        }
    }

    public int GetAdsRate() => AdsRate;
    public int GetStoreXmls() => StoreXmls;

    private static void Record(string name, params object[] args) => Logged.Add((name, args));

    public void LogBlockyWordsClicked() => Record(nameof(LogBlockyWordsClicked));
    public void LogDefeatCC(int level) => Record(nameof(LogDefeatCC), level);
    public void LogDefeatEPL(int day) => Record(nameof(LogDefeatEPL), day);
    public void LogDefeatEndless(int goals) => Record(nameof(LogDefeatEndless), goals);
    public void LogDefeatWC(int level) => Record(nameof(LogDefeatWC), level);
    public void LogDefeatZM(int wave) => Record(nameof(LogDefeatZM), wave);
    public void LogDrawEPL(int day) => Record(nameof(LogDrawEPL), day);
    public void LogEPLRematch(int day) => Record(nameof(LogEPLRematch), day);
    public void LogEarnSoftCurrency(string source, int amount) => Record(nameof(LogEarnSoftCurrency), source, amount);
    public void LogFBClicked() => Record(nameof(LogFBClicked));
    public void LogFirstTeamEPL(string teamId) => Record(nameof(LogFirstTeamEPL), teamId);
    public void LogFirstTeamWC(string teamId) => Record(nameof(LogFirstTeamWC), teamId);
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
