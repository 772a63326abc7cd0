/*
 * Holds the player's saved progress and settings as one serializable object. This covers currency,
 * owned teams, balls, fields and skins, tutorial flags, and per-mode match state for World Cup,
 * crazy mode, EPL and other modes. GetDefault builds the state for a fresh player. SetDefault runs
 * at the start of deserialization, so fields marked OptionalField keep its values when the saved
 * stream lacks them. Currency changes go through the softCurrency property, which raises a static
 * event shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;


[Serializable]
public class UserConfig
{
    /// <summary>
    /// Backing field for softCurrency. Writing it directly skips the change event.
    /// </summary>
    [SerializeField] private int softCurrencyAmount;
    public int bestScore;
    public string currentPlayerTeam;
    public List<string> purchasedTeams;
    /// <summary>
    /// currentBall is the ball id for endless mode and currentBallWC is the one for World Cup.
    /// ShootOutBall uses these ids as animator state names and as sprite keys.
    /// </summary>
    public string currentBall;
    public string currentBallWC;
    public List<string> purchasedBalls;
    public string currentField;
    public string currentFieldWC;
    public List<string> purchasedFields;
    public bool isSound;
    public bool isMusic;
    public DateTime lastClaimedFreeGift;
    /// <summary>
    /// OptionalField lets formatters that honor it accept saved data in which this member is
    /// absent, instead of failing. The same holds for every member marked this way below.
    /// </summary>
    [OptionalField]
    public bool isWorldCupInProgress;
    [OptionalField]
    public int wcStage;
    [OptionalField]
    public List<Team> wcTeams;
    [OptionalField]
    public List<Game> wcPlayOffGames;
    [OptionalField]
    public List<Team> wcPlayOffTeams;
    [OptionalField]
    public string wcPlayerTeamId;
    [OptionalField]
    public string wcEnemyTeamId;
    [OptionalField]
    public bool wcIsMatchFinished;
    [OptionalField]
    public bool wcRewardClaimed;
    [OptionalField]
    public bool isFirstWin;
    [OptionalField]
    public List<string> wcChoosenTeams;
    [OptionalField]
    public bool startedChooseWCTeam;
    public int freeGiftValue;
    public DateTime lastSession;
    [OptionalField]
    public int lastWave;
    /// <summary>
    /// Passed to ServiceXML.GetCCConfigInfo to pick the crazy-mode level config.
    /// </summary>
    [OptionalField]
    public int levelStage;
    [OptionalField]
    public bool isCrazyModeInProgress;
    /// <summary>
    /// Compared with the level config's teamId to decide whether the bot goalkeeper wears the Alt
    /// kit.
    /// </summary>
    [OptionalField]
    public string ccPlayerTeamId;
    [OptionalField]
    public bool ccRewardisReady;
    [OptionalField]
    public float saveTimeCC;
    [OptionalField]
    public int saveScorePlayerCC;
    [OptionalField]
    public int saveScoreEnemyCC;
    [OptionalField]
    public bool isSaveLastRoundCC;
    [OptionalField]
    public bool isSaveRewardADSCC;
    [OptionalField]
    public bool isSaveSoftCurrencyCC;
    [OptionalField]
    public float saveTimeWC;
    [OptionalField]
    public int saveScorePlayerWC;
    [OptionalField]
    public int saveScoreEnemyWC;
    [OptionalField]
    public bool isSaveLastRoundWC;
    [OptionalField]
    public bool isSaveWatchADSWC;
    [OptionalField]
    public bool stopShowingRateUs;
    [OptionalField]
    public bool wcRewardIsReady;
    [OptionalField]
    public string appVersion;
    [OptionalField]
    public bool rateUsIsReady;
    [OptionalField]
    public int customizationAdsWatched;

    [OptionalField]
    public int neLevel;
    [OptionalField]
    public int nePartsPassed;
    [OptionalField]
    public bool neIsAdWatched;
    [OptionalField]
    public bool neAreCoinsSpend;
    [OptionalField]
    public int neRecord;

    [OptionalField]
    public DateTime lastClaimedRewardDate;
    [OptionalField]
    public int lastClaimedRewardDayNumber;

    [OptionalField]
    public string currentSkin;
    [OptionalField]
    public List<string> purchasedSkins;

    [OptionalField]
    public bool isOpenNormalModeWC;
    [OptionalField]
    public bool isOpenHardModeWC;
    [OptionalField]
    public int wcCurrentComplexity;

    [OptionalField]
    public bool isTutorial;
    [OptionalField]
    public bool isCompleteEndlessTutorial;
    [OptionalField]
    public bool isCompleteWCTutorial;
    [OptionalField]
    public bool isCompleteEPLTutorial;
    [OptionalField]
    public bool isCompleteZombieTutorial;

    [OptionalField]
    public List<SocialReward> socialRewards;
    [OptionalField]
    public string zPlayerTeamId;
    [OptionalField]
    public string zBallId;
    [OptionalField]
    public string nePlayerTeamId;
    [OptionalField]
    public string neBallId;
    [OptionalField]
    public bool isFirstBuyTeam;

    [OptionalField]
    public string eplPlayerTeamId;
    [OptionalField]
    public string eplEnemyTeamId;
    [OptionalField]
    public string eplBallId;
    [OptionalField]
    public string eplFieldId;
    [OptionalField]
    public bool eplIsPlaying;
    [OptionalField]
    public int eplCurrentSeasonId;
    [OptionalField]
    public int eplCurrentDay;
    [OptionalField]
    public List<EPLSeason> eplSeasons;
    [OptionalField]
    public bool eplStartNew;
    [OptionalField]
    public bool eplRewardReady;
    [OptionalField]
    public float saveTimeEPL;
    [OptionalField]
    public int saveScorePlayerEPL;
    [OptionalField]
    public int saveScoreEnemyEPL;
    [OptionalField]
    public bool isSaveWatchADSEPL;
    [OptionalField]
    public bool eplMatchIsFinished;
    [OptionalField]
    public bool wcFreeTeamClaimed;
    [OptionalField]
    public bool eplFreeTeamClaimed;

    public delegate void SoftCurrencyAmountChanged();

    /// <summary>
    /// The event is static, so one subscriber list serves every UserConfig instance. The null check
    /// in the setter covers the case with no subscribers.
    /// </summary>
    public static event SoftCurrencyAmountChanged OnSoftCurrencyAmountChanged;

    public int softCurrency
    {
        get { return softCurrencyAmount; }
        // Stores the value first, so handlers read the new amount. The event fires on every
        // assignment, even when the value is unchanged.
        set
        {
            softCurrencyAmount = value;
            if (OnSoftCurrencyAmountChanged != null)
            {
                OnSoftCurrencyAmountChanged();
            }
        }
    }

    /// <summary>
    /// The formatter calls this before any saved values are read into the object, so each
    /// assignment here is only a default. Fields present in the stream overwrite it, and optional
    /// fields the stream lacks keep it. Fields not assigned here and missing from the stream stay
    /// at their type defaults, such as null lists.
    /// </summary>
    [OnDeserializing] private void SetDefault(StreamingContext sc)
    {
        stopShowingRateUs = false;
        levelStage = 0;
        isCrazyModeInProgress = false;
        ccPlayerTeamId = null;
        ccRewardisReady = false;
        wcRewardIsReady = false;

        isWorldCupInProgress = false;
        wcStage = 0;
        wcPlayOffGames = new List<Game>();
        wcPlayOffTeams = new List<Team>();
        isFirstWin = false;
        wcChoosenTeams = new List<string>();
        startedChooseWCTeam = false;
        appVersion = null;
        rateUsIsReady = false;
        saveTimeCC = 0;
        saveScoreEnemyCC = 0;
        saveScorePlayerCC = 0;
        isSaveRewardADSCC = false;
        isSaveLastRoundCC = false;
        isSaveSoftCurrencyCC = false;
        customizationAdsWatched = 0;
        purchasedSkins = new List<string>();
        saveTimeWC = 0;
        saveScoreEnemyWC = 0;
        saveScorePlayerWC = 0;
        isSaveWatchADSWC = false;
        isSaveLastRoundWC = false;
        neLevel = 0;
        nePartsPassed = 0;
        neIsAdWatched = false;
        neAreCoinsSpend = false;
        neRecord = 0;
        lastWave = 0;

        lastClaimedRewardDayNumber = 0;
        // Places the last reward claim one day before the moment of loading.
        lastClaimedRewardDate = DateTime.Now - TimeSpan.FromHours(24);

        isOpenNormalModeWC = false;
        isOpenHardModeWC = false;
        wcCurrentComplexity = 0;

        isCompleteEndlessTutorial = false;
        isCompleteWCTutorial = false;
        isCompleteEPLTutorial = false;
        isCompleteZombieTutorial = false;

        isTutorial = false;
        
        socialRewards = new List<SocialReward>();
        // zPlayerTeamId and nePlayerTeamId start on "Russia", the same team id GetDefault gives
        // currentPlayerTeam.
        zPlayerTeamId = "Russia";
        zBallId = "DefaultBall";

        nePlayerTeamId = "Russia";
        neBallId = "DefaultBall";

        isFirstBuyTeam = false;

        eplPlayerTeamId = "Liverpool";
        eplBallId = "DefaultBall";
        eplFieldId = "DefaultField";
        eplEnemyTeamId = null;
        eplIsPlaying = false;
        eplCurrentSeasonId = 0;
        // EPL days start counting at 1 while season ids start at 0, as in GetDefault.
        eplCurrentDay = 1;
        eplSeasons = new List<EPLSeason>();
        eplStartNew = true;
        eplRewardReady = false;
        saveTimeEPL = 0;
        saveScorePlayerEPL = 0;
        saveScoreEnemyEPL = 0;
        isSaveWatchADSEPL = false;
        eplMatchIsFinished = false;

        // isTutorial and isCompleteWCTutorial were both set to false above, so this expression is
        // false here. Saved values for those two fields are read later and do not re-run it.
        wcFreeTeamClaimed = isTutorial && isCompleteWCTutorial;
        eplFreeTeamClaimed = false;
    }

    /// <summary>
    /// Builds the state for a player with no save. The default ball and field are also added to
    /// their purchased lists, matching currentBall and currentField. The crazy-mode and World Cup
    /// timers start at 60, while the EPL timer starts at 0.
    /// </summary>
    public static UserConfig GetDefault()
    {
        var config = new UserConfig();
        // Assigned through the property, so OnSoftCurrencyAmountChanged fires with 500 if a
        // listener is already subscribed.
        config.softCurrency = 500;
        config.currentPlayerTeam = "Russia";
        config.purchasedTeams = new List<string>();
        config.currentBall = "DefaultBall";
        config.purchasedBalls = new List<string>();
        config.purchasedBalls.Add("DefaultBall");
        config.currentField = "DefaultField";
        config.purchasedFields = new List<string>();
        config.purchasedFields.Add("DefaultField");
        config.isFirstWin = false;
        config.saveTimeWC = 60;
        config.isSound = true;
        config.isMusic = true;
        
        config.isCompleteEndlessTutorial = false;
        config.isCompleteWCTutorial = false;
        config.isCompleteEPLTutorial = false;
        config.isCompleteZombieTutorial = false;

        config.isTutorial = false;

        config.isOpenNormalModeWC = false;
        config.isOpenHardModeWC = false;
        
        config.isWorldCupInProgress = false;
        config.wcStage = 0;
        config.wcPlayOffGames = new List<Game>();
        config.wcPlayOffTeams = new List<Team>();
        config.wcChoosenTeams = new List<string>();
        config.startedChooseWCTeam = false;

        // Places the last daily reward claim 24 hours before creation, and the last free gift 25
        // minutes before it.
        config.lastClaimedRewardDate = DateTime.Now - TimeSpan.FromHours(24);
        config.lastClaimedRewardDayNumber = 0;

        config.purchasedSkins = new List<string>();
        config.purchasedSkins.Add("Default");

        config.lastClaimedFreeGift = DateTime.Now - TimeSpan.FromMinutes(25);
        config.freeGiftValue = 100;

        config.socialRewards = new List<SocialReward>();
        config.socialRewards.Add(new SocialReward("FBCompany", false));
        config.socialRewards.Add(new SocialReward("InstaCompany", false));
        config.socialRewards.Add(new SocialReward("FBSoccer", false));
        config.socialRewards.Add(new SocialReward("InstaSoccer", false));

        config.stopShowingRateUs = false;
        config.levelStage = 0;
        config.saveTimeCC = 60;
        config.rateUsIsReady = false;
        config.customizationAdsWatched = 0;

        // The World Cup ball and field start equal to the general ones set above.
        config.currentBallWC = "DefaultBall";
        config.currentFieldWC = "DefaultField";

        config.zPlayerTeamId = "Russia";
        config.zBallId = "DefaultBall";

        config.nePlayerTeamId = "Russia";
        config.neBallId = "DefaultBall";

        config.isFirstBuyTeam = false;

        config.eplPlayerTeamId = "Liverpool";
        config.eplBallId = "DefaultBall";
        config.eplFieldId = "DefaultField";
        config.eplIsPlaying = false;
        config.eplCurrentSeasonId = 0;
        config.eplCurrentDay = 1;
        config.eplSeasons = new List<EPLSeason>();
        config.eplStartNew = true;
        config.eplRewardReady = false;
        config.saveTimeEPL = 0;
        config.saveScorePlayerEPL = 0;
        config.saveScoreEnemyEPL = 0;
        config.isSaveWatchADSEPL = false;
        config.eplMatchIsFinished = false;

        config.wcFreeTeamClaimed = false;
        config.eplFreeTeamClaimed = false;

        return config;
    }
}
