/*
 * Loads the game's balance tables once at startup and answers lookups against them for several
 * game modes. Many tables first look for a saved binary copy under persistentDataPath plus
 * "/data/" and read it through ServiceGameSave. Otherwise, and for the tables that never check for
 * a save, they read the resource under "Xmls/" through the matching container's Load. Start runs
 * Init to fill every list and then LocalizeNames to swap in translated display names, so every
 * lookup assumes both have run. The WC lookups choose one of six lists from the user's wcStage and
 * MainMenu.wCComplexity, while the CC config lookups split a level into a group and one of three
 * stages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using Lean.Localization;
using UnityEngine;
using static MainMenu;

/// <summary>
/// Scene-persistent singleton that owns every parsed table; other scripts reach it through Instance
/// and either read its public lists directly or call its lookup methods.
/// </summary>
public class ServiceXML : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to reach Awake and kept for the life of the app, because later
    /// duplicates destroy their own GameObject instead of replacing it.
    /// </summary>
    public static ServiceXML Instance { get; private set; }

    /// <summary>
    /// PATH prefixes the name handed to each container's Load, while PATH_SAVED is appended to
    /// Application.persistentDataPath, so a saved copy of table X is checked at persistentDataPath
    /// + "/data/" + X + ".bin".
    /// </summary>
    private const string PATH = "Xmls/";
    private const string PATH_SAVED = "/data/";
    
    /// <summary>
    /// Each file name below is used twice: as the resource name under PATH and as the key passed to
    /// ServiceGameSave.Instance.Load. Renaming one therefore changes both the bundled file that is
    /// read and the saved copy that is checked for.
    /// </summary>
    private const string FILE_ENEMY_PASS = "enemy_pass";
    private const string FILE_WC_ENEMY_PASS = "wc_enemy_pass";
    private const string FILE_WC_ENEMY_PASS_GROUP = "wc_enemy_pass_group";
    private const string FILE_WC_ENEMY_PASS_NORMAL = "wc_enemy_pass_normal";
    private const string FILE_WC_ENEMY_PASS_GROUP_NORMAL = "wc_enemy_pass_group_normal";
    private const string FILE_WC_ENEMY_PASS_HARD = "wc_enemy_pass_hard";
    private const string FILE_WC_ENEMY_PASS_GROUP_HARD = "wc_enemy_pass_group_hard";
    private const string FILE_CC_ENEMY_PASS = "cc_enemy_pass";
    private const string FILE_CONFIGS = "configs";
    private const string FILE_WC_CONFIGS = "wc_configs";
    private const string FILE_WC_CONFIGS_GROUP = "wc_configs_group";
    private const string FILE_WC_CONFIGS_NORMAL = "wc_configs_normal";
    private const string FILE_WC_CONFIGS_GROUP_NORMAL = "wc_configs_group_normal";
    private const string FILE_WC_CONFIGS_HARD = "wc_configs_hard";
    private const string FILE_WC_CONFIGS_GROUP_HARD = "wc_configs_group_hard";
    private const string FILE_CC_CONFIGS = "cc_configs";

    private const string FILE_NE_CONFIGS = "ne_configs";
    private const string FILE_CRAZY_BUFF = "crazy_buff";
    private const string FILE_CRAZY_OBSTACLES = "crazy_obstacles";
    private const string FILE_REWARDS = "rewards";
    private const string FILE_TEAMS = "teams";
    /// <summary>
    /// The "2" variants of teams, crazy teams, balls and fields are loaded instead of the plain
    /// ones whenever ServiceFirebaseAnalytics.Instance.GetStoreXmls() returns a value above zero.
    /// </summary>
    private const string FILE_TEAMS2 = "teams2";
    private const string FILE_CRAZY_TEAMS = "crazyteams";
    private const string FILE_CRAZY_TEAMS2 = "crazyteams2";
    private const string FILE_BALLS = "balls";
    private const string FILE_BALLS2 = "balls2";
    private const string FILE_FIELDS = "fields";
    private const string FILE_FIELDS2 = "fields2";
    private const string FILE_SCORES = "scores";
    private const string FILE_PACKS = "packs";
    private const string FILE_ZOMBIE_WAVES = "zombie_waves";
    private const string FILE_SKINS = "daily_skins";
    private const string FILE_DAILY_REWARDS = "daily_rewards";
    private const string FILE_EPL_TEAMS = "epl_teams";
    private const string FILE_EPL_GAMES = "epl_games";
    private const string FILE_EPL_CONFIGS = "epl_configs";
    private const string FILE_EPL_ENEMY_PASS = "epl_enemy_pass";
    private const string FILE_EPL_SCORES = "epl_scores";

    /// <summary>
    /// Rows keyed by level and collisionNumber with a pass value, read by GetCountPass;
    /// ParseEnemyPassFromRemoteConfig can replace the whole list after startup.
    /// </summary>
    private List<EnemyPass> enemyPasses;

    /// <summary>
    /// Used when userConfig.wcStage is above 2; the plain list serves EASY, the Normal list serves
    /// NORMAL, and the Hard list serves every other complexity.
    /// </summary>
    private List<WCEnemyPass> wcEnemyPasses;
    private List<WCEnemyPassNormal> wcEnemyPassesNormal;
    private List<WCEnemyPassHard> wcEnemyPassesHard;
    private List<CCEnemyPass> ccEnemyPasses;
    
    /// <summary>
    /// The Group counterparts of the lists above, used when userConfig.wcStage is 2 or less, with
    /// the same complexity split.
    /// </summary>
    private List<WCEnemyPassGroup> wcEnemyPassesGroup;
    private List<WCEnemyPassGroupNormal> wcEnemyPassesGroupNormal;
    private List<WCEnemyPassGroupHard> wcEnemyPassesGroupHard;

    private List<Config> configs;
    
    /// <summary>
    /// Config lists share one shape: entries carry a level and a bots list of id, probability and
    /// count. The lookups clamp a level to Count - 1, so they rely on levels being numbered 0 to
    /// Count - 1.
    /// </summary>
    private List<WCConfig> wcConfigs;
    private List<WCConfigGroup> wcConfigsGroup;
    private List<WCConfigNormal> wcConfigsNormal;
    private List<WCConfigGroupNormal> wcConfigsGroupNormal;
    private List<WCConfigHard> wcConfigsHard;
    private List<WCConfigGroupHard> wcConfigsGroupHard;

    private List<CCConfig> ccConfigs;

    private List<NEConfig> neConfigs;
    private List<BuffConfig> buffConfigs;
    private List<ObstacleConfig> obstaclesConfig;
    private List<ZombieWave> zombieWaves;
    /// <summary>
    /// Public and mutable, so other scripts can read and change these lists in place; LocalizeNames
    /// also rewrites the names of their entries.
    /// </summary>
    public List<Team> teams;
    public List<CrazyTeam> crazyTeams;
    public List<Ball> balls;
    public List<Field> fields;
    public List<Score> scores;
    private List<RewardWin> rewards;
    public List<Pack> packs;
    private List<DayliRewards.Skin> skins;
    private List<DailyReward> dailyRewards;
    
    /// <summary>
    /// The EPL lists are always read from the bundled resources, never from a saved binary copy,
    /// and can only be assigned inside this class.
    /// </summary>
    public List<EPLTeamXML> eplTeams { get; private set; }
    public List<MatchdayXML> eplMatchdays { get; private set; }
    public List<EPLConfigGroup> eplConfigGroup { get; private set; }
    public List<EPLEnemyPassGroup> eplEnemyPassGroup { get; private set; }
    public List<EPLScore> eplScores { get; private set; }

    /// <summary>
    /// A duplicate created by a later scene load destroys its own GameObject, so the data parsed by
    /// the first instance survives. DontDestroyOnLoad keeps that first instance alive across scene
    /// changes.
    /// </summary>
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

    /// <summary>
    /// Init must finish before LocalizeNames, which iterates teams, crazyTeams, balls and fields
    /// and would throw on a null list. Both steps need ServiceGameSave.Instance,
    /// ServiceFirebaseAnalytics.Instance and MainRoot.Instance to be set by the time Start runs.
    /// </summary>
    private void Start()
    {
        Init();
        LocalizeNames();
    }

    /// <summary>
    /// Can be called again after startup to re-translate names; an entry whose id has no
    /// translation (GetTranslationText returns null) keeps the name it already has.
    /// </summary>
    public void LocalizeNames()
    {
        LocalizeTeamNames();
        LocalizeCrazyTeamNames();
        LocalizeEPLTeamName();
        LocalizeBallNames();
        LocalizeFieldNames();
    }

    /// <summary>
    /// Fills every table field; apart from the store-dependent team, ball and field files, no parse
    /// depends on another, and each one overwrites its field outright.
    /// </summary>
    private void Init()
    {
        ParseEnemyPass();
        WCParseEnemyPass();
        WCParseEnemyPassNormal();
        WCParseEnemyPassHard();
        WCParseEnemyPassGroup();
        WCParseEnemyPassGroupNormal();
        WCParseEnemyPassGroupHard();
        CCParseEnemyPass();
        ParseConfigs();
        WCParseConfigs();
        WCParseConfigsNormal();
        WCParseConfigsHard();
        WCParseConfigsGroup();
        WCParseConfigsGroupNormal();
        WCParseConfigsGroupHard();
        CCParseConfigs();
        NEParseConfigs();
        ParseTeams();
        ParseCrazyTeams();
        ParseBalls();
        ParseFields();
        ParseScores();
        ParseRewards();
        ParsePacks();
        ParseBuffConfigs();
        ParseObstaclesConfigs();
        ParseZombieWaves();
        ParseDailyRewards();
        ParseEPLTeams();
        ParseEPLMatchdays();
        EPLParseConfigsGroup();
        EPLParseEnemyPassGroup();
        EPLParseScores();
    }

    /// <summary>
    /// A saved binary copy takes precedence over the bundled resource. If the stored object is not
    /// a List&lt;EnemyPass&gt;, the explicit cast throws InvalidCastException and Start stops
    /// before the remaining tables load. The same pattern repeats in every parse method that checks
    /// for a .bin file.
    /// </summary>
    private void ParseEnemyPass()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_ENEMY_PASS + ".bin"))
        {
            enemyPasses = (List<EnemyPass>) ServiceGameSave.Instance.Load(FILE_ENEMY_PASS);
        }
        else
        {
            // No saved copy exists, so the bundled table is read and only its enemyPasses list is
            // kept.
            EnemyPassContainer container = EnemyPassContainer.Load(PATH + FILE_ENEMY_PASS);
            enemyPasses = container.enemyPasses;
        }
    }
    
    /// <summary>
    /// Same save-first pattern as ParseEnemyPass, for the EASY list used when wcStage is above 2.
    /// </summary>
    private void WCParseEnemyPass()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS + ".bin"))
        {
            wcEnemyPasses = (List<WCEnemyPass>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS);
        }
        else
        {
            WCEnemyPassContainer container = WCEnemyPassContainer.Load(PATH + FILE_WC_ENEMY_PASS);
            wcEnemyPasses = container.wcEnemyPasses;
        }
    }
    
    private void WCParseEnemyPassNormal()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS_NORMAL + ".bin"))
        {
            wcEnemyPassesNormal = (List<WCEnemyPassNormal>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS_NORMAL);
        }
        else
        {
            WCEnemyPassContainerNormal container = WCEnemyPassContainerNormal.Load(PATH + FILE_WC_ENEMY_PASS_NORMAL);
            wcEnemyPassesNormal = container.wcEnemyPasses;
        }
    }
    
    private void WCParseEnemyPassHard()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS_HARD + ".bin"))
        {
            wcEnemyPassesHard = (List<WCEnemyPassHard>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS_HARD);
        }
        else
        {
            WCEnemyPassContainerHard container = WCEnemyPassContainerHard.Load(PATH + FILE_WC_ENEMY_PASS_HARD);
            wcEnemyPassesHard = container.wcEnemyPasses;
        }
    }
    
    /// <summary>
    /// Group tables follow the same save-first pattern and feed the lookups used while wcStage is 2
    /// or less.
    /// </summary>
    private void WCParseEnemyPassGroup()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS_GROUP + ".bin"))
        {
            wcEnemyPassesGroup = (List<WCEnemyPassGroup>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS_GROUP);
        }
        else
        {
            WCEnemyPassContainerGroup container = WCEnemyPassContainerGroup.Load(PATH + FILE_WC_ENEMY_PASS_GROUP);
            wcEnemyPassesGroup = container.wcEnemyPasses;
        }
    }
    
    private void WCParseEnemyPassGroupNormal()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS_GROUP_NORMAL + ".bin"))
        {
            wcEnemyPassesGroupNormal = (List<WCEnemyPassGroupNormal>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS_GROUP_NORMAL);
        }
        else
        {
            WCEnemyPassContainerGroupNormal container = WCEnemyPassContainerGroupNormal.Load(PATH + FILE_WC_ENEMY_PASS_GROUP_NORMAL);
            wcEnemyPassesGroupNormal = container.wcEnemyPasses;
        }
    }
    
    private void WCParseEnemyPassGroupHard()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_ENEMY_PASS_GROUP_HARD + ".bin"))
        {
            wcEnemyPassesGroupHard = (List<WCEnemyPassGroupHard>) ServiceGameSave.Instance.Load(FILE_WC_ENEMY_PASS_GROUP_HARD);
        }
        else
        {
            WCEnemyPassContainerGroupHard container = WCEnemyPassContainerGroupHard.Load(PATH + FILE_WC_ENEMY_PASS_GROUP_HARD);
            wcEnemyPassesGroupHard = container.wcEnemyPasses;
        }
    }
    
    /// <summary>
    /// Same save-first pattern for the CC pass table read by CCGetCountPass.
    /// </summary>
    private void CCParseEnemyPass()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_CC_ENEMY_PASS + ".bin"))
        {
            ccEnemyPasses = (List<CCEnemyPass>) ServiceGameSave.Instance.Load(FILE_CC_ENEMY_PASS);
        }
        else
        {
            CCEnemyPassContainer container = CCEnemyPassContainer.Load(PATH + FILE_CC_ENEMY_PASS);
            ccEnemyPasses = container.ccEnemyPasses;
        }
    }

    /// <summary>
    /// The only table that can be replaced from text after startup. The new list lives in memory
    /// only, since nothing here writes it to the .bin file, and the next launch reads the saved or
    /// bundled copy again.
    /// </summary>
    public void ParseEnemyPassFromRemoteConfig(string text)
    {
        var container = EnemyPassContainer.LoadFromText(text);
        enemyPasses = container.enemyPasses;
    }

    /// <summary>
    /// Save-first load of the table behind GetCongfig and CountZeroBot.
    /// </summary>
    private void ParseConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_CONFIGS + ".bin"))
        {
            configs = (List<Config>) ServiceGameSave.Instance.Load(FILE_CONFIGS);
        }
        else
        {
            ConfigsContainer container = ConfigsContainer.Load(PATH + FILE_CONFIGS);
            configs = container.configs;
        }
    }
    
    private void WCParseConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS + ".bin"))
        {
            wcConfigs = (List<WCConfig>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS);
        }
        else
        {
            WCConfigsContainer container = WCConfigsContainer.Load(PATH + FILE_WC_CONFIGS);
            wcConfigs = container.configs;
        }
    }
    
    private void WCParseConfigsNormal()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS_NORMAL + ".bin"))
        {
            wcConfigsNormal = (List<WCConfigNormal>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS_NORMAL);
        }
        else
        {
            WCConfigsContainerNormal container = WCConfigsContainerNormal.Load(PATH + FILE_WC_CONFIGS_NORMAL);
            wcConfigsNormal = container.configs;
        }
    }
    
    private void WCParseConfigsHard()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS_HARD + ".bin"))
        {
            wcConfigsHard = (List<WCConfigHard>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS_HARD);
        }
        else
        {
            WCConfigsContainerHard container = WCConfigsContainerHard.Load(PATH + FILE_WC_CONFIGS_HARD);
            wcConfigsHard = container.configs;
        }
    }
    
    private void WCParseConfigsGroup()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS_GROUP + ".bin"))
        {
            wcConfigsGroup = (List<WCConfigGroup>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS_GROUP);
        }
        else
        {
            WCConfigsContainerGroup container = WCConfigsContainerGroup.Load(PATH + FILE_WC_CONFIGS_GROUP);
            wcConfigsGroup = container.configs;
        }
    }
    
    private void WCParseConfigsGroupNormal()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS_GROUP_NORMAL + ".bin"))
        {
            wcConfigsGroupNormal = (List<WCConfigGroupNormal>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS_GROUP_NORMAL);
        }
        else
        {
            WCConfigsContainerGroupNormal container = WCConfigsContainerGroupNormal.Load(PATH + FILE_WC_CONFIGS_GROUP_NORMAL);
            wcConfigsGroupNormal = container.configs;
        }
    }
    
    private void WCParseConfigsGroupHard()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_WC_CONFIGS_GROUP_HARD + ".bin"))
        {
            wcConfigsGroupHard = (List<WCConfigGroupHard>) ServiceGameSave.Instance.Load(FILE_WC_CONFIGS_GROUP_HARD);
        }
        else
        {
            WCConfigsContainerGroupHard container = WCConfigsContainerGroupHard.Load(PATH + FILE_WC_CONFIGS_GROUP_HARD);
            wcConfigsGroupHard = container.configs;
        }
    }
    
    /// <summary>
    /// Save-first load of the CC table; each entry is expected to hold at least three stages for
    /// the level-splitting lookups.
    /// </summary>
    private void CCParseConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_CC_CONFIGS + ".bin"))
        {
            ccConfigs = (List<CCConfig>) ServiceGameSave.Instance.Load(FILE_CC_CONFIGS);
        }
        else
        {
            CCConfigsContainer container = CCConfigsContainer.Load(PATH + FILE_CC_CONFIGS);
            ccConfigs = container.configs;
        }
    }
    
    private void NEParseConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_NE_CONFIGS + ".bin"))
        {
            neConfigs = (List<NEConfig>) ServiceGameSave.Instance.Load(FILE_NE_CONFIGS);
        }
        else
        {
            NEConfigsContainer container = NEConfigsContainer.Load(PATH + FILE_NE_CONFIGS);
            neConfigs = container.configs;
        }
    }

    /// <summary>
    /// A saved teams file wins regardless of the store flag; only when none exists does
    /// GetStoreXmls() choose between teams2 and teams.
    /// </summary>
    private void ParseTeams()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_TEAMS + ".bin"))
        {
            teams = (List<Team>) ServiceGameSave.Instance.Load(FILE_TEAMS);
        }
        else {
            TeamsContainer container = TeamsContainer.Load(PATH + (ServiceFirebaseAnalytics.Instance.GetStoreXmls() > 0 ? FILE_TEAMS2 : FILE_TEAMS));
            teams = container.teams;
        }
    }
    
    /// <summary>
    /// Crazy teams, balls and fields never check for a saved copy; they always come from the
    /// resource picked by the store flag.
    /// </summary>
    private void ParseCrazyTeams()
    {
        CrazyTeamsContainer container = CrazyTeamsContainer.Load(PATH + (ServiceFirebaseAnalytics.Instance.GetStoreXmls() > 0 ? FILE_CRAZY_TEAMS2 : FILE_CRAZY_TEAMS));
        crazyTeams = container.teams;
    }

    private void ParseBalls()
    {
        BallContainer container = BallContainer.Load(PATH + (ServiceFirebaseAnalytics.Instance.GetStoreXmls() > 0 ? FILE_BALLS2 : FILE_BALLS));
        balls = container.balls;
    }

    private void ParseFields()
    {
        FieldContainer container = FieldContainer.Load(PATH + (ServiceFirebaseAnalytics.Instance.GetStoreXmls() > 0 ? FILE_FIELDS2 : FILE_FIELDS));
        fields = container.fields;
    }

    /// <summary>
    /// Re-reads the four store-dependent lists using the current GetStoreXmls() value; teams still
    /// prefers a saved file. The new lists have not been through LocalizeNames, so translated names
    /// appear only after LocalizeNames runs again.
    /// </summary>
    public void UpdateStoreXMLs()
    {
        ParseBalls();
        ParseCrazyTeams();
        ParseFields();
        ParseTeams();
    }

    /// <summary>
    /// Scores, rewards and packs are always read from the bundled resources.
    /// </summary>
    private void ParseScores()
    {
        ScoresContainer container = ScoresContainer.Load(PATH + FILE_SCORES);
        scores = container.scores;
    }

    private void ParseRewards()
    {
        RewardsWinContainer container = RewardsWinContainer.Load(PATH + FILE_REWARDS);
        rewards = container.rewards;
    }

    private void ParsePacks()
    {
        PackContainer container = PackContainer.Load(PATH + FILE_PACKS);
        packs = container.packs;
    }

    /// <summary>
    /// Save-first load of the per-level buff tables read by the GetBuff methods.
    /// </summary>
    private void ParseBuffConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_CRAZY_BUFF + ".bin"))
        {
            buffConfigs = (List<BuffConfig>) ServiceGameSave.Instance.Load(FILE_CRAZY_BUFF);
        }
        else
        {
            BuffContainer container = BuffContainer.Load(PATH + FILE_CRAZY_BUFF);
            buffConfigs = container.configs;
        }
    }

    /// <summary>
    /// Save-first load of the per-level obstacle tables read by the GetObstacle methods.
    /// </summary>
    private void ParseObstaclesConfigs()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_CRAZY_OBSTACLES + ".bin"))
        {
            obstaclesConfig = (List<ObstacleConfig>) ServiceGameSave.Instance.Load(FILE_CRAZY_OBSTACLES);
        }
        else
        {
            ObstacleContainer container = ObstacleContainer.Load(PATH + FILE_CRAZY_OBSTACLES);
            obstaclesConfig = container.configs;
        }
    }

    /// <summary>
    /// Save-first load of the wave list returned as-is by GetZombieWaves.
    /// </summary>
    private void ParseZombieWaves()
    {
        if (File.Exists(Application.persistentDataPath + PATH_SAVED + FILE_ZOMBIE_WAVES + ".bin"))
        {
            zombieWaves = (List<ZombieWave>) ServiceGameSave.Instance.Load(FILE_ZOMBIE_WAVES);
        }
        else
        {
            ZombieWaveContainer container = ZombieWaveContainer.Load(PATH + FILE_ZOMBIE_WAVES);
            zombieWaves = container.configs;
        }
    }
    
    /// <summary>
    /// EPL teams, matchdays, configs, enemy passes and scores are read only from the bundled
    /// resources.
    /// </summary>
    private void ParseEPLTeams()
    {
        EPLTeamsContainer container = EPLTeamsContainer.Load(PATH + FILE_EPL_TEAMS);
        eplTeams = container.teams;
    }
    
    private void ParseEPLMatchdays()
    {
        EPLGamesContainer container = EPLGamesContainer.Load(PATH + FILE_EPL_GAMES);
        eplMatchdays = container.matchdays;
    }

    private void EPLParseEnemyPassGroup()
    {
        EPLEnemyPassContainerGroup container = EPLEnemyPassContainerGroup.Load(PATH + FILE_EPL_ENEMY_PASS);
        eplEnemyPassGroup = container.eplEnemyPasses;
    }
    
    private void EPLParseConfigsGroup()
    {
        EPLConfigsContainerGroup container = EPLConfigsContainerGroup.Load(PATH + FILE_EPL_CONFIGS);
        eplConfigGroup = container.eplConfigs;
    }
    
    private void EPLParseScores()
    {
        EPLScoresContainer container = EPLScoresContainer.Load(PATH + FILE_EPL_SCORES);
        eplScores = container.scores;
    }
    
    /// <summary>
    /// Clamps the level to the last index and then finds the entry with that level, so 10 configs
    /// and a requested level of 15 give level 9. A negative level, or a missing level number, finds
    /// no entry and throws. Duplicate bot ids make ToDictionary throw, and the result maps each bot
    /// id to its probability.
    /// </summary>
    public Dictionary<string, int> GetCongfig(int level)
    {
        if (level > configs.Count - 1)
        {
            level = configs.Count - 1;
        }
        
        return configs.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
    }
    
    /// <summary>
    /// Chooses one of six tables: wcStage above 2 selects wcConfigs, wcConfigsNormal or
    /// wcConfigsHard, otherwise the matching Group table. EASY and NORMAL pick their own table and
    /// any other complexity falls through to the hard one. Each branch clamps the level to that
    /// table's Count - 1 before looking it up.
    /// </summary>
    public Dictionary<string, int> WCGetCongfig(int level)
    {
        if (MainRoot.Instance.userConfig.wcStage > 2)
        {
            if (MainMenu.wCComplexity == WCComplexity.EASY)
            {
                if (level > wcConfigs.Count - 1)
                {
                    level = wcConfigs.Count - 1;
                }
                
                return wcConfigs.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
            }
            if (MainMenu.wCComplexity == WCComplexity.NORMAL)
            {
                if (level > wcConfigsNormal.Count - 1)
                {
                    level = wcConfigsNormal.Count - 1;
                }
                
                return wcConfigsNormal.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
            }
            if (level > wcConfigsHard.Count - 1)
            {
                level = wcConfigsHard.Count - 1;
            }
            
            return wcConfigsHard.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
        }
        
        // From here wcStage is 2 or less, so the Group tables are used with the same EASY, NORMAL
        // and fallback order.
        if (MainMenu.wCComplexity == WCComplexity.EASY)
        {
            if (level > wcConfigsGroup.Count - 1)
            {
                level = wcConfigsGroup.Count - 1;
            }
                
            return wcConfigsGroup.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
        }
        if (MainMenu.wCComplexity == WCComplexity.NORMAL)
        {
            if (level > wcConfigsGroupNormal.Count - 1)
            {
                level = wcConfigsGroupNormal.Count - 1;
            }
                
            return wcConfigsGroupNormal.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
        }
        if (level > wcConfigsGroupHard.Count - 1)
        {
            level = wcConfigsGroupHard.Count - 1;
        }
                
        return wcConfigsGroupHard.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
    }
    
    /// <summary>
    /// A flat level is split into a config group (level / 3) and a stage inside it (level % 3), so
    /// level 7 reads group 2, stage 1. Only the group is clamped to Count - 1. A negative level
    /// gives a negative stage index and throws.
    /// </summary>
    public Dictionary<string, int> GetCCCongfig(int level)
    {
        int stage = level % 3;
        level /= 3;
        if (level > ccConfigs.Count - 1)
        {
            level = ccConfigs.Count - 1;
        }
        
        return ccConfigs.Find(config => config.level == level).stages[stage].bots.ToDictionary(x => x.id, w => w.probability);
    }

    /// <summary>
    /// Uses the same level / 3 grouping, so levels 6, 7 and 8 all return the whole config for group
    /// 2, clamped to the last group.
    /// </summary>
    public CCConfig GetCCConfigInfo(int level)
    {
        int stage = level % 3;
        level /= 3;
        if (level > ccConfigs.Count - 1)
        {
            level = ccConfigs.Count - 1;
        }
        
        return ccConfigs.Find(config => config.level == level);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers' edits change what every later lookup
    /// sees.
    /// </summary>
    public List<CCConfig> GetAllCCConfigs()
    {
        return ccConfigs;
    }

    public List<NEConfig> GetAllNEConfig()
    {
        return neConfigs;
    }
    
    /// <summary>
    /// Returns the count field of one bot in the clamped level's config. If no bot has that ID, the
    /// inner Find yields no match and reading count throws.
    /// </summary>
    public int CountZeroBot(int level, string ID)
    {
        if (level > configs.Count - 1)
        {
            level = configs.Count - 1;
        }
        
        return configs.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
    }
    
    /// <summary>
    /// Uses the same six-table choice and clamping as WCGetCongfig, then reads the named bot's
    /// count; a missing ID throws.
    /// </summary>
    public int WCCountZeroBot(int level, string ID)
    {
        if (MainRoot.Instance.userConfig.wcStage > 2)
        {
            if (MainMenu.wCComplexity == WCComplexity.EASY)
            {
                if (level > wcConfigs.Count - 1)
                {
                    level = wcConfigs.Count - 1;
                }
                
                return wcConfigs.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
            }
            if (MainMenu.wCComplexity == WCComplexity.NORMAL)
            {
                if (level > wcConfigsNormal.Count - 1)
                {
                    level = wcConfigsNormal.Count - 1;
                }
                
                return wcConfigsNormal.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
            }
            if (level > wcConfigsHard.Count - 1)
            {
                level = wcConfigsHard.Count - 1;
            }
        
            return wcConfigsHard.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
        }
        
        if (MainMenu.wCComplexity == WCComplexity.EASY)
        {
            if (level > wcConfigsGroup.Count - 1)
            {
                level = wcConfigsGroup.Count - 1;
            }
                
            return wcConfigsGroup.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
        }
        if (MainMenu.wCComplexity == WCComplexity.NORMAL)
        {
            if (level > wcConfigsGroupNormal.Count - 1)
            {
                level = wcConfigsGroupNormal.Count - 1;
            }
                
            return wcConfigsGroupNormal.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
        }
        if (level > wcConfigsGroupHard.Count - 1)
        {
            level = wcConfigsGroupHard.Count - 1;
        }
                
        return wcConfigsGroupHard.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
    }
    
    /// <summary>
    /// Splits the level into group and stage as GetCCCongfig does, then reads the named bot's count
    /// from that stage.
    /// </summary>
    public int CCCountZeroBot(int level, string ID)
    {
        int stage = level % 3;
        level /= 3;
        if (level > ccConfigs.Count - 1)
        {
            level = ccConfigs.Count - 1;
        }
        
        return ccConfigs.Find(config => config.level == level).stages[stage].bots.Find(zero => zero.id == ID).count;
    }
    
    /// <summary>
    /// Clamps the level to the highest level present in the list, not to Count - 1. It then clamps
    /// numberCollision to the number of rows at that level, relying on collision numbers running
    /// from 1 upward. Example: with a maximum level of 5 holding four rows, a call with level 8 and
    /// collision 6 becomes level 5, collision 4. Any failure, including an empty list, a level gap
    /// or a collision of 0, falls to the catch and returns 1.
    /// </summary>
    public int GetCountPass(int level, int numberCollision)
    {
        try
        {
            if (level > enemyPasses.Max(t => t.level))
            {
                level = enemyPasses.Max(t => t.level);
            }
            
            int count = enemyPasses.FindAll(x => x.level == level).Count;
            if (numberCollision > count)
            {
                numberCollision = count;
            }
            
            return enemyPasses.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
        }
        catch
        {
            return 1;
        }
    }
    
    /// <summary>
    /// The same clamp-and-find as GetCountPass, run on one of six pass tables chosen by wcStage and
    /// complexity the way WCGetCongfig chooses configs; every failure returns 1.
    /// </summary>
    public int WCGetCountPass(int level, int numberCollision)
    {
        try
        {
            if (MainRoot.Instance.userConfig.wcStage > 2)
            {
                if (MainMenu.wCComplexity == WCComplexity.EASY)
                {
                    if (level > wcEnemyPasses.Max(t => t.level))
                    {
                        level = wcEnemyPasses.Max(t => t.level);
                    }
                
                    int count = wcEnemyPasses.FindAll(x => x.level == level).Count;
                    if (numberCollision > count)
                    {
                        numberCollision = count;
                    }
                
                    return wcEnemyPasses.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
                }
                if (MainMenu.wCComplexity == WCComplexity.NORMAL)
                {
                    if (level > wcEnemyPassesNormal.Max(t => t.level))
                    {
                        level = wcEnemyPassesNormal.Max(t => t.level);
                    }
                
                    int count = wcEnemyPassesNormal.FindAll(x => x.level == level).Count;
                    if (numberCollision > count)
                    {
                        numberCollision = count;
                    }
                
                    return wcEnemyPassesNormal.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
                }
                // Only reached with wcStage above 2 and a complexity other than EASY or NORMAL, so
                // the hard table is used and the complexity value is written to the log.
                Debug.Log(MainMenu.wCComplexity);
                if (level > wcEnemyPassesHard.Max(t => t.level))
                {
                    level = wcEnemyPassesHard.Max(t => t.level);
                }
                
                int hardCount = wcEnemyPassesHard.FindAll(x => x.level == level).Count;
                if (numberCollision > hardCount)
                {
                    numberCollision = hardCount;
                }
                
                return wcEnemyPassesHard.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
            }
            
            // From here wcStage is 2 or less, so the Group pass tables are used.
            if (MainMenu.wCComplexity == WCComplexity.EASY)
            {
                if (level > wcEnemyPassesGroup.Max(t => t.level))
                {
                    level = wcEnemyPassesGroup.Max(t => t.level);
                }
                
                int count = wcEnemyPassesGroup.FindAll(x => x.level == level).Count;
                if (numberCollision > count)
                {
                    numberCollision = count;
                }
                
                return wcEnemyPassesGroup.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
            }
            if (MainMenu.wCComplexity == WCComplexity.NORMAL)
            {
                if (level > wcEnemyPassesGroupNormal.Max(t => t.level))
                {
                    level = wcEnemyPassesGroupNormal.Max(t => t.level);
                }
                
                int count = wcEnemyPassesGroupNormal.FindAll(x => x.level == level).Count;
                if (numberCollision > count)
                {
                    numberCollision = count;
                }
                
                return wcEnemyPassesGroupNormal.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
            }
            if (level > wcEnemyPassesGroupHard.Max(t => t.level))
            {
                level = wcEnemyPassesGroupHard.Max(t => t.level);
            }
                
            int groupHardCount = wcEnemyPassesGroupHard.FindAll(x => x.level == level).Count;
            if (numberCollision > groupHardCount)
            {
                numberCollision = groupHardCount;
            }
                
            return wcEnemyPassesGroupHard.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
        }
        catch
        {
            return 1;
        }
    }
    
    /// <summary>
    /// Uses the level as given, without the divide-by-three used by the CC config lookups;
    /// otherwise it clamps and falls back to 1 like GetCountPass.
    /// </summary>
    public int CCGetCountPass(int level, int numberCollision)
    {
        try
        {
            if (level > ccEnemyPasses.Max(t => t.level))
            {
                level = ccEnemyPasses.Max(t => t.level);
            }
            
            int count = ccEnemyPasses.FindAll(x => x.level == level).Count;
            if (numberCollision > count)
            {
                numberCollision = count;
            }
            
            return ccEnemyPasses.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
        }
        catch
        {
            return 1;
        }
    }

    /// <summary>
    /// Exact level match with no clamping, so a level absent from the buff table throws instead of
    /// returning the nearest one; the same holds for the other buff and obstacle getters.
    /// </summary>
    public List<TypeBuffConfLow> GetBuffLow(int level)
    {
        return buffConfigs.Find(x => x.level == level).typeBuffsLow;
    }
    
    public List<TypeBuffConfMiddle> GetBuffMiddle(int level)
    {
        return buffConfigs.Find(x => x.level == level).typeBuffsMiddle;
    }
    
    public List<TypeBuffConfHard> GetBuffHard(int level)
    {
        return buffConfigs.Find(x => x.level == level).typeBuffsHard;
    }
    
    /// <summary>
    /// Obstacle getters read the per-level obstacle table with the same exact-match rule as the
    /// buff getters.
    /// </summary>
    public List<TypeObstaclesConfLow> GetObstacleLow(int level)
    {
        return obstaclesConfig.Find(x => x.level == level).typeObstaclesLow;
    }
    
    public List<TypeObstaclesConfMiddle> GetObstacleMiddle(int level)
    {
        return obstaclesConfig.Find(x => x.level == level).typeObstaclesMiddle;
    }
    
    public List<TypeObstaclesConfHard> GetObstacleHard(int level)
    {
        return obstaclesConfig.Find(x => x.level == level).typeObstaclessHard;   
    }
    
    /// <summary>
    /// Returns the live teams list, which UpdateStoreXMLs can later replace with a different
    /// instance.
    /// </summary>
    public List<Team> GetTeams()
    {
        return teams;
    }
    
    /// <summary>
    /// Exact level match on the rewards table; a level with no entry throws.
    /// </summary>
    public int GetReward(int level)
    {
        return rewards.Find(x => level == x.level).count;
    }

    /// <summary>
    /// Picks which per-team difficulty field to return from the current complexity: complexity for
    /// EASY, complexity_normal for NORMAL, complexity_hard otherwise. An unknown id throws.
    /// </summary>
    public int GetWCComplexity(string id)
    {
        if (MainMenu.wCComplexity == WCComplexity.EASY)
        {
            return teams.Find(x => x.id == id).complexity;
        }
        if (MainMenu.wCComplexity == WCComplexity.NORMAL)
        {
            return teams.Find(x => x.id == id).complexity_normal;
        }
        
        return teams.Find(x => x.id == id).complexity_hard;
    }

    public List<ZombieWave> GetZombieWaves()
    {
        return zombieWaves;
    }
    
    /// <summary>
    /// Translates the bundled teams, which must be non-null, and also the user's saved wcTeams when
    /// that list exists, using each team's id as the translation key.
    /// </summary>
    private void LocalizeTeamNames()
    {
        foreach (var team in teams)
        {
            var name = LeanLocalization.GetTranslationText(team.id);
            if (name != null)
            {
                team.SetLocalizedName(name);
            }
        }
        
        var wcTeams = MainRoot.Instance.userConfig.wcTeams;
        if (wcTeams != null) {
            foreach (var team in wcTeams) {
                var name = LeanLocalization.GetTranslationText(team.id);
                if (name != null) {
                    team.SetLocalizedName(name);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other localizers, this one tolerates a null list and assigns name directly
    /// instead of calling SetLocalizedName; GetEPLLocalizedName later reads that field.
    /// </summary>
    private void LocalizeEPLTeamName()
    {
        if (eplTeams != null)
        {
            foreach (var team in eplTeams)
            {
                var name = LeanLocalization.GetTranslationText(team.id);
                if (name != null)
                {
                    team.name = name;
                }
            }
        }
    }
    
    /// <summary>
    /// Crazy teams, balls and fields are translated by id in the same way, and each list must be
    /// non-null.
    /// </summary>
    private void LocalizeCrazyTeamNames()
    {
        foreach (var team in crazyTeams)
        {
            var name = LeanLocalization.GetTranslationText(team.id);
            if (name != null)
            {
                team.SetLocalizedName(name);
            }
        }
    }
    
    private void LocalizeBallNames()
    {
        foreach (var ball in balls)
        {
            var name = LeanLocalization.GetTranslationText(ball.id);
            if (name != null)
            {
                ball.SetLocalizedName(name);
            }
        }
    }
    
    private void LocalizeFieldNames()
    {
        foreach (var field in fields)
        {
            var name = LeanLocalization.GetTranslationText(field.id);
            if (name != null)
            {
                field.SetLocalizedName(name);
            }
        }
    }
    
    /// <summary>
    /// Weighted random pick among scores whose isDraw matches. The weights of the matching scores
    /// are summed, a pick is drawn from [0, sum), and each weight is subtracted until the pick
    /// falls inside one. Example: weights 3, 1, 6 give a sum of 10; a pick of 5 becomes 2 after the
    /// first score and 1 after the second, then lands in the third. Scores with weight 0 are never
    /// chosen.
    /// </summary>
    public Score GetRandomScore(bool isDraw)
    {
        List<Score> tempScores = new List<Score>();
        int maxWeight = 0;
        foreach (var score in scores)
        {
            if (score.isDraw == isDraw)
            {
                tempScores.Add(score);
                maxWeight += score.weight;
            }
        }
        
        // The int overload of Random.Range excludes the upper bound, so the pick always ends
        // inside one positive weight; with no matching scores the sum is 0, the loop never runs
        // and null is returned.
        int pick = UnityEngine.Random.Range(0, maxWeight);
        for (int i = 0; i < tempScores.Count; i++)
        {
            if (pick < tempScores[i].weight)
            {
                return tempScores[i];
            }
            
            pick -= tempScores[i].weight;
        }
        
        return null;
    }

    /// <summary>
    /// Returns the translated name when LocalizeEPLTeamName found one, otherwise the name as
    /// loaded; an unknown id throws.
    /// </summary>
    public string GetEPLLocalizedName(string _id)
    {
        return eplTeams.Find(t => t.id == _id).name;
    }
    
    /// <summary>
    /// Daily rewards are always read from the bundled resource.
    /// </summary>
    private void ParseDailyRewards()
    {
        DailyRewardContainer container = DailyRewardContainer.Load(PATH + FILE_DAILY_REWARDS);
        dailyRewards = container.rewards;
    }

    /// <summary>
    /// Returns Find's default value, not an exception, when no reward has that day.
    /// </summary>
    public DailyReward GetDailyRewardByDay(int day)
    {
        return dailyRewards.Find(q => q.day == day);
    }
    
    public List<DailyReward> GetDailyRewards()
    {
        return dailyRewards;
    }
    
    /// <summary>
    /// EPL teams carry a single complexity value, so the WC complexity setting plays no part here;
    /// an unknown id throws.
    /// </summary>
    public int GetEPLComplexity(string id)
    {
        return eplTeams.Find(x => x.id == id).complexity;
    }
    
    /// <summary>
    /// Clamps to the last index of eplConfigGroup like CountZeroBot; a missing bot ID throws.
    /// </summary>
    public int EPLCountZeroBot(int level, string ID)
    {
        if (level > eplConfigGroup.Count - 1)
        {
            level = eplConfigGroup.Count - 1;
        }
                
        return eplConfigGroup.Find(config => config.level == level).bots.Find(zero => zero.id == ID).count;
    }
    
    /// <summary>
    /// Same clamp-and-find as GetCongfig over the EPL config list, returning a bot id to
    /// probability map.
    /// </summary>
    public Dictionary<string, int> EPLGetCongfig(int level)
    {
        if (level > eplConfigGroup.Count - 1)
        {
            level = eplConfigGroup.Count - 1;
        }
        
        return eplConfigGroup.Find(config => config.level == level).bots.ToDictionary(x => x.id, w => w.probability);
    }
    
    /// <summary>
    /// Same level and collision clamping as GetCountPass over the EPL pass list, returning 1 on any
    /// failure.
    /// </summary>
    public int EPLGetCountPass(int level, int numberCollision)
    {
        try
        {
            if (level > eplEnemyPassGroup.Max(t => t.level))
            {
                level = eplEnemyPassGroup.Max(t => t.level);
            }
                
            int count = eplEnemyPassGroup.FindAll(x => x.level == level).Count;
            if (numberCollision > count)
            {
                numberCollision = count;
            }
                
            return eplEnemyPassGroup.FindAll(x => x.level == level).Find(x => x.collisionNumber == numberCollision).pass;
        }
        catch
        {
            return 1;
        }
    }
    
    /// <summary>
    /// Same weighted pick as GetRandomScore, drawn from eplScores; it also returns null when no
    /// score matches isDraw.
    /// </summary>
    public EPLScore GetRandomEplScore(bool isDraw)
    {
        List<EPLScore> tempScores = new List<EPLScore>();
        int maxWeight = 0;
        foreach (var score in eplScores)
        {
            if (score.isDraw == isDraw)
            {
                tempScores.Add(score);
                maxWeight += score.weight;
            }
        }
        
        int pick = UnityEngine.Random.Range(0, maxWeight);
        for (int i = 0; i < tempScores.Count; i++)
        {
            if (pick < tempScores[i].weight)
            {
                return tempScores[i];
            }
            
            pick -= tempScores[i].weight;
        }
        
        return null;
    }
}
