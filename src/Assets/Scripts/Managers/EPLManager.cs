/*
 * Runs one timed match of the EPL mode. It restores or resets the clock and score, spawns the
 * enemy bots, plays a 3-2-1 countdown before each round, counts the match timer down and reacts to
 * goals raised through the static delegates by other code. When the timer passes zero, EndMatch
 * freezes time, picks victory, draw or defeat, writes the result into the current season's fixture
 * and, after a draw or defeat, offers a continue paid by rewarded ad or by coins. Mid-match clock,
 * score and continue flag are mirrored into MainRoot.Instance.userConfig on focus changes and when
 * leaving through the pause menu, so Init can resume them. Screenshot coroutines capture a square
 * from the middle of the screen for the share preview and for native sharing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Fabric.Crashlytics;
using Firebase.Analytics;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EPLManager : MonoBehaviour
{
    #region Static Event

    /// <summary>
    /// Static hooks raised by code outside this class when a goal is scored; OnEnable subscribes
    /// SetEnemyGoal and SetPlayerGoal to them and OnDisable removes them, so only an enabled
    /// instance reacts.
    /// </summary>
    public delegate void GoalEnemy();

    public static GoalEnemy ScoreGoalEnemy;

    public delegate void GoalPlayer();

    public static GoalPlayer ScoreGoalPlayer;

    /// <summary>
    /// Raised by SetTimer once the countdown has finished and the ball is released; it is
    /// null-checked because nothing is required to subscribe.
    /// </summary>
    public delegate void StartRoundLoad();

    public static StartRoundLoad StartRoundGame;

    /// <summary>
    /// Raised by NextRound two seconds after a goal and by WatchADS when a finished match is
    /// restarted through a continue.
    /// </summary>
    public delegate void NextRoundLoad();

    public static NextRoundLoad NextRoundGame;

    #endregion

    #region Serialize

    [Header("---Game GUI---")]
    [SerializeField]
    private TextMeshProUGUI softCurrency;

    [SerializeField]
    private TextMeshProUGUI matchTimerText;

    [SerializeField]
    private TextMeshProUGUI scoreGoalText;

    [SerializeField]
    private TextMeshProUGUI timerText1;

    [SerializeField]
    private TextMeshProUGUI timerText2;

    [SerializeField]
    private TextMeshProUGUI timerText3;

    [SerializeField]
    private TextMeshProUGUI goalStaticText0;

    [SerializeField]
    private TextMeshProUGUI goalStaticText1;

    [SerializeField]
    private TextMeshProUGUI goalStaticText2;

    [SerializeField]
    private TextMeshProUGUI goalCoinText;

    [SerializeField]
    private TextMeshProUGUI titleEndMatch;

    [SerializeField]
    private GameObject backgroundStaticGoal;

    [SerializeField]
    private Image playerFlag;

    [SerializeField]
    private Image enemyFlag;

    [Header("---Pause Popup---")]
    [SerializeField]
    private GameObject pausePopup;

    [SerializeField]
    private Button pauseBtn;

    [SerializeField]
    private Button resumeBtn;

    [SerializeField]
    private Button backBtnPause;

    [Header("---End Match Popup---")]
    [SerializeField]
    private GameObject endMatchPopup;

    [SerializeField]
    private GameObject continueADS;

    [SerializeField]
    private GameObject buttons;

    [SerializeField]
    private GameObject sharePopup;

    [SerializeField]
    private Slider timeSlider;

    [SerializeField]
    private Button backBtn;

    [SerializeField]
    private Button playADS;

    [SerializeField]
    private Button playForCoins;

    [SerializeField]
    private GameObject adLoading;

    [SerializeField]
    private GameObject backgroundVictory;

    [SerializeField]
    private GameObject backgroundEndMatch;

    [SerializeField]
    private Sprite replaySpr;

    [SerializeField]
    private Button backMenu;

    [SerializeField]
    private Button shareBtn;

    [Header("---Share Panel---")]
    [SerializeField]
    private GameObject sharePanel;

    [SerializeField]
    private Image player1Img;

    [SerializeField]
    private Image player2Img;

    [SerializeField]
    private Image flag1Img;

    [SerializeField]
    private Image flag2Img;

    [SerializeField]
    private TextMeshProUGUI team1Txt;

    [SerializeField]
    private TextMeshProUGUI team2Txt;

    [SerializeField]
    private TextMeshProUGUI score1Txt;

    [SerializeField]
    private TextMeshProUGUI score2Txt;

    [SerializeField]
    private Image sharePreviewImg;

    /// <summary>
    /// Sprite built over screenshot by TakeSS for the preview image; it is destroyed and rebuilt
    /// with each capture, together with its texture.
    /// </summary>
    private Sprite sharePreviewSprite;

    [SerializeField]
    private GameObject shareChPanel;

    [SerializeField]
    private Image player1ChImg;

    [SerializeField]
    private Image flag1ChImg;

    [SerializeField]
    private TextMeshProUGUI team1ChTxt;

    [SerializeField]
    private Image placeImg;

    private Sprite sharePreviewSpriteCh;

    [SerializeField]
    private Sprite[] placesSprites;

    [SerializeField]
    private TextMeshProUGUI placeChTxt;

    [SerializeField]
    private TextMeshProUGUI title0;

    [SerializeField]
    private TextMeshProUGUI title1;

    [SerializeField]
    private TextMeshProUGUI title2;

    [SerializeField]
    private PopUpUI popUp;

    #endregion

    #region Sound Setting

    [Header("---SOUND---")]
    [SerializeField]
    private Button soundBtn;

    [SerializeField]
    private Button musicBtn;

    #endregion

    [Header("GamePlay")]
    private bool isStartGame;

    /// <summary>
    /// The paused state itself; HardWareBtn closes the pause popup only while this is true.
    /// </summary>
    private bool isPause;

    /// <summary>
    /// Stays true from pausing until one frame after the resume countdown ends, so HardWareBtn can
    /// neither reopen nor re-close the popup during that countdown.
    /// </summary>
    private bool isOpenPause;

    /// <summary>
    /// Gate for StartMatchTimer: while false the coroutine keeps looping but stops decrementing,
    /// which holds the clock during the pause after a goal.
    /// </summary>
    private bool isTickTimer;

    /// <summary>
    /// Full match length in seconds; also used in saveTimeEPL as the value meaning no match to
    /// resume.
    /// </summary>
    [SerializeField]
    private int startTimerMatch = 60;

    /// <summary>
    /// True once a continue has been taken in this match; Draw and Defeat then skip the continue
    /// countdown. Init sets it from the save or to false on each start.
    /// </summary>
    private static bool isWatchADS;

    /// <summary>
    /// Seconds the next StartMatchTimer run starts from; the live remaining time is kept in
    /// timerMatchTick.
    /// </summary>
    public float timerMatch;

    int _scorePlayer;
    int _scoreEnemy;

    #region ScoreContol

    public int scorePlayer
    {
        get
        {
            return _scorePlayer;
        }
        set
        {
            _scorePlayer = value;
        }
    }

    public int scoreEnemy
    {
        get
        {
            return _scoreEnemy;
        }
        set
        {
            _scoreEnemy = value;
        }
    }

    #endregion ScoreContol
    /// <summary>
    /// Sum of scaled frame time added in Update.
    /// </summary>
    private float matchTime;

    private GameObject enemyContainer;

    /// <summary>
    /// Set after the first SaveDataMatch so later calls revert the fixture's previous result before
    /// writing again, keeping it from being counted twice.
    /// </summary>
    private bool dataWasSavedBefore;

    /// <summary>
    /// Remaining time as of the last timer tick; it is saved on focus changes and pause exit, and
    /// NextRound resumes the clock from it after a goal.
    /// </summary>
    private float timerMatchTick;
    /// <summary>
    /// Handle to the running StartMatchTimer so NextRound can stop it before SetTimer starts a new
    /// one.
    /// </summary>
    private Coroutine matchTimerCoroutine;

    /// <summary>
    /// Delayed reveal of the end-screen buttons; the continue handlers kill it so the buttons do
    /// not pop up over the resumed match.
    /// </summary>
    private Sequence tweenDelay;

    /// <summary>
    /// True from EndMatch until the next countdown finishes, so OnApplicationFocus does not
    /// overwrite the save that Victory, Draw or Defeat cleared.
    /// </summary>
    private bool isNoSave;

    /// <summary>
    /// Defeat offers the coins continue at most once per instance of this component; nothing here
    /// sets it back to false.
    /// </summary>
    private bool secondChance;

    /// <summary>
    /// Makes FormatTimeMatch start the pulse tween and TimeEnds sound only once per match; WatchADS
    /// clears it for the restarted match.
    /// </summary>
    private bool isPulse;

    /// <summary>
    /// Colour of matchTimerText as a code: 0 white, 1 yellow, 2 orange, 3 red, so FormatTimeMatch
    /// only assigns a colour when the stage changes.
    /// </summary>
    private int timerColor;

    [SerializeField]
    Texture2D screenshot;

    /// <summary>
    /// Kept so StopSSTweens can kill the preview shrink and slide animations when a continue
    /// restarts the match.
    /// </summary>
    Tweener ssScaleTween;
    Tweener ssYTween;

    Tweener ssChScaleTween;
    Tweener ssChYTween;

    private void Awake()
    {
        // Set in Awake so the mode is in place before this object's Start and before the Start of
        // other objects loaded with the scene.
        MainRoot.Instance.gameMode = GAMEMODE.EPL;
    }

    private void Start()
    {
        // Init builds the match; afterwards, if no rewarded video is ready and ads are neither
        // removed nor rated off, the continue-by-ad button is swapped for the loading indicator
        // until AdLoadedCallback runs.
        Init();
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo() && PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Restores or resets clock and score, builds the enemy team, starts the first countdown and
    /// wires every button; listeners are added here once and removed in OnDisable.
    /// </summary>
    private void Init()
    {
        isWatchADS = false;
        timerMatch = startTimerMatch;
        // The saved time is cast to int before comparing: with startTimerMatch 60, a save of 59.7
        // gives 59 and is resumed, while 60.0 or anything under one second, which casts to 0,
        // starts a fresh 0:0 match.
        if ((int)MainRoot.Instance.userConfig.saveTimeEPL != 0 && (int)MainRoot.Instance.userConfig.saveTimeEPL != startTimerMatch)
        {
            timerMatch = MainRoot.Instance.userConfig.saveTimeEPL;
            scorePlayer = MainRoot.Instance.userConfig.saveScorePlayerEPL;
            scoreEnemy = MainRoot.Instance.userConfig.saveScoreEnemyEPL;
            isWatchADS = MainRoot.Instance.userConfig.isSaveWatchADSEPL;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
        }
        else if ((int)MainRoot.Instance.userConfig.saveTimeEPL == 0 || (int)MainRoot.Instance.userConfig.saveTimeEPL == startTimerMatch)
        {
            timerMatch = startTimerMatch;
            scorePlayer = 0;
            scoreEnemy = 0;
            isWatchADS = false;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
        }

        // The complexity config chosen for the enemy team id decides which bot prefabs CreateTeam
        // places.
        var config = ServiceXML.Instance.GetEPLComplexity(MainRoot.Instance.userConfig.eplEnemyTeamId);
        CreateTeam(config);
        StartCoroutine(SetTimer());
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
        FormatTimeMatch(timerMatch);

        #region Buttons

        // Pause hides its own button and freezes time through SetPause; resume shows it again and
        // SetPause(false) runs a fresh 3-2-1 countdown before time restarts.
        pauseBtn.onClick.AddListener(() =>
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            pausePopup.SetActive(true);
            pauseBtn.gameObject.SetActive(false);
            SetPause(true);
        });

        resumeBtn.onClick.AddListener(() =>
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            pauseBtn.gameObject.SetActive(true);
            pausePopup.SetActive(false);
            SetPause(false);
        });

        // Continue by ad. With an ads rate above zero a rewarded video is requested and the end
        // screen is torn down only when the call reports success; WatchAdCallback later resets the
        // save and restarts. With a rate of zero the same teardown runs and WatchAdCallback(true)
        // is called directly, so no ad plays.
        playADS.onClick.AddListener(() =>
        {
            matchTimerText.gameObject.SetActive(true);
            AkSoundEngine.PostEvent("ButtonUI", gameObject);

            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0)
            {
                if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
                {
                    ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
                }
                else
                {
                    // Killing tweenDelay stops the pending reveal of the end buttons from firing
                    // after the match has resumed.
                    tweenDelay.Kill(false);
                    if (GameManagers.instance != null)
                    {
                        if (GameManagers.instance.ball != null)
                        {
                            GameManagers.instance.ball.StopAnimation();
                        }
                    }

                    GameManagers.instance.ball.StopVelocityBall();
                    buttons.SetActive(false);
                    continueADS.SetActive(false);
                    endMatchPopup.SetActive(false);
                    sharePopup.SetActive(false);
                    isWatchADS = true;
                    FormatTimeMatch(timerMatch);
                    // Undoes the time scale of 0 set by EndMatch so the restarted round and its
                    // scaled waits can run.
                    Time.timeScale = 1;
                }
            }
            else
            {
                tweenDelay.Kill(false);
                if (GameManagers.instance != null)
                {
                    if (GameManagers.instance.ball != null)
                    {
                        GameManagers.instance.ball.StopAnimation();
                    }
                }

                GameManagers.instance.ball.StopVelocityBall();
                buttons.SetActive(false);
                continueADS.SetActive(false);
                endMatchPopup.SetActive(false);
                sharePopup.SetActive(false);
                isWatchADS = true;
                FormatTimeMatch(timerMatch);
                Time.timeScale = 1;
                // Called straight away here because no ad is shown when the rate is zero.
                WatchAdCallback(true);
            }
        });

        // Continue for 200 soft currency: with 150 coins only the NoMoney popup appears and
        // nothing changes. It resumes through ResumeAfterAdsCour directly, so the save reset and
        // StopSSTweens in WatchAdCallback do not run on this path, and the button hides itself
        // once used.
        playForCoins.onClick.AddListener(() =>
        {
            matchTimerText.gameObject.SetActive(true);
            AkSoundEngine.PostEvent("ButtonUI", gameObject);

            if (MainRoot.Instance.userConfig.softCurrency >= 200)
            {
                StartCoroutine(ResumeAfterAdsCour());
                MainRoot.Instance.userConfig.softCurrency -= 200;
                // Refreshes the coin label after the deduction.
                SetScore();

                tweenDelay.Kill(false);

                if (GameManagers.instance != null)
                {
                    if (GameManagers.instance.ball != null)
                    {
                        GameManagers.instance.ball.StopAnimation();
                        GameManagers.instance.ball.StopVelocityBall();
                    }
                }

                buttons.SetActive(false);
                continueADS.SetActive(false);
                endMatchPopup.SetActive(false);
                sharePopup.SetActive(false);
                isWatchADS = true;
                FormatTimeMatch(timerMatch);
                Time.timeScale = 1;
                playForCoins.gameObject.SetActive(false);

                ServiceFirebaseAnalytics.Instance.LogSoftCurrencyRematch();
                ServiceGameAnalytics.Instance.LogSoftCurrencyRematch();
            }
            else
            {
                ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            }
        });

        backMenu.onClick.AddListener(BackMenu);

        backBtnPause.onClick.AddListener(BackMenuPause);

        // Shares the capture taken by TakeSS, or a new one if none exists, and logs the share.
        shareBtn.onClick.AddListener(() =>
        {
            StartCoroutine(TakeSSAndShare());
            ServiceFirebaseAnalytics.Instance.LogShareScore();
            ServiceGameAnalytics.Instance.LogShareScore();
        });

        #endregion

        // Sound and music buttons show half alpha when their option is off; SetEnableSound and
        // SetEnableMusic keep the same convention when toggled.
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }

        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }

        soundBtn.onClick.AddListener(SetEnableSound);
        musicBtn.onClick.AddListener(SetEnableMusic);

        playerFlag.sprite = ServiceSprites.Instance.GetEPLFalgOutline(MainRoot.Instance.userConfig.eplPlayerTeamId);
        enemyFlag.sprite = ServiceSprites.Instance.GetEPLFalgOutline(MainRoot.Instance.userConfig.eplEnemyTeamId);
        // With ads removed or rated off, playADS restarts without an ad, so it shows the replay
        // sprite instead.
        if (PlayerPrefs.GetInt("ads_removed", 0) == 1 || PlayerPrefs.GetInt("ads_rate", 1) == 0) {
            playADS.image.sprite = replaySpr;
        }
    }

	private void Update()
	{
        matchTime += Time.deltaTime;
        // Escape pauses or unpauses during play; on the end screen, with share popup and end
        // background both shown, it leaves for the Menu scene without saving again because
        // Victory, Draw or Defeat has already saved the result.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isStartGame)
            {
                HardWareBtn();
            }
            if (sharePopup.activeSelf && backgroundEndMatch.activeSelf)
            {
                Preloader.Instance.LoadNewScene("Menu", 2);
                FirebaseAnalytics.SetCurrentScreen("Menu", "Menu");
                Crashlytics.Log("quit_wc_match_to_menu");
            }
        }
    }


    private void OnEnable()
    {
        // Goal events and ad-state callbacks are subscribed while enabled; the ad callbacks toggle
        // playADS and the loading indicator.
        ScoreGoalPlayer += SetPlayerGoal;
        ScoreGoalEnemy += SetEnemyGoal;
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
     
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    private void OnDisable()
    {
        // Removes the listeners added in Init and the subscriptions made in OnEnable; the static
        // delegates would otherwise keep calling into this instance after it is gone.
        pauseBtn.onClick.RemoveAllListeners();
        playADS.onClick.RemoveAllListeners();
        playForCoins.onClick.RemoveAllListeners();
        resumeBtn.onClick.RemoveAllListeners();
        backMenu.onClick.RemoveAllListeners();
        backBtnPause.onClick.RemoveAllListeners();
        ScoreGoalPlayer -= SetPlayerGoal;
        ScoreGoalEnemy -= SetEnemyGoal;

        soundBtn.onClick.RemoveAllListeners();
        musicBtn.onClick.RemoveAllListeners();
        shareBtn.onClick.RemoveAllListeners();

        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
      
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Spawns one enemy prefab per spawn point in GameManagers.instance.listPoints, registers every
    /// Bot child in listBots and resets ball and camera for kick-off. Positions listed in pos get
    /// the type 20 prefab; the others get a weighted random type from the config.
    /// </summary>
    public void CreateTeam(int config)
    {
        DestroyTeam();

        // Count of spawn points that are forced to use the type 20 prefab.
        var countZeroBot = ServiceXML.Instance.EPLCountZeroBot(config, "20");
        List<int> pos = new List<int>();

        // For a count of 3 the forced points alternate: Random.Range(0, 2) gives 0 or 1, so the
        // points are 0, 2, 4, 6 or 1, 3, 5.
        if (countZeroBot == 3)
        {
            for (int i = UnityEngine.Random.Range(0, 2); i < 7; i += 2)
            {
                pos.Add(i);
            }
        }
        else
        {
            // Any other count draws its positions from CSRandom out of the range bounded by 7.
            pos = CSRandom.GetRandomNumbers(countZeroBot, 7);
        }

        enemyContainer = new GameObject("EnemyContrainer");
        int index = 0;
        int posindex;
        string type = string.Empty;
        GameObject objenemy;
        // The config lookup runs for every spawn point, and spawn point i is matched against pos
        // by value.
        for (int i = 0; i < GameManagers.instance.listPoints.Count; i++)
        {
            var dic = ServiceXML.Instance.EPLGetCongfig(config);
            posindex = pos.FindIndex(t => t == i);

            if (posindex == -1)
            {
                type = ServiceWeightedRandom.From(dic).TakeOne("20");
                objenemy = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType" + type);
            }
            else
            {
                objenemy = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType20");
            }

            GameObject enemy = Instantiate(objenemy, GameManagers.instance.listPoints[i].position, Quaternion.identity);
            // Only children carrying a Bot are renamed Enemy0, Enemy1 and so on in spawn order and
            // added to listBots; other children stay untouched.
            for (int j = 0; j < enemy.transform.childCount; j++)
            {
                if (enemy.transform.GetChild(j).GetComponent<Bot>() != null)
                {
                    enemy.transform.GetChild(j).gameObject.name = "Enemy" + index;
                    GameManagers.instance.listBots.Add(enemy.transform.GetChild(j).gameObject);
                    index += 1;
                }
            }

            // Parenting the container repeats on every pass with the same result; it keeps the
            // spawned bots under dynamicObjectContainer.
            enemyContainer.transform.SetParent(GameManagers.instance.dynamicObjectContainer);
            enemy.transform.SetParent(enemyContainer.transform);
        }

        // After reversing, listBots runs from the last spawned bot to the first, so Enemy0 ends up
        // last.
        GameManagers.instance.listBots.Reverse();
        // Pass and collision counters, ball and camera return to their kick-off state each time a
        // team is built, which happens at start and after every goal.
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        // Sorting layers are set a moment later by EnableEnemy.
        StartCoroutine(EnableEnemy());
    }

    /// <summary>
    /// Destroy removes the old container only at the end of the frame, so old and new bots can both
    /// exist for the rest of that frame; listBots is cleared at once so only the new bots are
    /// registered.
    /// </summary>
    private void DestroyTeam()
    {
        if (enemyContainer != null)
        {
            Destroy(enemyContainer);
        }

        GameManagers.instance.listBots.Clear();
    }

    /// <summary>
    /// Enemy goal: freezes the ball, kills all tweens, holds the clock through isTickTimer, adds
    /// the goal, shows the goal title and rebuilds the team at once, while NextRound restarts play
    /// two seconds later.
    /// </summary>
    private void SetEnemyGoal()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.IsKinematic(true);
        // KillAll also ends the timer pulse tween with id 45 and any share preview tween; TimerDT
        // restarts the pulse after the countdown when ten seconds or less remain.
        DOTween.KillAll(false);
        isTickTimer = false;
        _scoreEnemy += 1;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", gameObject);
        pauseBtn.gameObject.SetActive(false);
        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("GoalEnemy")));
        var config = ServiceXML.Instance.GetEPLComplexity(MainRoot.Instance.userConfig.eplEnemyTeamId);
        CreateTeam(config);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_1", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_2", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_3", 1);
    }

    /// <summary>
    /// Player goal: the same sequence as SetEnemyGoal, plus 3 soft currency, the coin popup, the
    /// IsPlayerGoal flag and a currency-earned analytics event.
    /// </summary>
    private void SetPlayerGoal()
    {
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll(false);
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.IsPlayerGoal = true;
        isTickTimer = false;
        _scorePlayer += 1;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", gameObject);
        MainRoot.Instance.userConfig.softCurrency += 3;
        AkSoundEngine.PostEvent("Coin", gameObject);
        SetScore();
        pauseBtn.gameObject.SetActive(false);
        ScoreGoalDT();
        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("Goal")));
        ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("epl_goals", 3);
        ServiceGameAnalytics.Instance.LogEarnSoftCurrency("epl_goals", 3);
        var config = ServiceXML.Instance.GetEPLComplexity(MainRoot.Instance.userConfig.eplEnemyTeamId);
        CreateTeam(config);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_4", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_5", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_6", 1);
    }

    /// <summary>
    /// Restarts play after a goal. The wait uses real time so it completes even if time is frozen
    /// by the pause menu. The old timer coroutine is idling with isTickTimer false, so it is
    /// stopped and a new countdown resumes from the stored tick: a goal with 37.4 seconds left
    /// restarts the round from 37.4.
    /// </summary>
    private IEnumerator NextRound()
    {
        if (GameManagers.instance != null)
        {
            if (GameManagers.instance.ball != null)
            {
                GameManagers.instance.ball.StopAnimation();
            }
        }

        yield return new WaitForSecondsRealtime(2f);

        if (NextRoundGame != null)
        {
            NextRoundGame();
        }

        matchTimerText.gameObject.SetActive(true);
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        StopCoroutine(matchTimerCoroutine);
        timerMatch = timerMatchTick;
        StartCoroutine(SetTimer());
        // The goal title objects are hidden here at two seconds; TextAnimationStaticGoal resets
        // their scale and alpha 0.33 seconds later.
        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts a finished match after a continue: score 0:0, pulse cleared, ball and camera reset.
    /// EndMatch has already set timerMatch to startTimerMatch, so SetTimer runs a full-length
    /// match.
    /// </summary>
    private void WatchADS()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        _scorePlayer = 0;
        _scoreEnemy = 0;
        isPulse = false;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        GameManagers.instance.ball.StopVelocityBall();
        matchTimerText.gameObject.SetActive(true);
        // Kills only the pulse tween with id 45, leaving other running tweens alone.
        DOTween.Kill(45, false);

        if (NextRoundGame != null)
        {
            NextRoundGame();
        }

        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        StartCoroutine(SetTimer());
        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// End-screen exit to the league table: clears the resume save, writes the result and changes
    /// scene.
    /// </summary>
    private void BackMenu()
    {
        MainRoot.Instance.userConfig.saveTimeEPL = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerEPL = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyEPL = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSEPL = false;

        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Time.timeScale = 1.0f;
        // Already called by Victory, Draw or Defeat; dataWasSavedBefore makes this second call
        // revert the earlier result first, so the fixture is counted only once.
        SaveDataMatch();
        Preloader.Instance.LoadNewScene("EPLTable", 2);
        FirebaseAnalytics.SetCurrentScreen("EPLTable", "EPLTable");
        Crashlytics.Log("back_to_epl_table");
    }

    /// <summary>
    /// Pause-menu exit keeps the mid-match clock, score and continue flag so Init resumes the
    /// match; no result is written to the fixture.
    /// </summary>
    private void BackMenuPause()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        MainRoot.Instance.userConfig.saveTimeEPL = timerMatchTick;
        MainRoot.Instance.userConfig.saveScoreEnemyEPL = scoreEnemy;
        MainRoot.Instance.userConfig.saveScorePlayerEPL = scorePlayer;
        MainRoot.Instance.userConfig.isSaveWatchADSEPL = isWatchADS;
        Time.timeScale = 1.0f;
        Preloader.Instance.LoadNewScene("Menu", 2);
        FirebaseAnalytics.SetCurrentScreen("Menu", "Menu");
        Crashlytics.Log("quit_wc_match_to_menu");
    }

    /// <summary>
    /// Runs on gaining and on losing focus and mirrors the live state into the save, unless a match
    /// has ended and no new countdown has finished since.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!isNoSave)
        {
            MainRoot.Instance.userConfig.saveTimeEPL = timerMatchTick;
            MainRoot.Instance.userConfig.saveScoreEnemyEPL = scoreEnemy;
            MainRoot.Instance.userConfig.saveScorePlayerEPL = scorePlayer;
            MainRoot.Instance.userConfig.isSaveWatchADSEPL = isWatchADS;
        }
    }


    /// <summary>
    /// Writes the score into the fixture of the current season and matchday that contains the
    /// player's team, and marks the match finished. It assumes the season, the matchday and such a
    /// fixture all exist, since each result is used directly.
    /// </summary>
    private void SaveDataMatch()
    {
        var season = MainRoot.Instance.userConfig.eplSeasons.Find(s => s.id == MainRoot.Instance.userConfig.eplCurrentSeasonId);
        var matchday = season.matchdays.Find(m => m.matchdayNumber == MainRoot.Instance.userConfig.eplCurrentDay);

        var currentMatchDay = matchday.matches.Find(m => m.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId
            || m.team2.id == MainRoot.Instance.userConfig.eplPlayerTeamId);

        if (dataWasSavedBefore)
        {
            currentMatchDay.RevertResult();
        }
        // Scores are given in fixture order: if the player's team is team2 and wins 2:1, the call
        // is SetResult(1, 2).
        if (currentMatchDay.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId)
        {
            currentMatchDay.SetResult(_scorePlayer, _scoreEnemy);
        }
        else
        {
            currentMatchDay.SetResult(_scoreEnemy, _scorePlayer);
        }

        dataWasSavedBefore = true;
        MainRoot.Instance.userConfig.eplMatchIsFinished = true;
    }

    /// <summary>
    /// Counts time down with scaled delta time, so a time scale of 0 freezes it as well as
    /// isTickTimer does. The loop exits once the value goes below zero: 0.010 left minus a 0.016
    /// frame gives -0.006, which fires the action, EndMatch when started by SetTimer.
    /// </summary>
    private IEnumerator StartMatchTimer(float time, System.Action action)
    {
        isTickTimer = true;

        float timer = time;
        while (timer >= 0)
        {
            if (isTickTimer)
            {
                timer -= Time.deltaTime;
                FormatTimeMatch(timer);
                timerMatchTick = timer;
            }
            yield return null;
        }
        if (action != null)
            action();
    }

    /// <summary>
    /// Starts a round: the countdown sound plays, after 0.5 seconds real time TimerDT shows 3-2-1,
    /// and 1.33 seconds later, when the countdown ends, time resumes, StartRoundGame fires, the
    /// ball gets its velocity and the match timer starts from timerMatch.
    /// </summary>
    private IEnumerator SetTimer()
    {
        AkSoundEngine.PostEvent("Countdown", gameObject);
        GameManagers.instance.isScrollPlayerController = true;
        yield return new WaitForSecondsRealtime(0.5f);
        StartCoroutine(TimerDT());
        yield return new WaitForSecondsRealtime(1.33f);
        // Restores normal time in case the round follows a pause or the end screen.
        Time.timeScale = 1;

        if (StartRoundGame != null)
        {
            StartRoundGame();
        }

        GameManagers.instance.ball.namePlayer = string.Empty;
        isTickTimer = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.ball.AddVelocity(0);
        // Handle stored so NextRound can stop this timer after a goal.
        matchTimerCoroutine = StartCoroutine(StartMatchTimer(timerMatch, EndMatch));
        isStartGame = true;
        pauseBtn.gameObject.SetActive(true);

        if (GameManagers.instance != null)
        {
            if (GameManagers.instance.ball != null)
            {
                GameManagers.instance.ball.StartAnimation();
            }
        }
        GameManagers.instance.ball.EnableCollider(true);
        matchTimerText.gameObject.SetActive(true);
    }

    public void SetScore()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Countdown digits as DOTween sequences with SetUpdate(true), so they play while time scale is
    /// 0 during a resume from pause. 3 starts at 0, 2 at 0.46 and 1 at 0.83 seconds; the last fade
    /// ends at 0.83 + 0.17 + 0.25 + 0.08 = 1.33 seconds, matching the 1.33 second waits in SetTimer
    /// and StartTimerPause.
    /// </summary>
    private IEnumerator TimerDT()
    {
        pauseBtn.gameObject.SetActive(false);
        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0;
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale.Append(timerText3.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq3Scale.Append(timerText3.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);

        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha.Append(timerText3.DOFade(1, 0.17f));
        seq3Alpha.AppendInterval(0.25f);
        seq3Alpha.Append(timerText3.DOFade(0, 0.08f));

        yield return new WaitForSecondsRealtime(0.46f);
        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0;
        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale.Append(timerText2.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq2Scale.Append(timerText2.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);

        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha.Append(timerText2.DOFade(1, 0.17f));
        seq2Alpha.AppendInterval(0.25f);
        seq2Alpha.Append(timerText2.DOFade(0, 0.08f));

        yield return new WaitForSecondsRealtime(0.37f);
        timerText1.gameObject.SetActive(true);
        timerText1.transform.localScale = Vector3.one * 0.5f;
        timerText1.alpha = 0;
        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale.Append(timerText1.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seqScale.Append(timerText1.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);

        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha.Append(timerText1.DOFade(1, 0.17f));
        seqAlpha.AppendInterval(0.25f);
        seqAlpha.Append(timerText1.DOFade(0, 0.08f)).AppendCallback(() =>
        {
            timerText1.gameObject.SetActive(false);
            timerText2.gameObject.SetActive(false);
            timerText3.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            isNoSave = false;

            GameManagers.instance.ball.namePlayer = string.Empty;
            GameManagers.instance.ball.IsKinematic(false);
            GameManagers.instance.IsStartGame = true;

            // The pulse tween was killed by the goal or pause, and FormatTimeMatch starts it only
            // once per match, so it is restarted here when ten seconds or less remain.
            if (timerMatchTick <= 10)
            {
                CSTransform.SetLocalScaleX(matchTimerText.transform, 1);
                CSTransform.SetLocalScaleY(matchTimerText.transform, 1);
                AkSoundEngine.PostEvent("TimerResume", this.gameObject);
                matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            }
        });
    }

    /// <summary>
    /// "+coins" popup after a player goal; it runs on scaled time and hides after 0.25 + 0.25 + 0.5
    /// = 1 second.
    /// </summary>
    private void ScoreGoalDT()
    {
        goalCoinText.gameObject.SetActive(true);
        goalCoinText.transform.localScale = Vector3.one * 0.3f;
        goalCoinText.alpha = 0;
        goalCoinText.DOFade(1, 0.17f);
        Sequence seqScale = DOTween.Sequence();
        seqScale.Append(goalCoinText.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutCubic));
        seqScale.Append(goalCoinText.transform.DOScale(1, 0.25f).SetEase(Ease.InCubic));
        seqScale.AppendInterval(0.5f);
        seqScale.AppendCallback(() => { goalCoinText.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Goal title drawn as three stacked copies that pop in and settle at alpha 153, 255 and 76,
    /// all on real time. After 2.33 seconds each copy is set back to scale 0.5 and alpha 0, the
    /// starting state the next goal animates from.
    /// </summary>
    private IEnumerator TextAnimationStaticGoal(string title)
    {
        backgroundStaticGoal.SetActive(true);
        goalStaticText0.gameObject.SetActive(true);
        goalStaticText0.text = title;
        goalStaticText0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        goalStaticText0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            goalStaticText0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetUpdate(true).SetEase(Ease.InCubic);
            goalStaticText0.DOColor(new Color32(255, 255, 255, 153), 0.25f).SetUpdate(true);
            goalStaticText2.gameObject.SetActive(true);
            goalStaticText2.text = title;
            goalStaticText2.DOColor(new Color32(255, 255, 255, 255), 0.16f).SetUpdate(true);
            goalStaticText2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                goalStaticText2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetUpdate(true).SetEase(Ease.InCubic);
                goalStaticText2.DOColor(new Color32(255, 255, 255, 76), 0.25f).SetUpdate(true);
            });
        });

        yield return new WaitForSecondsRealtime(0.33f);
        goalStaticText1.gameObject.SetActive(true);
        goalStaticText1.text = title;
        goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true).SetUpdate(true);
        goalStaticText1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            goalStaticText1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetUpdate(true).SetEase(Ease.InCubic);
            goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        });

        yield return new WaitForSecondsRealtime(2f);
        goalStaticText0.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText1.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText2.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText0.color = new Color(1, 1, 1, 0);
        goalStaticText1.color = new Color(1, 1, 1, 0);
        goalStaticText2.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Victory title with the same three-copy animation on real time, needed because EndMatch sets
    /// time scale to 0. After 2.33 seconds it swaps the victory background back to the end-match
    /// background and shows the score, flags and coin labels.
    /// </summary>
    private IEnumerator TextAnimation(string title)
    {
        backgroundEndMatch.SetActive(false);
        backgroundVictory.SetActive(true);
        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f)
                .SetEase(Ease.InCubic)
                .SetUpdate(true);
            title0.DOColor(new Color32(255, 255, 255, 153), 0.25f).SetUpdate(true);

            title2.gameObject.SetActive(true);
            title2.text = title;
            title2.DOColor(new Color32(255, 255, 255, 255), 0.16f)
                .SetUpdate(true);
            title2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f)
                .OnComplete(() =>
                {
                    title2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
                    title2.DOColor(new Color32(255, 255, 255, 76), 0.25f).SetUpdate(true);
                }).SetEase(Ease.OutCubic).SetUpdate(true);
        }).SetEase(Ease.OutCubic).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.33f);
        title1.gameObject.SetActive(true);
        title1.text = title;
        title1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17f).OnComplete(() =>
        {
            title1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title1.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        }).SetEase(Ease.OutCubic).SetUpdate(true);
        yield return new WaitForSecondsRealtime(2f);
        title0.transform.localScale = new Vector2(0.5f, 0.5f);
        title1.transform.localScale = new Vector2(0.5f, 0.5f);
        title2.transform.localScale = new Vector2(0.5f, 0.5f);
        title0.color = new Color(1, 1, 1, 0);
        title1.color = new Color(1, 1, 1, 0);
        title2.color = new Color(1, 1, 1, 0);
        backgroundVictory.SetActive(false);
        backgroundEndMatch.SetActive(true);
        titleEndMatch.gameObject.SetActive(true);
        scoreGoalText.gameObject.SetActive(true);
        playerFlag.transform.parent.gameObject.SetActive(true);
        enemyFlag.transform.parent.gameObject.SetActive(true);
        softCurrency.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by StartMatchTimer when the clock runs out: stops play, freezes time, blocks focus
    /// saves and opens the end popup before choosing the result screen.
    /// </summary>
    private void EndMatch()
    {
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        isNoSave = true;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.IsEnemyBall = false;

        // Stops every coroutine on this component, including any pending NextRound, goal title or
        // countdown.
        StopAllCoroutines();
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll(false);
        DOTween.Kill(45, false);
        StopSSTweens();
        // Time scale 0 freezes physics and scaled waits; the end-screen tweens and waits use real
        // time.
        Time.timeScale = 0;
        // Reset so a later continue starts a full-length match.
        timerMatch = startTimerMatch;
        FormatTimeMatch(timerMatch);
        isTickTimer = false;
        sharePopup.SetActive(false);
        endMatchPopup.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        timeSlider.value = timeSlider.maxValue;

        matchTimerText.gameObject.SetActive(false);
        matchTimerText.color = Color.white;
        // Result by score: 3:1 gives Victory, 2:2 gives Draw and 1:2 gives Defeat.
        if (_scorePlayer > _scoreEnemy)
        {
            Victory();
        }
        else if (_scorePlayer == _scoreEnemy)
        {
            Draw();
        }
        else
        {
            Defeat();
        }

        ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_7");
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_8", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_9", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_10", 1);
    }

    /// <summary>
    /// Victory clears the resume save, marks the tutorial complete, hides the continue options and
    /// plays the victory title. Buttons, share popup and screenshot follow after 2.5 seconds real
    /// time, just after TextAnimation has switched back to the end background at 2.33.
    /// </summary>
    private void Victory()
    {
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteEPLTutorial = true;
        MainRoot.Instance.userConfig.saveTimeEPL = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerEPL = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyEPL = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSEPL = false;
        AkSoundEngine.PostEvent("Victory", gameObject);
        timeSlider.gameObject.SetActive(false);
        playADS.gameObject.SetActive(false);
        continueADS.SetActive(false);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Victory");
        titleEndMatch.text = LeanLocalization.GetTranslationText("Victory");
        StartCoroutine(TextAnimation(LeanLocalization.GetTranslationText("Victory")));

        tweenDelay = DOTween.Sequence().SetUpdate(true);
        tweenDelay.AppendInterval(2.5f);
        tweenDelay.AppendCallback(() =>
        {
            buttons.SetActive(true);
            sharePopup.SetActive(true);
            StartCoroutine(TakeSS());
        });

        // Writes the result into the fixture, then logs score and league progress.
        SaveDataMatch();
        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceFirebaseAnalytics.Instance.LogLevelUpEPL(MainRoot.Instance.userConfig.eplCurrentDay);
        ServiceGameAnalytics.Instance.LogLevelUpEPL(MainRoot.Instance.userConfig.eplCurrentDay);
    }

    /// <summary>
    /// Draw clears the resume save and shows the end screen. Without an earlier continue it shows
    /// the continue panel, reveals the buttons after 5 seconds and drains the slider over 10
    /// seconds, after which the continue panel closes. After a continue has been used the ad button
    /// and slider are hidden and the buttons appear at once.
    /// </summary>
    private void Draw()
    {
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteEPLTutorial = true;
        MainRoot.Instance.userConfig.saveTimeEPL = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerEPL = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyEPL = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSEPL = false;
        sharePopup.SetActive(true);
        buttons.SetActive(false);
        titleEndMatch.gameObject.SetActive(true);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Draw");
        backgroundEndMatch.SetActive(true);
        if (!isWatchADS)
        {
            continueADS.SetActive(true);
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(5f);
            tweenDelay.AppendCallback(() => { buttons.SetActive(true); });
            timeSlider.DOValue(0, 10f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
            {
                sharePopup.SetActive(true);
                continueADS.SetActive(false);
            });

            StartCoroutine(TakeSS());
        }
        else
        {
            continueADS.SetActive(true);
            playADS.gameObject.SetActive(false);
            timeSlider.gameObject.SetActive(false);
            buttons.SetActive(true);
            sharePopup.SetActive(true);
            StartCoroutine(TakeSS());
        }

        SaveDataMatch();
        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceFirebaseAnalytics.Instance.LogDrawEPL(MainRoot.Instance.userConfig.eplCurrentDay);
        ServiceGameAnalytics.Instance.LogDrawEPL(MainRoot.Instance.userConfig.eplCurrentDay);
    }

    /// <summary>
    /// Defeat clears the resume save, shows the end screen and captures at once. Without an earlier
    /// continue, the buttons appear after 5 seconds and the slider drains over 10 seconds; with
    /// one, the continue panel is closed straight away.
    /// </summary>
    private void Defeat()
    {
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteEPLTutorial = true;
        MainRoot.Instance.userConfig.saveTimeEPL = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerEPL = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyEPL = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSEPL = false;
        scoreGoalText.gameObject.SetActive(true);
        playerFlag.transform.parent.gameObject.SetActive(true);
        enemyFlag.transform.parent.gameObject.SetActive(true);
        softCurrency.transform.parent.gameObject.SetActive(true);
        backgroundEndMatch.SetActive(true);
        titleEndMatch.gameObject.SetActive(true);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Lose");
        sharePopup.SetActive(true);
        continueADS.SetActive(true);
        StartCoroutine(TakeSS());

        if (!isWatchADS)
        {
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(5f);
            tweenDelay.AppendCallback(() => { buttons.SetActive(true); });
            timeSlider.DOValue(0, 10f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
            {
                // When the slider empties with no continue taken: if no rewarded video is ready
                // and ads are enabled, the coins continue is offered once in place of the ad
                // button; otherwise the continue panel closes and the screen is captured again.
                // The slider is hidden in both cases.
                if (!isWatchADS)
                {
                    if (!secondChance && !ServiceIronSource.Instance.CheckRewardBasedVideo() &&
                        PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
                    {
                        secondChance = true;
                        timeSlider.value = timeSlider.maxValue;
                        playADS.gameObject.SetActive(false);
                        adLoading.gameObject.SetActive(false);
                        playForCoins.gameObject.SetActive(true);
                    }
                    else
                    {
                        sharePopup.SetActive(true);
                        StartCoroutine(TakeSS());
                        continueADS.SetActive(false);
                        buttons.SetActive(true);
                    }
                }
                timeSlider.gameObject.SetActive(false);
            });
        }
        else
        {
            continueADS.SetActive(false);
            playADS.gameObject.SetActive(false);
            buttons.SetActive(true);
            sharePopup.SetActive(true);
            StartCoroutine(TakeSS());
        }

        SaveDataMatch();
        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);

        ServiceFirebaseAnalytics.Instance.LogDefeatEPL(MainRoot.Instance.userConfig.eplCurrentDay);
        ServiceGameAnalytics.Instance.LogDefeatEPL(MainRoot.Instance.userConfig.eplCurrentDay);
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time, then moves each registered bot that has a MeshRenderer to
    /// the "Player" sorting layer; bots without one are skipped.
    /// </summary>
    private IEnumerator EnableEnemy()
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < GameManagers.instance.listBots.Count; i++)
        {
            if (GameManagers.instance.listBots[i].GetComponent<MeshRenderer>() != null)
            {
                GameManagers.instance.listBots[i].GetComponent<MeshRenderer>().sortingLayerName = "Player";
            }
        }
    }

    /// <summary>
    /// Updates the clock label, its colour stage and the pulse. Minutes and Seconds are the parts
    /// of the time span, so 60.0 gives 1 minute 0 seconds and matches no colour rule; the pulse
    /// starts once while the time is in [10, 11).
    /// </summary>
    private void FormatTimeMatch(float time)
    {
        System.TimeSpan result = System.TimeSpan.FromSeconds(time);

        if (!isPulse && result.Seconds == 10 && result.Minutes == 0)
        {
            AkSoundEngine.PostEvent("TimeEnds", gameObject);
            matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            isPulse = true;
        }
        if (timerColor != 0 && (result.Seconds > 10))
        {
            matchTimerText.color = Color.white;
            timerColor = 0;
        }
        // Stages are checked in order within one call, so a jump straight to 4.3 seconds passes
        // the yellow check and then the orange one, ending with code 2.
        if (timerColor != 1 && (result.Seconds <= 9 && result.Minutes == 0))
        {
            matchTimerText.color = new Color32(255, 218, 0, 255);
            timerColor = 1;
        }
        if (timerColor != 2 && (result.Seconds <= 5 && result.Minutes == 0))
        {
            matchTimerText.color = new Color32(255, 112, 0, 255);
            timerColor = 2;
        }
        if (timerColor != 3 && (result.Seconds <= 2 && result.Minutes == 0))
        {
            matchTimerText.color = new Color32(255, 21, 0, 255);
            timerColor = 3;
        }

        // The "00" format rounds rather than truncates: 9.6 shows "10" while Seconds is already 9,
        // so the label turns yellow while it still reads 10.
        matchTimerText.text = string.Format("{0}", time.ToString("00"));
    }

    private void OnDestroy()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
    }

    /// <summary>
    /// Runs as a coroutine so the resume path can wait on real time while time scale is still 0.
    /// </summary>
    public void SetPause(bool paused)
    {
        StartCoroutine(StartTimerPause(paused));
    }

    IEnumerator StartTimerPause(bool paused)
    {
        if (paused)
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            isOpenPause = true;
            isPause = true;
            AkSoundEngine.PostEvent("TimerPause", gameObject);
            // Time scale 0 stops StartMatchTimer through its scaled delta time; the pulse tween is
            // killed and TimerDT restarts it on resume when needed.
            Time.timeScale = 0;
            DOTween.Kill(45, false);
        }

        if (!paused)
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            isPause = false;
            // Resume replays the 3-2-1 countdown and restores time when it finishes at 1.33
            // seconds.
            StartCoroutine(TimerDT());
            yield return new WaitForSecondsRealtime(1.33f);
            Time.timeScale = 1;
            // One extra frame before isOpenPause clears, so a press in the same frame does not
            // reopen the pause.
            yield return null;
            isOpenPause = false;
        }
    }

    /// <summary>
    /// Escape during play: opens pause when no popup is open, no resume is pending and the victory
    /// screen is not shown; closes it only while fully paused. During the resume countdown neither
    /// branch applies and the press is ignored.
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

    private void ShowPopUp(string text)
    {
        popUp.Open(text, null);
    }

    /// <summary>
    /// Toggles sound effects in the user config, updates the button alpha and starts or stops the
    /// SFX bus.
    /// </summary>
    public void SetEnableSound()
    {
        MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlaySFX", gameObject);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopSFX", gameObject);
        }
        Debug.Log("SOUND " + MainRoot.Instance.userConfig.isSound);
    }

    /// <summary>
    /// Toggles music the same way; unlike the sound toggle it also plays the button click.
    /// </summary>
    public void SetEnableMusic()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;
        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlayMusic", gameObject);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopMusic", gameObject);
        }
        Debug.Log("MUSIC " + MainRoot.Instance.userConfig.isMusic);
    }

    /// <summary>
    /// Requests the continue ad the same way as playADS but without tearing down the end screen;
    /// with an ads rate of zero it restarts directly.
    /// </summary>
    public void WatchAd()
    {
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0)
        {
            if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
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
    /// Registered in OnEnable; the checks use Unity's comparison for destroyed objects, since the
    /// ad service can call back while the scene is changing.
    /// </summary>
    private void AdLoadedCallback()
    {
        if (playADS != null)
        {
            playADS.gameObject.SetActive(true);
        }

        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }
    }

    private void AdLoading()
    {
        if (playADS != null)
        {
            playADS.gameObject.SetActive(false);
        }

        if (adLoading != null)
        {
            adLoading.SetActive(true);
        }
    }

    /// <summary>
    /// Only success restarts the match; on failure nothing changes and the end screen stays open.
    /// The resume save is cleared so a later scene load does not resume the finished match.
    /// </summary>
    private void WatchAdCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.saveTimeEPL = startTimerMatch;
            MainRoot.Instance.userConfig.saveScorePlayerEPL = 0;
            MainRoot.Instance.userConfig.saveScoreEnemyEPL = 0;
            StartCoroutine(ResumeAfterAdsCour());
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("continue_epl_match" + MainRoot.Instance.userConfig.eplCurrentDay);
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("continue_epl_match" + MainRoot.Instance.userConfig.eplCurrentDay);
            Crashlytics.Log("rewarded_ads_watched_continue_epl_match" + MainRoot.Instance.userConfig.eplCurrentDay);
            ServiceFirebaseAnalytics.Instance.LogEPLRematch(MainRoot.Instance.userConfig.eplCurrentDay);
            ServiceGameAnalytics.Instance.LogRematchEPL(MainRoot.Instance.userConfig.eplCurrentDay);

			StopSSTweens();
		}
    }

    /// <summary>
    /// Waits 0.2 seconds real time, which passes even at time scale 0, before WatchADS restarts the
    /// match.
    /// </summary>
    private IEnumerator ResumeAfterAdsCour()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        WatchADS();
    }

    /// <summary>
    /// Fills the share panel with both teams' images, flags, names and the score. The player's team
    /// is always on the left, so names are taken from team1 or team2 depending on which side of the
    /// fixture the player is on, using the same fixture lookup as SaveDataMatch.
    /// </summary>
    private void PrepareScreenshot()
    {
        player1Img.sprite = ServiceSprites.Instance.GetEPLTeam(MainRoot.Instance.userConfig.eplPlayerTeamId);
        player2Img.sprite = ServiceSprites.Instance.GetEPLTeam(MainRoot.Instance.userConfig.eplEnemyTeamId);

        flag1Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.eplPlayerTeamId);
        flag2Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.eplEnemyTeamId);

        var season = MainRoot.Instance.userConfig.eplSeasons.Find(s => s.id == MainRoot.Instance.userConfig.eplCurrentSeasonId);
        var matchday = season.matchdays.Find(m => m.matchdayNumber == MainRoot.Instance.userConfig.eplCurrentDay);

        var currentMatchDay = matchday.matches.Find(m => m.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId
            || m.team2.id == MainRoot.Instance.userConfig.eplPlayerTeamId);

        if(currentMatchDay.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId)
        {
            team1Txt.text = ServiceXML.Instance.GetEPLLocalizedName(currentMatchDay.team1.id).ToUpper();
            team2Txt.text = ServiceXML.Instance.GetEPLLocalizedName(currentMatchDay.team2.id).ToUpper();
        }
        else
        {
            team1Txt.text = ServiceXML.Instance.GetEPLLocalizedName(currentMatchDay.team2.id).ToUpper();
            team2Txt.text = ServiceXML.Instance.GetEPLLocalizedName(currentMatchDay.team1.id).ToUpper();
        }

        score1Txt.text = scorePlayer.ToString();
        score2Txt.text = scoreEnemy.ToString();
    }

    /// <summary>
    /// Shows the share panel at full size and captures it. WaitForEndOfFrame is needed because
    /// ReadPixels reads the finished frame. The previous sprite and texture are destroyed before
    /// the new capture.
    /// </summary>
    IEnumerator TakeSS()
    {
        PrepareScreenshot();
        sharePanel.SetActive(true);
        sharePanel.transform.localPosition = Vector3.zero;
        sharePanel.transform.localScale = Vector3.one;
        yield return new WaitForEndOfFrame();
        Destroy(sharePreviewSprite);
        Destroy(screenshot);
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        // Square crop of screen width, centred vertically: on 1080x1920 it starts at y = 960 - 540
        // = 420 and covers 1080x1080.
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0f, 0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100f);
        sharePreviewImg.sprite = sharePreviewSprite;
        // Over 0.5 seconds of real time the panel shrinks to 0.29 and moves up to y 280, then it
        // hides while the preview image keeps the capture.
        ssScaleTween = sharePanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        ssYTween = sharePanel.transform.DOLocalMoveY(280, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() => {
            sharePanel.SetActive(false);
        });
    }

    /// <summary>
    /// Kills any running preview tweens and puts both share panels back hidden, at the origin and
    /// full scale, ready for the next capture.
    /// </summary>
    void StopSSTweens()
    {
        if(ssScaleTween != null)
        {
            ssScaleTween.Kill();
        }

        if (ssYTween != null)
        {
            ssYTween.Kill();
        }

        if(ssChScaleTween != null)
        {
            ssChScaleTween.Kill();
        }

        if (ssChYTween != null)
        {
            ssChYTween.Kill();
        }

        sharePanel.SetActive(false);
        sharePanel.transform.localPosition = Vector3.zero;
        sharePanel.transform.localScale = Vector3.one;

        shareChPanel.SetActive(false);
        shareChPanel.transform.localPosition = Vector3.zero;
        shareChPanel.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Reuses the capture from TakeSS so the shared image is the end-screen panel; only when none
    /// exists does it capture the current frame. The PNG is written to the same temporary cache
    /// file each time, overwriting the last one, and handed to NativeShare.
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
        new NativeShare().AddFile(filePath).SetSubject("Scroll Soccer").SetText(LeanLocalization.GetTranslationText("ShareDefault")).Share();
        sharePanel.SetActive(false);
    }

    /// <summary>
    /// Always captures a new square of the current frame, writes it to the same temporary file and
    /// shares it, then hides shareChPanel.
    /// </summary>
    IEnumerator TakeChSSAndShare()
    {
        yield return new WaitForEndOfFrame();
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
        new NativeShare().AddFile(filePath).SetSubject("Scroll Soccer").SetText(LeanLocalization.GetTranslationText("ShareDefault")).Share();
        shareChPanel.SetActive(false);
    }
}
