/*
 * Runs one timed match of the cup mode and its end-of-match flow. Init either resumes a match
 * saved in userConfig or starts a new one, picks one of three fields by levelStage % 3, and spawns
 * the bots with CreateTeam. SetTimer plays a countdown (TimerDT) and then starts StartMatchTimer,
 * which counts down while isTickTimer is set and calls EndMatch at zero. Goal events raise a
 * score, respawn the team and, through NextRound, restart the clock from the time that was left.
 * EndMatch freezes time and goes to Victory, Draw (a 20-second golden-ball round, then an additive
 * shoot-out scene reporting back through ShootOutOver) or Defeat (a rematch paid by an ad or by
 * 200 soft currency).
 */
using Firebase.Analytics;
using Lean.Localization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using TMPro;
using Fabric.Crashlytics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Drives GameManagers.instance's ball, camera and bot list directly. It owns the match clock, both
/// scores, the pause popup and every end-of-match popup, including the share cards.
/// </summary>
public class CCManager : MonoBehaviour
{
    //Panels
    [Header("---Game GUI---")]
    [SerializeField] private TextMeshProUGUI softCurrency, matchTimerText, scoreGoalText;
    /// <summary>
    /// Goal handlers raise the backing fields directly, while saving and restoring go through these
    /// properties. The accessors add no logic, so both paths read and write the same value.
    /// </summary>
    public int scorePlayer { get { return _scorePlayer; } set { _scorePlayer = value; } }
    public int scoreEnemy { get { return _scoreEnemy; } set { _scoreEnemy = value; } }

    private int _scorePlayer;
    private int _scoreEnemy;

    [SerializeField] private TextMeshProUGUI timerText1, timerText2, timerText3,
                             goalStaticText0, goalStaticText1, goalStaticText2,
                             goalCoinText, titleEndMatch;
    [SerializeField] private GameObject backgroundStaticGoal;
    [SerializeField] private Image playerFlag, enemyFlag;

    [Header("---Pause Popup---")]
    [SerializeField] private GameObject pausePopup;
    [SerializeField] private Button pauseBtn, resumeBtn, backBtnPause;

    [Header("---End Match Popup---")]
    [SerializeField] private GameObject reMatchPanel, endMatchPopup, 
                         continueADS, buttons, sharePopup;
    /// <summary>
    /// Fills down to 0 over 10 real-time seconds while a rematch is on offer in Defeat. Its
    /// completion callback decides what the losing screen shows next.
    /// </summary>
    [SerializeField] private Slider timeSlider;
    [SerializeField] private Button backBtn, playADS;
    [SerializeField] private GameObject adLoading;
    [SerializeField] private Button replayBtn;
    [SerializeField] private GameObject backgroundVictory, backgroundEndMatch;
    [SerializeField] private TextMeshProUGUI softCurrencyText, adsRematchText;
    /// <summary>
    /// rematchWideBtnImage reskins playADS for the soft-currency rematch. replaySpr replaces it in
    /// Init when ads are removed or the ads rate is 0.
    /// </summary>
    [SerializeField] private Sprite rematchWideBtnImage, replaySpr;
    [SerializeField] private Button backMenu, shareBtn;

    [Header("---Share Panel---")]
    [SerializeField] private GameObject sharePanel;
    [SerializeField] private Image player1Img;
    [SerializeField] private Image player2Img;
    [SerializeField] private Image flag1Img;
    [SerializeField] private Image flag2Img;
    [SerializeField] private TextMeshProUGUI team1Txt;
    [SerializeField] private TextMeshProUGUI team2Txt;
    [SerializeField] private TextMeshProUGUI score1Txt;
    [SerializeField] private TextMeshProUGUI score2Txt;
    [SerializeField] private Image sharePreviewImg;
    [SerializeField] private Image sharePreviewBorderImg;
    /// <summary>
    /// Built from the latest screenshot in TakeSS, which destroys the previous sprite and texture
    /// first so captures do not pile up in memory.
    /// </summary>
    Sprite sharePreviewSprite;

    [SerializeField] private GameObject shareChPanel;
    [SerializeField] private Image player1ChImg;
    [SerializeField] private Image flag1ChImg;
    [SerializeField] private TextMeshProUGUI team1ChTxt;
    [SerializeField] private Image sharePreviewChImg;
    [SerializeField] private Image sharePreviewChBorderImg;
    Sprite sharePreviewSpriteCh;
    [SerializeField] private TextMeshProUGUI placeChTxt;
    [SerializeField] private TextMeshProUGUI title0, title1, title2;

    [Header("---Win Animation---")]
    [SerializeField] private CCWinAnimation winAnimation;
    [SerializeField] private Button shareChBtn;

    [Header("---Reward Panel---")]
    [SerializeField] private CCRewardPanel cCRewardPanel;

    [Header("---Pop Up---")]
    [SerializeField] private PopUpUI popUp;

    [Header("---DRAW Popups---")]
    [SerializeField] private GameObject goldenBallPopup;

    [Header("---GamePlay---")]
    [SerializeField] private List<GameObject> fields = new List<GameObject>();
    [SerializeField] private List<GameObject> dynamicObject = new List<GameObject>();
    /// <summary>
    /// Full match length in seconds. A saved time equal to this value (or 0) is read by Init as "no
    /// match in progress", and EndMatch resets timerMatch back to it.
    /// </summary>
    [SerializeField] private int startTimerMatch = 60;

    [Header("---SOUND---")]
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button musicBtn;

    [SerializeField] private Transform coinsContainer;
    [SerializeField] private Transform buffContainer;
    [SerializeField] private Transform obstacleContainer;

    public BuffManager buffManager;
    public ObstacleManager obstacleManager;

    /// <summary>
    /// Maps the field index (levelStage % 3) to the GameManagers spawn-point list for that field.
    /// CreateTeam spawns one bot prefab per point in the chosen list.
    /// </summary>
    private Dictionary<int, List<Transform>> spawnPointsBotCount;
    
    /// <summary>
    /// isStartGame is true between the end of the countdown and the next goal or end. Update only
    /// lets Escape open the pause popup while it is set.
    /// </summary>
    bool isStartGame;
    bool isPause;
    bool isOpenPause;
   
    /// <summary>
    /// Runs as a coroutine because unpausing waits out the 1.33-second countdown before time scale
    /// comes back.
    /// </summary>
    public void SetPause(bool paused)
    {
        StartCoroutine(StartTimerPause(paused));
    }

    /// <summary>
    /// StartMatchTimer only subtracts time while this is true. Goals and EndMatch clear it to
    /// freeze the clock without stopping the coroutine.
    /// </summary>
    bool isTickTimer;

    bool isGoldenBall;
    /// <summary>
    /// Set by the first draw so that a second draw goes to the shoot-out instead of another
    /// golden-ball round. It is saved and restored with the match.
    /// </summary>
    bool isLastRound;
    /// <summary>
    /// Set by Defeat. Leaving to a menu while it is set rounds levelStage down to the first stage
    /// of its group of three, e.g. 7 becomes 3 * (7 / 3) = 6.
    /// </summary>
    bool isDefeat;

    [SerializeField] private GameObject loadingCanvas;
    [SerializeField] private Image sceneSplash;

    public delegate void StartRoundLoad();
    /// <summary>
    /// Raised in SetTimer once the countdown has finished and time scale is back to 1.
    /// </summary>
    public static StartRoundLoad StartRoundGame;

    public delegate void NextRoundLoad();
    /// <summary>
    /// Raised after the two-second goal pause in NextRound, and on every rematch in WatchADS.
    /// </summary>
    public static NextRoundLoad NextRoundGame;

    public delegate void Reward(int stage, int index, bool isWin);
    public static Reward RewardPlayer;

    /// <summary>
    /// These two static flags pick the rematch offer. With neither set, the offer is an ad rematch.
    /// With isRewardADS set, it is the 200-coin rematch. With isSoftCurrency also set, Defeat shows
    /// no rematch at all. Init resets both flags, or restores them from a saved match.
    /// </summary>
    static bool isRewardADS;
    static bool isSoftCurrency;
    float matchTime;
    /// <summary>
    /// timerMatch is where the next StartMatchTimer starts. timerMatchTick (below) is the live
    /// remaining time written every frame; it is saved and is copied back into timerMatch in
    /// NextRound.
    /// </summary>
    float timerMatch;
    GameObject enemyContainer;
    float timerMatchTick;
    /// <summary>
    /// Kept so that NextRound can stop the running clock before SetTimer starts a new one.
    /// </summary>
    Coroutine matchTimerCoroutine;
    /// <summary>
    /// Real-time sequence that delays showing the end-of-match buttons. The rematch paths kill it
    /// so its callback cannot reopen them over a restarted match.
    /// </summary>
    Sequence tweenDelay;
    /// <summary>
    /// Set by EndMatch and cleared by the countdown's final callback in TimerDT. While it is true,
    /// OnApplicationFocus does not save over the stored progress.
    /// </summary>
    bool isNoSave;

    /// <summary>
    /// isPulse records that the looping timer pulse (tween id 45) has been started. timerColor
    /// holds the current colour band 0-3, so each colour is applied once per band rather than every
    /// frame.
    /// </summary>
    bool isPulse;
    int timerColor;

    /// <summary>
    /// Square capture of the screen, shared by TakeSS, TakeChampSS and the two share coroutines.
    /// </summary>
    [SerializeField] private Texture2D screenshot;

    public delegate void GoalPlayer();
    /// <summary>
    /// Static events raised outside this class when a goal is scored. OnEnable subscribes
    /// SetPlayerGoal and SetEnemyGoal to them, and OnDisable removes them.
    /// </summary>
    public static GoalPlayer ScoreGoalPlayer;

    public delegate void GoalEnemy();
    public static GoalEnemy ScoreGoalEnemy;

    private void Awake()
    {
        // Sets the mode in Awake so that it is in place before any Start method runs.
        MainRoot.Instance.gameMode = GAMEMODE.CRAZY;

        // Bot.isFreeze is static, so it is cleared here in case a freeze was still active when the
        // previous match ended.
        Bot.isFreeze = false;        
    }


    private void Start()
    {
        // Init runs first so the scene and the timer are set up before any ad is requested.
        Init();

        if(ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {

        }

        // An interstitial is shown on entry only when the remote ads rate is above 1.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallShowInterstitial();
        }

        // When no rewarded video is ready and ads are neither removed nor turned off, the rematch
        // button is swapped for a loading indicator until the ad service calls AdLoadedCallback.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo()
            && PlayerPrefs.GetInt("ads_removed", 0) != 1 && UnityEngine.PlayerPrefs.GetInt("ads_rate", 1) != 0)
        {
            AdLoading();
        }
    }

    void Init()
    {
        isRewardADS = false;
        isSoftCurrency = false;
        isGoldenBall = true;
        // Rebuilt on every Init from GameManagers' three spawn lists, so a scene reload never
        // keeps stale transforms.
        spawnPointsBotCount = new Dictionary<int, List<Transform>>();
        spawnPointsBotCount.Add(0, GameManagers.instance.listPoints);
        spawnPointsBotCount.Add(1, GameManagers.instance.listPointsHard);
        spawnPointsBotCount.Add(2, GameManagers.instance.listPointsVeryHard);

        // Example: levelStage 5 gives 5 % 3 = 2, so field 2 is enabled and the camera border is
        // set to 72.
        EnableField(MainRoot.Instance.userConfig.levelStage % 3);
        timerMatch = startTimerMatch;

        //матч еще начинался
        if ((int)MainRoot.Instance.userConfig.saveTimeCC != 0 && (int)MainRoot.Instance.userConfig.saveTimeCC != startTimerMatch
            || MainRoot.Instance.userConfig.isSaveLastRoundCC)
        {
            timerMatch = MainRoot.Instance.userConfig.saveTimeCC;
            scorePlayer = MainRoot.Instance.userConfig.saveScorePlayerCC;
            scoreEnemy = MainRoot.Instance.userConfig.saveScoreEnemyCC;
            isRewardADS = MainRoot.Instance.userConfig.isSaveRewardADSCC;
            isSoftCurrency = MainRoot.Instance.userConfig.isSaveSoftCurrencyCC;
            isLastRound = MainRoot.Instance.userConfig.isSaveLastRoundCC;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
        }
        //матч только начат
        else if ((int)MainRoot.Instance.userConfig.saveTimeCC == 0 || (int)MainRoot.Instance.userConfig.saveTimeCC == startTimerMatch)
        {
            timerMatch = startTimerMatch;
            scorePlayer = 0;
            scoreEnemy = 0;
            isRewardADS = false;
            isSoftCurrency = false;
            isLastRound= false;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
        }
        // Seeds the live tick so that a save made before the clock starts keeps the restored time.
        timerMatchTick = timerMatch;

        // A match saved at the start of a shoot-out has time 0, level scores and isLastRound set.
        // EndMatch then takes Draw, which goes straight back to StartShootOut.
        if (isLastRound && timerMatch <= 0 && scorePlayer == scoreEnemy)
        {
            EndMatch();
        }
        else
        {
            // The one-second wait in SetTimer uses scaled time. CreateTeam spawns the bots in
            // parallel during that wait.
            StartCoroutine(SetTimer(1f));
            StartCoroutine(CreateTeam(MainRoot.Instance.userConfig.levelStage));
        }

        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
        FormatTimeMatch(timerMatch);

        // Button alpha shows the setting: 1 when on and 0.5 when off. SetEnableSound and
        // SetEnableMusic repeat the same rule when toggled.
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        }

        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        }

        ButtonListeners();

        // The stage config gives the opponent team id. When it equals the player's team, the "Alt"
        // suffix picks a second flag so that the two sides differ.
        var config = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);

        if(MainRoot.Instance.userConfig.ccPlayerTeamId != config.teamId)
        {
            playerFlag.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
            enemyFlag.sprite = ServiceSprites.Instance.GetFlag(config.teamId);
        }
        else
        {
            playerFlag.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
            enemyFlag.sprite = ServiceSprites.Instance.GetFlag(config.teamId+"Alt");
        }

        if(PlayerPrefs.GetInt("ads_removed", 0) == 1 || UnityEngine.PlayerPrefs.GetInt("ads_rate", 1) == 0)
        {
            playADS.image.sprite = replaySpr;
        }

        // The ball stays still until SetTimer's countdown starts its animation again.
        GameManagers.instance.ball.StopAnimation();
    }

    /// <summary>
    /// Called once from Init. OnDisable removes most of these listeners.
    /// </summary>
    void ButtonListeners()
    {
        pauseBtn.onClick.AddListener(() =>
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            pausePopup.SetActive(true);
            // Hiding the pause button stops a second press while the pause coroutine is running.
            pauseBtn.gameObject.SetActive(false);
            SetPause(true);
        });

        resumeBtn.onClick.AddListener(() => {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            pauseBtn.gameObject.SetActive(true);
            pausePopup.SetActive(false);
            SetPause(false);
        });

        playADS.onClick.AddListener(() => {
            // The shoot-out scene is still loaded when a rematch is taken after losing penalties.
            // This branch restores the main HUD, ball and camera, unloads that scene, respawns the
            // bots and clears the penalty result.
            if (SceneManager.GetSceneByName("ShootOut").isLoaded)
            {
                endMatchPopup.SetActive(true);
                scoreGoalText.gameObject.SetActive(true);
                playerFlag.transform.parent.gameObject.SetActive(true);
                enemyFlag.transform.parent.gameObject.SetActive(true);
                GameManagers.instance.cam.transform.GetChild(0).gameObject.SetActive(true);
                SceneManager.UnloadSceneAsync("ShootOut");

                GameManagers.instance.ball.gameObject.SetActive(true);
                GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
                GameManagers.instance.cam.transform.GetComponent<CameraController>().enabled = true;
                softCurrency.transform.parent.gameObject.SetActive(true);

                StartCoroutine(CreateTeam(MainRoot.Instance.userConfig.levelStage));
                penalties = false;
            }

            matchTimerText.gameObject.SetActive(true);
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            // First rematch: a rewarded ad, as long as ads are on and none has been used yet.
            // Second rematch: 200 soft currency. The final else grants the rematch directly. It is
            // reached when ads are off and the ad rematch is still unused, or when both rematches
            // are already used.
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0 && !isRewardADS)
            {
                if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
                {
                    ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
                }
            }
            else if (isRewardADS && !isSoftCurrency)
            {
                if (MainRoot.Instance.userConfig.softCurrency >= 200)
                {
                    // ClickSoftCurrency takes the 200 coins and resets the popups, then WatchADS
                    // zeroes the scores and restarts the countdown.
                    ClickSoftCurrency();
                    WatchADS();
                }
                else
                    popUp.Open(LeanLocalization.GetTranslationText("NoMoney"), null);
            }
            else
            {
                WatchAdCallback(true);
            }
        });

        backMenu.onClick.AddListener(BackMenu);
        backBtnPause.onClick.AddListener(BackMenuPause);
        replayBtn.onClick.AddListener(ReplayGame);

        shareBtn.onClick.AddListener(() => {
            // The panel must be visible before TakeSSAndShare captures it at the end of the frame.
            sharePanel.SetActive(true);
            StartCoroutine(TakeSSAndShare());
            ServiceFirebaseAnalytics.Instance.LogShareScore();
            ServiceGameAnalytics.Instance.LogShareScore();
        });

        shareChBtn.onClick.AddListener(() => {
            // Fills the champion card before it is shown and captured.
            PrepareChampionScreenshot();
            shareChPanel.SetActive(true);
            StartCoroutine(TakeChSSAndShare());
            ServiceFirebaseAnalytics.Instance.LogShareScore();
            ServiceGameAnalytics.Instance.LogShareScore();
        });

        //sound
        soundBtn.onClick.AddListener(SetEnableSound);

        //mus
        musicBtn.onClick.AddListener(SetEnableMusic);
    }

    /// <summary>
    /// Shared reset for the ad rematch. It restores time scale, kills the pending button delay,
    /// hides every end popup and marks the ad rematch as used. Clearing isLastRound means a later
    /// draw gets a golden-ball round again.
    /// </summary>
    void ClickRewardADS()
    {
        isPulse = false;
        Time.timeScale = 1;
        tweenDelay.Kill();

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StopAnimation();

        GameManagers.instance.ball.StopVelocityBall();
        isLastRound = false;
        isGoldenBall = true;
        buttons.SetActive(false);
        continueADS.SetActive(false);
        endMatchPopup.SetActive(false);
        sharePopup.SetActive(false);
        isRewardADS = true;
        FormatTimeMatch(timerMatch);
        isDefeat = false;
    }

    /// <summary>
    /// Same reset as ClickRewardADS, and it also marks the paid rematch as used and subtracts 200.
    /// The caller checks that the balance is at least 200 before calling.
    /// </summary>
    void ClickSoftCurrency()
    {
        isPulse = false;
        Time.timeScale = 1;
        tweenDelay.Kill();

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StopAnimation();

        GameManagers.instance.ball.StopVelocityBall();
        isLastRound = false;
        isGoldenBall = true;
        buttons.SetActive(false);
        continueADS.SetActive(false);
        endMatchPopup.SetActive(false);
        sharePopup.SetActive(false);
        isRewardADS = true;
        FormatTimeMatch(timerMatch);
        isSoftCurrency = true;
        MainRoot.Instance.userConfig.softCurrency -= 200;
        isDefeat = false;
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
        ServiceFirebaseAnalytics.Instance.LogSoftCurrencyRematch();
        ServiceGameAnalytics.Instance.LogSoftCurrencyRematch();
    }

    /// <summary>
    /// Shows the loading canvas while the rewarded video plays. WatchAdCallback hides it whatever
    /// the result. With ads turned off, the reward is granted directly.
    /// </summary>
    public void WatchAd()
    {
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0)
        {
            if (ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
            {
                loadingCanvas.SetActive(true);
            }
            else
            {
                ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
            }
        }
        else
        {
            WatchAdCallback(true);
        }
    }

    /// <summary>
    /// Registered with the ad service in OnEnable. It shows the rematch button once a rewarded
    /// video is available. Both references are null-checked before use.
    /// </summary>
    void AdLoadedCallback()
    {
        if (playADS != null)
            playADS.gameObject.SetActive(true);
        if (adLoading != null)
            adLoading.SetActive(false);
    }

    /// <summary>
    /// Ad-loading counterpart of AdLoadedCallback: it hides the rematch button and shows the
    /// spinner.
    /// </summary>
    void AdLoading()
    {
        if (playADS != null)
            playADS.gameObject.SetActive(false);
        if (adLoading != null)
            adLoading.SetActive(true);
    }

    /// <summary>
    /// On success, it prepares the rematch, resumes it after a short real-time wait, and resets the
    /// saved progress to a new full-length match. The loading canvas is hidden whether or not the
    /// ad succeeded.
    /// </summary>
    private void WatchAdCallback(bool success)
    {
        if (success)
        {
            ClickRewardADS();
            StartCoroutine(ResumeAfterAdsCour());
            MainRoot.Instance.userConfig.saveTimeCC = startTimerMatch;
            MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
            MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
            MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
            MainRoot.Instance.userConfig.isSaveLastRoundCC = false;
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("continue_cc_match" + MainRoot.Instance.userConfig.levelStage);
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("continue_cc_match" + MainRoot.Instance.userConfig.levelStage);
            Crashlytics.Log("rewarded_ads_watched_continue_cc_match" + MainRoot.Instance.userConfig.levelStage);
            StopSSTweens();
            penalties = false;
        }
        loadingCanvas.SetActive(false);
    }

    IEnumerator ResumeAfterAdsCour()
    {
        // Real-time wait, so it elapses even if time scale is still 0 from EndMatch.
        yield return new WaitForSecondsRealtime(0.2f);
        WatchADS();
    }

    /// <summary>
    /// Fills the share card with both teams' art, flags, names and the score.
    /// </summary>
    void PrepareScreenshot()
    {
        CCConfig conf;

        // Victory has already raised levelStage, so the opponent just beaten sits one stage back.
        // Example: a win at stage 4 leaves levelStage at 5, and config 4 is read.
        if (victory)
        {
            conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage - 1);
        }
        else
        {
            conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
        }

        // The player's preview is searched in the regular team previews first, then in the cup
        // teams.
        var player1 = ServiceSprites.Instance.GetTeamColoredPreviews().Find((q) => {  return q.name == MainRoot.Instance.userConfig.ccPlayerTeamId; });

        if (player1 == null)
        {
            player1 = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((q) => { return q.name == MainRoot.Instance.userConfig.ccPlayerTeamId; });
        }

        player1Img.sprite = player1;
        player2Img.sprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((q) => { return q.name == conf.teamId; });

        // When both sides are the same team, the opponent switches to its "Alt" sprite, as the
        // flags do in Init.
        if(MainRoot.Instance.userConfig.ccPlayerTeamId == conf.teamId)
        {
            player2Img.sprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((q) => { return q.name == conf.teamId+"Alt"; });
        }

        if (MainRoot.Instance.userConfig.ccPlayerTeamId != conf.teamId)
        {
            flag1Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
            flag2Img.sprite = ServiceSprites.Instance.GetFlag(conf.teamId);
        }
        else
        {
            flag1Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
            flag2Img.sprite = ServiceSprites.Instance.GetFlag(conf.teamId + "Alt");
        }

        // The player's name comes from the regular teams list when found there, otherwise from the
        // cup teams list.
        var team1 = ServiceXML.Instance.teams.Find((t) => { return t.id == MainRoot.Instance.userConfig.ccPlayerTeamId; });
        var crTeam1 = ServiceXML.Instance.crazyTeams.Find((t) => { return t.id == MainRoot.Instance.userConfig.ccPlayerTeamId; });

        if(MainRoot.Instance.userConfig.ccPlayerTeamId != conf.teamId)
        {
            var crTeam2 = ServiceXML.Instance.crazyTeams.Find((t) => { return t.id == conf.teamId; });
            team2Txt.text = crTeam2.name.ToUpper();
        }
        else
        {
            var crTeam2 = ServiceXML.Instance.crazyTeams.Find((t) => { return t.id == conf.teamId+"Alt"; });
            team2Txt.text = crTeam2.name.ToUpper();
        }

        if (team1 == null)
        {
            team1Txt.text = crTeam1.name.ToUpper();
        }
        else
        {
            team1Txt.text = team1.name.ToUpper();
        }

        // After a shoot-out, the penalty tally is appended in brackets. Example: 2 and 4 penalties
        // gives "2(4)".
        if(!penalties)
        {
            score1Txt.text = scorePlayer.ToString();
            score2Txt.text = scoreEnemy.ToString();
        }
        else
        {
            score1Txt.text = scorePlayer.ToString() + "("+ playerPen + ")";
            score2Txt.text = scoreEnemy.ToString() + "(" + enemyPen + ")";
        }
        
    }

    /// <summary>
    /// Champion card: it shows only the player's side, with a localized title instead of a score.
    /// </summary>
    void PrepareChampionScreenshot()
    {
        var conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);

        var player1 = ServiceSprites.Instance.GetTeamColoredPreviews().Find((q) => { return q.name == MainRoot.Instance.userConfig.ccPlayerTeamId; });

        if (player1 == null)
        {
            player1 = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find((q) => { return q.name == MainRoot.Instance.userConfig.ccPlayerTeamId; });
        }

        player1ChImg.sprite = player1;
        flag1ChImg.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
     
        var team1 = ServiceXML.Instance.teams.Find((t) => { return t.id == MainRoot.Instance.userConfig.ccPlayerTeamId; });
        var crTeam1 = ServiceXML.Instance.crazyTeams.Find((t) => { return t.id == MainRoot.Instance.userConfig.ccPlayerTeamId; });

        if (team1 == null)
        {
            team1ChTxt.text = crTeam1.name.ToUpper();
        }
        else
        {
            team1ChTxt.text = team1.name.ToUpper();
        }

        placeChTxt.text = LeanLocalization.GetTranslationText("ChampionShare");
    }

    /// <summary>
    /// Lays the share card out at full size with a transparent border. It waits for the end of the
    /// frame so the card has been rendered before ReadPixels reads it.
    /// </summary>
    IEnumerator TakeSS()
    {
        PrepareScreenshot();
        sharePanel.SetActive(true);
        sharePanel.transform.localPosition = Vector3.zero;
        sharePanel.transform.localScale = Vector3.one;
        sharePreviewBorderImg.color = new Color(1f, 1f, 1f, 0f);

        yield return new WaitForEndOfFrame();

        Destroy(sharePreviewSprite);
        Destroy(screenshot);
        // Captures a Screen.width square centred vertically. Example: on a 1080x1920 screen, y =
        // 960 - 540 = 420 and the rect is 1080x1080.
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();

        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0f, 0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100f);
        sharePreviewImg.sprite = sharePreviewSprite;

        sharePreviewImg.gameObject.SetActive(true);
        // The tweens use SetUpdate(true) so they still play while time scale is 0 on the end
        // screen. The card shrinks to 0.29, moves up to y 280, and is then hidden.
        sharePreviewBorderImg.DOFade(1f, 0.5f).SetUpdate(true).SetEase(Ease.OutCubic);
        ssScaleTween = sharePanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        ssYTween = sharePanel.transform.DOLocalMoveY(280f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() =>
        {
            sharePanel.SetActive(false);
        });
    }

    /// <summary>
    /// Kills the preview tweens and returns the panel to the origin at scale 1, so the next TakeSS
    /// starts from the full-size layout.
    /// </summary>
    void StopSSTweens()
    {
        if (ssScaleTween != null)
        {
            ssScaleTween.Kill();
        }

        if (ssYTween != null)
        {
            ssYTween.Kill();
        }

        sharePanel.SetActive(false);
        sharePanel.transform.localPosition = Vector3.zero;
        sharePanel.transform.localScale = Vector3.one;
    }

    Tweener ssScaleTween;
    Tweener ssYTween;

    /// <summary>
    /// Waits one real-time second before showing the champion card, then captures it as TakeSS
    /// does. The card shrinks and moves down to y -375, then resets.
    /// </summary>
    IEnumerator TakeChampSS()
    {
        PrepareChampionScreenshot();
        sharePreviewChImg.color = new Color(1f, 1f, 1f, 0f);
        sharePreviewChBorderImg.color = new Color(1f, 1f, 1f, 0f);

        yield return new WaitForSecondsRealtime(1f);

        shareChPanel.SetActive(true);

        yield return new WaitForEndOfFrame();

        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();

        sharePreviewSpriteCh = Sprite.Create(screenshot, new Rect(0f, 0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100f);
        sharePreviewChImg.sprite = sharePreviewSpriteCh;

        sharePreviewChImg.DOFade(1f, 1f).SetUpdate(true).SetEase(Ease.OutCubic);
        sharePreviewChBorderImg.DOFade(1f, 1f).SetUpdate(true).SetEase(Ease.OutCubic);
        shareChPanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        shareChPanel.transform.DOLocalMoveY(-375f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() =>
        {
            shareChPanel.SetActive(false);
            shareChPanel.transform.localPosition = Vector3.zero;
            shareChPanel.transform.localScale = Vector3.one;
        });
    }

    /// <summary>
    /// Uses the existing screenshot if there is one, otherwise captures now. The PNG is written to
    /// the temporary cache under a fixed name, so each share overwrites the last, and the native
    /// share sheet is then opened.
    /// </summary>
    IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
            screenshot.Apply();
        }

        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        new NativeShare()
           .AddFile(filePath)
           .SetSubject("Scroll Soccer")
           .SetText("Check out my score! Try beating it yourself - download Scroll Soccer for free now https://download.example/soccer #scrollsoccer")
           .Share();

        sharePanel.SetActive(false);
    }

    /// <summary>
    /// Same flow as TakeSSAndShare, closing the champion panel afterwards.
    /// </summary>
    IEnumerator TakeChSSAndShare()
    {
        yield return new WaitForEndOfFrame();

        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
            screenshot.Apply();
        }

        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        new NativeShare()
           .AddFile(filePath)
           .SetSubject("Scroll Soccer")
           .SetText("Check out my score! Try beating it yourself - download Scroll Soccer for free now https://download.example/soccer #scrollsoccer")
           .Share();

        shareChPanel.SetActive(false);
    }

    /// <summary>
    /// Expects a field index from 0 to 2. Each index sets its own camera scroll border: 34, 54 or
    /// 72. Only the chosen field and its dynamic objects are activated here.
    /// </summary>
    void EnableField(int levelStage)
    {
        if(levelStage == 0)
        {
            GameManagers.instance.borderCamPos = 34f;
        }

        if (levelStage == 1)
        {
            GameManagers.instance.borderCamPos = 54f;
        }

        if (levelStage == 2)
        {
            GameManagers.instance.borderCamPos = 72f;
        }

        fields[levelStage].SetActive(true);
        dynamicObject[levelStage].SetActive(true);
    }
    private void Update()
    {
        // Accumulated scaled time.
        matchTime += Time.deltaTime;

        // Escape (also the Android back button) toggles pause during play. On the end screen, with
        // the share popup and the end background both up, it leaves for the menu instead, first
        // rounding levelStage down after a defeat.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isStartGame && !endMatchPopup.activeSelf)
                HardWareBtn();

            if(sharePopup.activeSelf && backgroundEndMatch.activeSelf)
            {
                if (isDefeat)
                    MainRoot.Instance.userConfig.levelStage = 3 * (MainRoot.Instance.userConfig.levelStage / 3);
                Preloader.Instance.LoadNewScene("Menu");
            }
        }
    }

    /// <summary>
    /// A coin pickup raises coinBuffCollision, which both refreshes the currency label (SetScore)
    /// and plays the coin popup (ScoreGoalDT).
    /// </summary>
    private void OnEnable()
    {
        ScoreGoalPlayer += SetPlayerGoal;
        ScoreGoalEnemy += SetEnemyGoal;

        CoinsBuff.coinBuffCollision += SetScore;
        ShootOutManager.Finish += ShootOutOver;

        CoinsBuff.coinBuffCollision += ScoreGoalDT;

        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Mirrors OnEnable so the static events do not keep calling into a destroyed manager.
    /// </summary>
    private void OnDisable()
    {
        pauseBtn.onClick.RemoveAllListeners();
        playADS.onClick.RemoveAllListeners();
        resumeBtn.onClick.RemoveAllListeners();
        backMenu.onClick.RemoveAllListeners();
        backBtnPause.onClick.RemoveAllListeners();
        ScoreGoalPlayer -= SetPlayerGoal;
        ScoreGoalEnemy -= SetEnemyGoal;
        soundBtn.onClick.RemoveAllListeners();
        musicBtn.onClick.RemoveAllListeners();
        shareBtn.onClick.RemoveAllListeners();
        shareChBtn.onClick.RemoveAllListeners();

        CoinsBuff.coinBuffCollision -= SetScore;
        ShootOutManager.Finish -= ShootOutOver;

        CoinsBuff.coinBuffCollision -= ScoreGoalDT;

        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Rebuilds the bots for a round. It clears the previous bots, coins, buffs and obstacles,
    /// rolls new buff and obstacle layouts, and spawns one prefab per spawn point of the current
    /// field, 0.05 real-time seconds apart.
    /// </summary>
    public IEnumerator CreateTeam(int config)
    {
        DestroyTeam();
        DestroyCoins();
        DestroyBuff();
        DestroyObstacle();

        enemyContainer = new GameObject("EnemyContrainer");

        buffManager.GetRandomConfBuff();
        obstacleManager.GetRandomConfObstacle();

        int counter = 0;
        // The number of bots comes from the field's spawn list, while the enemy type weights come
        // from the stage config passed in.
        var countPoints = spawnPointsBotCount[MainRoot.Instance.userConfig.levelStage % 3].Count;

        for (int i = 0; i < countPoints; i++)
        {
            var dictConf = ServiceXML.Instance.GetCCCongfig(config);
            var enemyType = string.Empty;

            GameObject prefab = null;
            // Weighted random pick of an enemy type from the stage config. The result completes
            // the prefab path "Prefabs/Enemy/EnemyBotType" + type.
            enemyType = ServiceWeightedRandom.From(dictConf).TakeOne("20");

            prefab = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType" + enemyType);

            GameObject bot = Instantiate(prefab, spawnPointsBotCount[MainRoot.Instance.userConfig.levelStage % 3][i].position, Quaternion.identity);

            // Only children with a Bot component are counted. Each is named Enemy0, Enemy1 and so
            // on across all prefabs and added to listBots.
            for (int a = 0; a < bot.transform.childCount; a++)
            {
                if (bot.transform.GetChild(a).GetComponent<Bot>() != null)
                {
                    bot.transform.GetChild(a).gameObject.name = "Enemy" + counter;
                    GameManagers.instance.listBots.Add(bot.transform.GetChild(a).gameObject);
                    counter++;
                }
            }

            // Coins
            GameObject coin = CoinsCCController.instance.GetCoins();

            if (coin != null)
            {
                // Each bot prefab must have CoinPoint, BuffPoint and ObstaclePoint children,
                // because Find results are used without a null check.
                coin.transform.position = bot.transform.Find("CoinPoint").position;
                coin.transform.SetParent(coinsContainer);
            }

            // Buff
            GameObject buffPrefab = buffManager.GetBuff(i);

            if (buffPrefab != null)
            {
                GameObject buff = Instantiate(buffPrefab, bot.transform.Find("BuffPoint").position, Quaternion.identity);

                buff.transform.SetParent(buffContainer);
            }

            GameObject obstaclePrefab = obstacleManager.GetObstacle(i);

            if (obstaclePrefab != null)
                Instantiate(obstaclePrefab, bot.transform.Find("ObstaclePoint").position, Quaternion.identity).transform.SetParent(obstacleContainer);

            enemyContainer.transform.SetParent(GameManagers.instance.dynamicObjectContainer);
            bot.transform.SetParent(enemyContainer.transform);

            yield return new WaitForSecondsRealtime(0.05f);
        }

        // Reversed once all bots are in. Example: 3 points of 2 bots each leaves listBots ordered
        // Enemy5 down to Enemy0.
        GameManagers.instance.listBots.Reverse();
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;

        // The ball is parked at the centre and kinematic until TimerDT's final callback launches
        // it.
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        GameManagers.instance.ball.IsKinematic(true);
        loadingCanvas.SetActive(false);
    }

    void DestroyTeam()
    {
        Destroy(enemyContainer);
        GameManagers.instance.listBots.Clear();
    }

    /// <summary>
    /// Ends the round after the enemy scores. It resets the ball and camera, kills all tweens
    /// (including the timer pulse), freezes the clock and adds one to the enemy score. It then
    /// starts the goal pause, the goal banner and a fresh team together.
    /// </summary>
    void SetEnemyGoal()
    {
        if (Bot.isFreeze)
        {
            GameManagers.freezeTime = 0;
        }

        GameManagers.instance.ball.SetDefaultSpeed();
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        isTickTimer = false;
        _scoreEnemy++;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", this.gameObject);
        pauseBtn.gameObject.SetActive(false);

        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("GoalEnemy")));

        StartCoroutine(CreateTeam(MainRoot.Instance.userConfig.levelStage));

        // Achievements
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_1", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_2", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_3", 1);

        // With 10 seconds or less left, the low-time sound is paused here. TimerDT posts
        // TimerResume once play restarts.
        if(timerMatchTick <= 10)
        {
            AkSoundEngine.PostEvent("TimerPause", this.gameObject);
        }
    }

    /// <summary>
    /// Player-goal counterpart of SetEnemyGoal. It also pays 3 soft currency, refreshes the label,
    /// plays the coin popup and sets GameManagers' IsPlayerGoal flag.
    /// </summary>
    void SetPlayerGoal()
    {
        if (Bot.isFreeze)
        {
            GameManagers.freezeTime = 0;
        }

        GameManagers.instance.ball.SetDefaultSpeed();
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        GameManagers.instance.IsPlayerGoal = true;

        if(timerMatchTick <= 10)
        {
            AkSoundEngine.PostEvent("TimerPause", this.gameObject);
        }
        isTickTimer = false;
        _scorePlayer++;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;

        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", this.gameObject);
        MainRoot.Instance.userConfig.softCurrency += 3;
        AkSoundEngine.PostEvent("Coin", this.gameObject);
        SetScore();
        pauseBtn.gameObject.SetActive(false);

        ScoreGoalDT();
        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("Goal")));

        ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("cc_goals", 3);
        ServiceGameAnalytics.Instance.LogEarnSoftCurrency("cc_goals", 3);

        StartCoroutine(CreateTeam(MainRoot.Instance.userConfig.levelStage));

        //Achievements
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_4", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_5", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_6", 1);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the children keep their indexes during
    /// the loop and each one is visited.
    /// </summary>
    void DestroyCoins()
    {
        if (coinsContainer.childCount > 0)
        {
            for (int i = 0; i < coinsContainer.childCount; i++)
            {
                Destroy(coinsContainer.GetChild(i).gameObject);
            }
        }
    }

    void DestroyBuff()
    {
        if (buffContainer.childCount > 0)
        {
            for (int i = 0; i < buffContainer.childCount; i++)
            {
                Destroy(buffContainer.GetChild(i).gameObject);
            }
        }
    }

    void DestroyObstacle()
    {
        if (obstacleContainer.childCount > 0)
        {
            for (int i = 0; i < obstacleContainer.childCount; i++)
            {
                Destroy(obstacleContainer.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Shows the goal for two real-time seconds, then resets the ball and camera. It swaps the
    /// stopped clock coroutine for a new countdown that starts from the time left. Example: a goal
    /// at 23.6 seconds remaining starts the next round at 23.6.
    /// </summary>
    IEnumerator NextRound()
    {

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StopAnimation();

        GameManagers.instance.ball.StopVelocityBall();

        yield return new WaitForSecondsRealtime(2f);

        if (NextRoundGame != null)
            NextRoundGame();

        if(!isGoldenBall)
            matchTimerText.gameObject.SetActive(true);

        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        StopCoroutine(matchTimerCoroutine);
        timerMatch = timerMatchTick;
        StartCoroutine(SetTimer());
        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts the match for a rematch. Scores go to 0:0 and the pulse tween (id 45) is killed.
    /// The countdown restarts from timerMatch, which EndMatch has already reset to the full length.
    /// </summary>
    void WatchADS()
    {
        ClickRewardADS();

        _scorePlayer = 0;
        _scoreEnemy = 0;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;

        GameManagers.instance.ball.StopVelocityBall();

        if (!isGoldenBall)
            matchTimerText.gameObject.SetActive(true);
        DOTween.Kill(45);

        if (NextRoundGame != null)
            NextRoundGame();

        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        StartCoroutine(SetTimer());
        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);

        isDefeat = false;
        StopSSTweens();
    }

    /// <summary>
    /// Clears the saved match before leaving. A defeat rounds the stage down to its group start and
    /// opens the cup menu. A pending cup reward opens the reward panel while more groups of three
    /// remain, or else plays the champion animation. Example: a win at stage 8 leaves levelStage 9,
    /// and 9 / 3 = 3 is compared with the number of cup configs.
    /// </summary>
    private void BackMenu()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.saveTimeCC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
        MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
        MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

        if (isDefeat)
        {
            MainRoot.Instance.userConfig.levelStage = 3 * (MainRoot.Instance.userConfig.levelStage / 3);
            Preloader.Instance.LoadNewScene("CrazyCupMenu");
        }
        else
        {
            if (MainRoot.Instance.userConfig.ccRewardisReady)
            {
                if (MainRoot.Instance.userConfig.levelStage / 3 < ServiceXML.Instance.GetAllCCConfigs().Count)
                {
                    cCRewardPanel.Init();
                }
                else
                {
                    StartCoroutine(TakeChampSS());
                    winAnimation.PlayAnim();
                    ServiceGooglePlay.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_7");
                }
            }
            else
            {
                Time.timeScale = 1;
                Preloader.Instance.LoadNewScene("CrazyCupMenu");
            }
        }
        Crashlytics.Log("back_to_cc_menu");
    }

    /// <summary>
    /// Free restart from the end screen. It applies the same reset as ClickRewardADS, marks the ad
    /// rematch as used and restarts through WatchADS.
    /// </summary>
    private void ReplayGame()
    {
        matchTimerText.gameObject.SetActive(true);
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        tweenDelay.Kill();

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StopAnimation();

        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        isLastRound = false;
        isGoldenBall = true;
        buttons.SetActive(false);
        continueADS.SetActive(false);
        endMatchPopup.SetActive(false);
        sharePopup.SetActive(false);
        isRewardADS = true;
        FormatTimeMatch(timerMatch);
        Time.timeScale = 1;
        WatchADS();
    }

    /// <summary>
    /// Saves the live time, scores and rematch flags so that the next Init resumes this match where
    /// it stopped.
    /// </summary>
    private void BackMenuPause()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.saveTimeCC = timerMatchTick;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = scoreEnemy;
        MainRoot.Instance.userConfig.saveScorePlayerCC = scorePlayer;
        MainRoot.Instance.userConfig.isSaveRewardADSCC = isRewardADS;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = isSoftCurrency;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = isLastRound;
        Time.timeScale = 1;
        Preloader.Instance.LoadNewScene("Menu");
    }

    private void BackMenuResetData()
    {
        Time.timeScale = 1;
        MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
        Preloader.Instance.LoadNewScene("Menu");
    }

    /// <summary>
    /// Subtracts scaled deltaTime only while isTickTimer is set, so time scale 0 also freezes it.
    /// The loop ends once timer drops below 0. Example: 0.01 minus a 0.016 frame gives -0.006, and
    /// the action runs.
    /// </summary>
    IEnumerator StartMatchTimer(float time, Action action)
    {
        isTickTimer = true;
        float timer = time;

        while (timer >= 0f)
        {
            if (isTickTimer)
            {
                timer -= Time.deltaTime;
                timerMatchTick = timer;
                FormatTimeMatch(timer);
            }

            yield return null;
        }

        action?.Invoke();
    }

    /// <summary>
    /// Sequence: optional scaled wait, countdown sound, 0.5 s, then TimerDT, then 1.33 s (the
    /// countdown's length). After that, time scale returns to 1, StartRoundGame fires and the clock
    /// starts from timerMatch.
    /// </summary>
    IEnumerator SetTimer(float time = 0f)
    {
        yield return new WaitForSeconds(time);

        GameManagers.instance.isScrollPlayerController = true;

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StopVelocityBall();

        AkSoundEngine.PostEvent("Countdown", this.gameObject);
        yield return new WaitForSecondsRealtime(0.5f);
        StartCoroutine(TimerDT());
        yield return new WaitForSecondsRealtime(1.33f);

        Time.timeScale = 1;

        if (StartRoundGame != null)
            StartRoundGame();

        GameManagers.instance.ball.namePlayer = string.Empty;
        isTickTimer = true;
        // The handle is kept so NextRound can stop this clock. EndMatch is the action run when the
        // time reaches zero.
        matchTimerCoroutine = StartCoroutine(StartMatchTimer(timerMatch, EndMatch));
        isStartGame = true;
        pauseBtn.gameObject.SetActive(true);

        if (GameManagers.instance != null && GameManagers.instance.ball != null)
            GameManagers.instance.ball.StartAnimation();

        GameManagers.instance.ball.EnableCollider(true);
        matchTimerText.gameObject.SetActive(true);
    }

    public void SetScore()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Shows 3, 2 and 1 at 0, 0.46 and 0.83 real-time seconds. Each digit runs 0.17 fade-in, 0.25
    /// hold and 0.08 fade-out, so the last ends at 0.83 + 0.5 = 1.33 seconds, which matches the
    /// waits in SetTimer and StartTimerPause.
    /// </summary>
    IEnumerator TimerDT()
    {
        pauseBtn.gameObject.SetActive(false);

        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0f;

        // SetUpdate(true) runs the sequences on unscaled time, because resuming from pause plays
        // this countdown while time scale is still 0.
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale.Append(timerText3.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq3Scale.Append(timerText3.transform.DOScale(1f, 0.25f)).SetEase(Ease.InCubic);

        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha.Append(timerText3.DOFade(1f, 0.17f));
        seq3Alpha.AppendInterval(0.25f);
        seq3Alpha.Append(timerText3.DOFade(0f, 0.08f));

        yield return new WaitForSecondsRealtime(0.46f);

        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0f;

        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale.Append(timerText2.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq2Scale.Append(timerText2.transform.DOScale(1f, 0.25f)).SetEase(Ease.InCubic);

        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha.Append(timerText2.DOFade(1f, 0.17f));
        seq2Alpha.AppendInterval(0.25f);
        seq2Alpha.Append(timerText2.DOFade(0f, 0.08f));

        yield return new WaitForSecondsRealtime(0.37f);

        timerText1.gameObject.SetActive(true);
        timerText1.transform.localScale = Vector3.one * 0.5f;
        timerText1.alpha = 0f;

        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale.Append(timerText1.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seqScale.Append(timerText1.transform.DOScale(1f, 0.25f)).SetEase(Ease.InCubic);

        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha.Append(timerText1.DOFade(1f, 0.17f));
        seqAlpha.AppendInterval(0.25f);
        seqAlpha.Append(timerText1.DOFade(0f, 0.08f));
        // Ends the countdown. It hides the digits, brings back the pause button, launches the
        // ball, re-enables saving, and restarts the pulse and low-time sound when 10 seconds or
        // less remain.
        seqAlpha.AppendCallback(() =>
        {
            timerText1.gameObject.SetActive(false);
            timerText2.gameObject.SetActive(false);
            timerText3.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            GameManagers.instance.isMoveBall = true;
            GameManagers.instance.ball.AddVelocity(0);
            GameManagers.instance.ball.IsKinematic(false);
            GameManagers.instance.ball.namePlayer = string.Empty;
            isNoSave = false;
            GameManagers.instance.IsStartGame = true;

            if (timerMatchTick <= 10)
            {
                matchTimerText.transform.SetLocalScaleX(1f);
                matchTimerText.transform.SetLocalScaleY(1f);
                AkSoundEngine.PostEvent("TimerResume", this.gameObject);
                matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            }
        });
    }

    /// <summary>
    /// Coin popup for a goal or coin pickup. It pops to 1.2, settles to 1, holds 0.5 seconds and
    /// hides after 1 second in total. Unlike the other popups, it runs on scaled time.
    /// </summary>
    void ScoreGoalDT()
    {
        goalCoinText.gameObject.SetActive(true);
        goalCoinText.transform.localScale = Vector3.one * 0.3f;
        goalCoinText.alpha = 0f;

        goalCoinText.DOFade(1f, 0.17f);
        Sequence seq = DOTween.Sequence();
        seq.Append(goalCoinText.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutCubic));
        seq.Append(goalCoinText.transform.DOScale(1f, 0.25f).SetEase(Ease.InCubic));
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            goalCoinText.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Plays three stacked copies of the title as an echo: copy 0 settles at alpha 153, copy 2 at
    /// 76 and copy 1 at 255. After about 2.33 real-time seconds, all three are reset to scale 0.5
    /// and alpha 0 for the next goal. NextRound hides them.
    /// </summary>
    IEnumerator TextAnimationStaticGoal(string title)
    {
        backgroundStaticGoal.SetActive(true);
        goalStaticText0.gameObject.SetActive(true);
        goalStaticText0.text = title;
        goalStaticText0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        goalStaticText0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            goalStaticText0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            goalStaticText0.DOColor(new Color32(255, 255, 255, 153), 0.25f).SetUpdate(true);

            goalStaticText2.gameObject.SetActive(true);
            goalStaticText2.text = title;
            goalStaticText2.DOColor(new Color32(255, 255, 255, 255), 0.16f).SetUpdate(true);
            goalStaticText2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
            {
                goalStaticText2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
                goalStaticText2.DOColor(new Color32(255, 255, 255, 76), 0.25f).SetUpdate(true);
            });
        });

        yield return new WaitForSecondsRealtime(0.33f);

        goalStaticText1.gameObject.SetActive(true);
        goalStaticText1.text = title;
        goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true).SetUpdate(true);
        goalStaticText1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            goalStaticText1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        });

        yield return new WaitForSecondsRealtime(2f);

        goalStaticText0.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText1.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText2.transform.localScale = new Vector2(0.5f, 0.5f);

        goalStaticText0.color = new Color(1f, 1f, 1f, 0f);
        goalStaticText1.color = new Color(1f, 1f, 1f, 0f);
        goalStaticText2.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Same echo effect for the end title on the victory background. It then swaps back to the
    /// end-match background and shows the score, flags and currency again.
    /// </summary>
    IEnumerator TextAnimation(string title)
    {
        backgroundEndMatch.SetActive(false);
        backgroundVictory.SetActive(true);
        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title0.DOColor(new Color32(255, 255, 255, 153), 0.25f).SetUpdate(true);

            title2.gameObject.SetActive(true);
            title2.text = title;
            title2.DOColor(new Color32(255, 255, 255, 255), 0.16f).SetUpdate(true);
            title2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
            {
                title2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
                title2.DOColor(new Color32(255, 255, 255, 76), 0.25f).SetUpdate(true);
            });
        });

        yield return new WaitForSecondsRealtime(0.33f);

        title1.gameObject.SetActive(true);
        title1.text = title;
        title1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            title1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title1.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        });

        yield return new WaitForSecondsRealtime(2f);

        title0.transform.localScale = new Vector2(0.5f, 0.5f);
        title1.transform.localScale = new Vector2(0.5f, 0.5f);
        title2.transform.localScale = new Vector2(0.5f, 0.5f);

        title0.color = new Color(1f, 1f, 1f, 0f);
        title1.color = new Color(1f, 1f, 1f, 0f);
        title2.color = new Color(1f, 1f, 1f, 0f);

        backgroundVictory.SetActive(false);
        backgroundEndMatch.SetActive(true);
        scoreGoalText.gameObject.SetActive(true);
        playerFlag.transform.parent.gameObject.SetActive(true);
        enemyFlag.transform.parent.gameObject.SetActive(true);
        softCurrency.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops every coroutine (clock, countdown, pending rounds) and every tween, then freezes time.
    /// The timer display resets to full length, and the outcome is chosen from the score. isNoSave
    /// keeps a focus change from saving the finished match.
    /// </summary>
    void EndMatch()
    {
        if (Bot.isFreeze)
        {
            GameManagers.freezeTime = 0;
        }

        GameManagers.instance.ball.SetDefaultSpeed();
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        isNoSave = true;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.IsEnemyBall = false;
        GameManagers.instance.countCollisionBots = 0;
        StopAllCoroutines();
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        DOTween.Kill(45);
        StopSSTweens();

        Time.timeScale = 0;
        timerMatch = startTimerMatch;
        FormatTimeMatch(timerMatch);
        isTickTimer = false;
        endMatchPopup.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        timeSlider.value = timeSlider.maxValue;
        matchTimerText.gameObject.SetActive(false);
        matchTimerText.color = Color.white;

        if (_scorePlayer > _scoreEnemy)
        {
            GameManagers.instance.ball.StopVelocityBall();
            Victory();
        }
        else if (_scorePlayer == _scoreEnemy)
        {
            GameManagers.instance.ball.StopVelocityBall();
            Draw();
        }
        else
        {
            GameManagers.instance.ball.StopVelocityBall();
            Defeat();
        }

        ServiceGooglePlay.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_8");
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_9", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_10", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_11", 1);
    }
    /// <summary>
    /// Set by Victory. PrepareScreenshot reads it to look one stage back.
    /// </summary>
    bool victory;

    /// <summary>
    /// Clears the saved match, hides the rematch controls and shows the victory title. After 2.5
    /// real-time seconds, it shows the buttons and takes the share screenshot. levelStage is raised
    /// at the end, so analytics logs the next stage.
    /// </summary>
    void Victory()
    {
        GameManagers.instance.ball.namePlayer = string.Empty;

        AkSoundEngine.PostEvent("Victory", this.gameObject);
        replayBtn.gameObject.SetActive(false);

        MainRoot.Instance.userConfig.saveTimeCC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
        MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
        MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = false;
        victory = true;

        timeSlider.gameObject.SetActive(false);
        playADS.gameObject.SetActive(false);
        continueADS.SetActive(true);
        reMatchPanel.SetActive(false);

        // levelStage % 3 == 2 is the last match of a group of three. Only here can a cup reward
        // become ready.
        if (MainRoot.Instance.userConfig.levelStage % 3 == 2)
        {
            endMatchPopup.SetActive(true);
            titleEndMatch.gameObject.SetActive(true);
            Time.timeScale = 0;
            titleEndMatch.text = LeanLocalization.GetTranslationText("Victory");

            StartCoroutine(TextAnimation(LeanLocalization.GetTranslationText("Victory")));

            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(2.5f);
            tweenDelay.AppendCallback(() =>
            {
                buttons.SetActive(true);
                sharePopup.SetActive(true);
                StartCoroutine(TakeSS());
                replayBtn.gameObject.SetActive(false);
            });

            // The reward unlocks when the next stage is a multiple of 9. Example: a win at stage 8
            // gives 9 % 9 == 0, while a win at stage 5 gives 6 % 9 != 0. The rate-us prompt is
            // armed unless the player turned it off.
            if ((MainRoot.Instance.userConfig.levelStage + 1) % 9 == 0)
            {
                MainRoot.Instance.userConfig.ccRewardisReady = true;
                if (!MainRoot.Instance.userConfig.stopShowingRateUs)
                {
                    MainRoot.Instance.userConfig.rateUsIsReady = true;
                }
            }
        }
        else if (MainRoot.Instance.userConfig.levelStage % 3 != 2)
        {
            titleEndMatch.gameObject.SetActive(true);
            titleEndMatch.text = LeanLocalization.GetTranslationText("Victory");

            StartCoroutine(TextAnimation(LeanLocalization.GetTranslationText("Victory")));

            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(2.5f);
            tweenDelay.AppendCallback(() =>
            {
                buttons.SetActive(true);
                sharePopup.SetActive(true);
                StartCoroutine(TakeSS());
                replayBtn.gameObject.SetActive(false);
            });
        }

        MainRoot.Instance.userConfig.levelStage++;

        ServiceFirebaseAnalytics.Instance.LogLevelUpCC(MainRoot.Instance.userConfig.levelStage);
        ServiceGameAnalytics.Instance.LogLevelUpCC(MainRoot.Instance.userConfig.levelStage);
        ServiceFacebook.Instance.LogLevelUpCC(MainRoot.Instance.userConfig.levelStage);

        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
    }

    /// <summary>
    /// A first draw shows the golden-ball popup (0.5-second punch plus 3 seconds). It then plays a
    /// 20-second extra round with the scores kept and a fresh team. A draw with isLastRound already
    /// set goes to the shoot-out.
    /// </summary>
    void Draw()
    {
        if (!isLastRound)
        {
            backgroundEndMatch.SetActive(true);

            isLastRound = true;
            Time.timeScale = 0;
            goldenBallPopup.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText("Golden Ball");
            goldenBallPopup.SetActive(true);
            endMatchPopup.SetActive(false);
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.Append(goldenBallPopup.transform.GetChild(0).GetChild(0).DOPunchScale(0.1f * Vector3.one, 0.5f, 10, 1));
            tweenDelay.AppendInterval(3f);
            tweenDelay.AppendCallback(() =>
            {
                goldenBallPopup.SetActive(false);
                Time.timeScale = 1;
                timerMatch = 20;
                matchTimerText.text = timerMatch.ToString();
                matchTimerText.gameObject.SetActive(true);

                isPulse = false;
                StartCoroutine(SetTimer());
            });
            GameManagers.instance.ball.StopVelocityBall();

            GameManagers.instance.ball.StopAnimation();

            GameManagers.instance.ball.transform.position = Vector2.zero;
            GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
            StartCoroutine(CreateTeam(MainRoot.Instance.userConfig.levelStage));
        }
        else
        {
            StartShootOut();
        }
    }

    /// <summary>
    /// Shows the losing screen and the rematch offer. isOfferAgain records whether Defeat was
    /// already shown for this loss. The slider callback can call Defeat again, and that second call
    /// skips the repeat screenshot and the analytics.
    /// </summary>
    void Defeat()
    {
        bool isOfferAgain = isDefeat;
        GameManagers.instance.ball.namePlayer = string.Empty;

        MainRoot.Instance.userConfig.saveTimeCC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
        MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
        MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

        scoreGoalText.gameObject.SetActive(true);
        playerFlag.transform.parent.gameObject.SetActive(true);
        enemyFlag.transform.parent.gameObject.SetActive(true);
        softCurrency.transform.parent.gameObject.SetActive(true);

        isDefeat = true;
        backgroundEndMatch.SetActive(true);
        replayBtn.gameObject.SetActive(false);
        sharePopup.SetActive(true);

        titleEndMatch.gameObject.SetActive(true);
        buttons.SetActive(false);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");
        if (!isOfferAgain)
            StartCoroutine(TakeSS());
        timeSlider.value = 10;

        // The ad rematch is still unused. When the 10-second slider runs out with no ad available
        // and ads still enabled, the flow marks the ad rematch as used and calls Defeat again,
        // which moves on to the paid offer. Otherwise it shows the menu buttons.
        if (!isSoftCurrency)
        {
            if (!isRewardADS)
            {
                softCurrencyText.gameObject.SetActive(false);
                timeSlider.DOValue(0, 10).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
                {
                    if (!isRewardADS)
                    {
                        if (!ServiceIronSource.Instance.CheckRewardBasedVideo()
             && PlayerPrefs.GetInt("ads_removed", 0) != 1 && UnityEngine.PlayerPrefs.GetInt("ads_rate", 1) != 0)
                        {
                            isRewardADS = true;
                            adLoading.SetActive(false);
                            playADS.gameObject.SetActive(true);
                            Defeat();
                        }
                        else
                        {
                            titleEndMatch.gameObject.SetActive(true);
                            buttons.SetActive(true);
                            playADS.gameObject.SetActive(false);                          
                            reMatchPanel.SetActive(false);
                        }
                    }
                });

                titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");
                continueADS.SetActive(true);

                tweenDelay = DOTween.Sequence().SetUpdate(true);
                tweenDelay.AppendInterval(5f);
                tweenDelay.AppendCallback(() =>
                {
                    buttons.SetActive(true);
                });
            }
            else
            {
                // Paid rematch offer. The button becomes the wide 375x180 rematch sprite. When the
                // 10 seconds run out, the offer is hidden and the normal losing screen is
                // captured.
                adsRematchText.gameObject.SetActive(false);
                softCurrencyText.gameObject.SetActive(true);
                playADS.GetComponent<Image>().sprite = rematchWideBtnImage;
                playADS.GetComponent<RectTransform>().sizeDelta = new Vector2(375f, 180f);
                timeSlider.gameObject.SetActive(true);
                timeSlider.DOValue(0, 10).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
                {
                    titleEndMatch.gameObject.SetActive(true);
                    sharePopup.SetActive(true);
                    StartCoroutine(TakeSS());
                    buttons.SetActive(true);

                    titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");

                    timeSlider.gameObject.SetActive(false);
                    playADS.gameObject.SetActive(false);                 
                    reMatchPanel.SetActive(false);
                });
            }

            titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");
            continueADS.SetActive(true);

            // In both offer branches, the menu buttons appear after 5 real-time seconds even while
            // the offer slider is still running.
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(5f);
            tweenDelay.AppendCallback(() =>
            {
                buttons.SetActive(true);
            });
        }
        else
        {
            // Both rematches are used, so the losing screen appears at once with no offer.
            continueADS.SetActive(true);
            playADS.gameObject.SetActive(false);
            timeSlider.gameObject.SetActive(false);
            titleEndMatch.gameObject.SetActive(true);
            sharePopup.SetActive(true);
            StartCoroutine(TakeSS());
            buttons.SetActive(true);
            reMatchPanel.SetActive(false);

            titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");

            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1 && !isRewardADS)
            {
                ServiceIronSource.Instance.CallShowInterstitial();
            }
        }

        // A repeat call returns here, so each defeat is logged to analytics only once.
        if (isOfferAgain)
            return;

        ServiceFirebaseAnalytics.Instance.LogDefeatCC(MainRoot.Instance.userConfig.levelStage);
        ServiceGameAnalytics.Instance.LogDefeatCC(MainRoot.Instance.userConfig.levelStage);

        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
    }

    IEnumerator EnableEnemy()
    {
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Applies the pulse and the colour bands from the TimeSpan's Seconds part. The Minutes == 0
    /// checks stop a full 60 seconds (1 min 0 s) from counting as 0. The bands apply at 9 or less,
    /// 5 or less and 2 or less, and each later check overrides the earlier ones in the same call.
    /// </summary>
    private void FormatTimeMatch(float time)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(time);


        // The pulse starts only once, when no tween with id 45 exists yet. Pausing and goals kill
        // that tween, so the countdown restarts it afterwards.
        if (!isPulse && timeSpan.Seconds <= 10 && timeSpan.Minutes == 0 && DOTween.TweensById(45) == null)
        {
            AkSoundEngine.PostEvent("TimeEnds", this.gameObject);
            matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            isPulse = true;
        }

        if(timerColor != 0 && timeSpan.Seconds > 10 && timeSpan.Minutes == 0)
        {
            matchTimerText.color = Color.white;
            timerColor = 0;
        }

        if (timerColor != 1 && timeSpan.Seconds <= 9 && timeSpan.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 218, 0, 255);
            timerColor = 1;
        }

        if (timerColor != 2 && timeSpan.Seconds <= 5 && timeSpan.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 112, 0, 255);
            timerColor = 2;
        }

        if (timerColor != 3 && timeSpan.Seconds <= 2 && timeSpan.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 21, 0, 255);
            timerColor = 3;
        }
        // "00" rounds the value. Example: 9.6 displays as "10" while its Seconds part, 9, has
        // already turned the text to the first warning colour.
        matchTimerText.text = string.Format("{0}", time.ToString("00"));
    }

    private void OnDestroy()
    {
        AkSoundEngine.PostEvent("TimerPause", this.gameObject);
    }

    /// <summary>
    /// Pausing freezes the clock by setting time scale to 0 and kills the pulse. Resuming replays
    /// the countdown and waits its 1.33 seconds before restoring time. TimerDT's final callback
    /// also sets the ball moving again. isOpenPause clears one frame later, and until then
    /// HardWareBtn cannot open the pause.
    /// </summary>
    IEnumerator StartTimerPause(bool paused)
    {
        if (paused)
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            isOpenPause = true;
            isPause = true;
            AkSoundEngine.PostEvent("TimerPause", this.gameObject);
            Time.timeScale = 0;
            DOTween.Kill(45);
        }

        if (!paused)
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            isPause = false;
            StartCoroutine(TimerDT());
            yield return new WaitForSecondsRealtime(1.33f);
            Time.timeScale = 1;
            yield return null;
            isOpenPause = false;
        }
    }

    /// <summary>
    /// Back button: it opens pause when neither the pause nor the victory screen is up. Pressing it
    /// again while paused resumes.
    /// </summary>
    public void HardWareBtn()
    {
        if (!pausePopup.activeSelf && !isOpenPause && !backgroundVictory.activeSelf)
        {
            SetPause(true);
            pausePopup.SetActive(true);
            isOpenPause = true;
            pauseBtn.gameObject.SetActive(false);
        }
        else if (isOpenPause && isPause)
        {
            SetPause(false);
            pausePopup.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on both focus gain and focus loss, so the latest live time and scores are stored unless
    /// the match has already ended.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!isNoSave)
        {
            MainRoot.Instance.userConfig.saveTimeCC = timerMatchTick;
            MainRoot.Instance.userConfig.saveScoreEnemyCC = scoreEnemy;
            MainRoot.Instance.userConfig.saveScorePlayerCC = scorePlayer;
            MainRoot.Instance.userConfig.isSaveRewardADSCC = isRewardADS;
            MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = isSoftCurrency;
            MainRoot.Instance.userConfig.isSaveLastRoundCC = isLastRound;
        }
    }
    void ShowPopUp(string text)
    {
        popUp.Open(text, null);
    }

    #region SETTING
    /// <summary>
    /// Toggles the sound setting, updates the button alpha and posts the matching play or stop
    /// event.
    /// </summary>
    public void SetEnableSound()
    {
        MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;

        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            AkSoundEngine.PostEvent("PlaySFX", this.gameObject);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            AkSoundEngine.PostEvent("StopSFX", this.gameObject);
        }
        Debug.Log("SOUND " + MainRoot.Instance.userConfig.isSound);
    }

    public void SetEnableMusic()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;

        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            AkSoundEngine.PostEvent("PlayMusic", this.gameObject);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            AkSoundEngine.PostEvent("StopMusic", this.gameObject);
        }

        Debug.Log("MUSIC " + MainRoot.Instance.userConfig.isMusic);
    }
    #endregion

    /// <summary>
    /// Called by the shoot-out scene's Finish event. A winner of 0 counts as a player win. The
    /// penalty tallies are kept for the share card, while the shoot-out scene stays loaded until a
    /// rematch unloads it.
    /// </summary>
    private void ShootOutOver(int winner, int playerScore, int enemyScore)
    {
        penalties = true;
        playerPen = playerScore;
        enemyPen = enemyScore;
        endMatchPopup.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        if (winner == 0)
        {
            Victory();
        }
        else
        {
            Defeat();
        }
    }

    bool penalties;
    int playerPen;
    int enemyPen;

    /// <summary>
    /// Saves time 0 with the last-round flag. A reload then resumes into EndMatch, which goes to
    /// Draw and straight back here. After the "TimesUp" popup (about 1.5 real-time seconds), the
    /// shoot-out scene loads on top and the ball and HUD are hidden. The camera moves to (-50, -1,
    /// -10) without its controller.
    /// </summary>
    private void StartShootOut()
    {
        MainRoot.Instance.userConfig.saveTimeCC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = scoreEnemy;
        MainRoot.Instance.userConfig.saveScorePlayerCC = scorePlayer;
        MainRoot.Instance.userConfig.isSaveRewardADSCC = isRewardADS;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = isSoftCurrency;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = isLastRound;

        goldenBallPopup.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText("TimesUp");
        goldenBallPopup.SetActive(true);
        endMatchPopup.SetActive(false);
        Sequence tweenDelay2 = DOTween.Sequence().SetUpdate(true);
        tweenDelay2.Append(goldenBallPopup.transform.GetChild(0).GetChild(0).DOPunchScale(0.1f * Vector3.one, 0.5f, 10, 1));
        tweenDelay2.AppendInterval(1f);
        tweenDelay2.AppendCallback(() =>
        {
            SceneManager.LoadScene("ShootOut", LoadSceneMode.Additive);
            goldenBallPopup.SetActive(false);
            GameManagers.instance.ball.StopAnimation();
            GameManagers.instance.ball.StopVelocityBall();
            GameManagers.instance.ball.gameObject.SetActive(false);
            GameManagers.instance.cam.transform.GetComponent<CameraController>().enabled = false;
            GameManagers.instance.cam.transform.position = new Vector3(-50, -1, -10);
            GameManagers.instance.cam.transform.GetChild(0).gameObject.SetActive(false);
            Time.timeScale = 1;
            scoreGoalText.gameObject.SetActive(false);
            playerFlag.transform.parent.gameObject.SetActive(false);
            enemyFlag.transform.parent.gameObject.SetActive(false);
            matchTimerText.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            softCurrency.transform.parent.gameObject.SetActive(false);
            goalCoinText.gameObject.SetActive(false);
            loadingCanvas.SetActive(false);
            FirebaseAnalytics.SetCurrentScreen("Penalty", "CrazyCup");
            Crashlytics.Log("penalty_cc");
        });
    }
}
