/*
 * Runs the endless game mode: it builds a random wave of enemy bots with coins at the spawn
 * points, runs a countdown match timer that gains time with each goal, and shows the game-over
 * popup with the ad continue, best score, screenshot sharing and achievements. While enabled, the
 * static goalPlayer and gameOver delegates are routed to ScoreGoal and GameOver. A round runs
 * StartContinueGame, NextRound or ResumeAfterADS, then CreateTeam, then the SetTimer countdown,
 * then play, with isTickTimer deciding whether StartMatchTimer counts down. A goal clears the team
 * and rebuilds it two real seconds later, and timer expiry calls GameOver. Pause sets
 * Time.timeScale to 0, and SetTimer, StartTimerPause and OnDisable set it back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Lean.Localization;
using Firebase.Analytics;
using Fabric.Crashlytics;

public class EndlessManager : MonoBehaviour
{
    /// <summary>
    /// Signatures for the static events below; handlers attach with += and detach with -=.
    /// </summary>
    public delegate void GameOverEvent();
    public delegate void GoalPlayer();
    public delegate void NextRoundLoad();
    public delegate void StartRoundLoad();

    /// <summary>
    /// Scene singleton set in Awake; a second copy destroys its own GameObject.
    /// </summary>
    public static EndlessManager instance;

    /// <summary>
    /// This class never invokes goalPlayer or gameOver itself; it only subscribes ScoreGoal and
    /// GameOver to them in OnEnable and removes them in OnDisable.
    /// </summary>
    public static GoalPlayer goalPlayer;
    public static GameOverEvent gameOver;
    /// <summary>
    /// NextRoundGame is raised at the end of CreateTeam and StartRoundGame at the end of the
    /// SetTimer countdown; both are null-checked, so listeners are optional.
    /// </summary>
    public static NextRoundLoad NextRoundGame;
    public static StartRoundLoad StartRoundGame;


    [SerializeField]
    private Transform coinsContainer;

    /// <summary>
    /// True once the SetTimer countdown finishes, false again on a goal or game over; Update only
    /// opens or closes pause through Escape while it is true.
    /// </summary>
    bool isStartGame;
    /// <summary>
    /// StartMatchTimer only subtracts time while this is true. The end of TimerDT sets it, outside
    /// the tutorial, and ScoreGoal, GameOver and ResumeAfterADS clear it.
    /// </summary>
    bool isTickTimer;
    /// <summary>
    /// Handle to the running StartMatchTimer coroutine, kept so it can be stopped before a new one
    /// starts and only one timer loop ticks.
    /// </summary>
    IEnumerator timerCor;
    float timerMatch = 90;
    /// <summary>
    /// The timer value from before the latest decrement; the TimerDT callback reads it to restart
    /// the pulse when 10 seconds or fewer remained.
    /// </summary>
    float timerMatchTick = 90;

    [Header("---Game GUI---")]
    [SerializeField] TextMeshProUGUI _goalText;
    [SerializeField] TextMeshProUGUI _scoreText;
    [SerializeField] Button tapToStartBtn;
    /// <summary>
    /// Goals scored in the current run. ZeroScore and Init reset it, ResumeAfterADS keeps it, and
    /// it becomes the config index for the next CreateTeam.
    /// </summary>
    int _countGoal;
    [SerializeField] private TextMeshProUGUI bestScoreText;
    [SerializeField] private TextMeshProUGUI matchTimerText;
    [SerializeField] private TextMeshProUGUI addTimeText;
    [SerializeField] private UnityEngine.UI.Image bestScoreImage;
    [SerializeField] PopUpUI popUp;

    [Header("---Pause Popup---")]
    [SerializeField]
    private GameObject pausePopup;
    [SerializeField]
    private TextMeshProUGUI timerText;
    [SerializeField]
    private TextMeshProUGUI timerText3;
    [SerializeField]
    private TextMeshProUGUI timerText2;
    [SerializeField]
    private GameObject backgroundStaticGoal;
    [SerializeField]
    private TextMeshProUGUI goalStaticText0;
    [SerializeField]
    private TextMeshProUGUI goalStaticText1;
    [SerializeField]
    private TextMeshProUGUI goalStaticText2;
    [SerializeField]
    private TextMeshProUGUI goalCoinText;
    [SerializeField]
    private Button pauseBtn;
    /// <summary>
    /// isPause is true from pausing until resume begins; isOpenPause stays true until one frame
    /// after the resume countdown ends, so HardWareBtn ignores Escape during that countdown.
    /// </summary>
    bool isPause;
    bool isOpenPause;
    /// <summary>
    /// Init sets this to true. While it is true the ball is not launched, the pause button stays
    /// hidden, the timer never ticks and goals skip the next round and analytics; other code
    /// changes it through IsTutorial.
    /// </summary>
    bool isTutorial;

    [Header("---Continue Popup---")]
    [SerializeField]
    private GameObject continuePopup;
    [SerializeField]
    private GameObject continueADS;
    [SerializeField]
    private GameObject buttons;
    [SerializeField]
    private GameObject sharePopup;
    [SerializeField]
    private Slider timeSlider;
    [SerializeField]
    private Button tapToStart;
    [SerializeField]
    private Button watchAdBtn;
    [SerializeField]
    private GameObject adLoading;
    [SerializeField]
    private Sprite replaySpr;

    [Header("---SOUND---")]
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button musicBtn;

    [Header("---End Match---")]
    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private GameObject sharePanel;
    [SerializeField]
    private Image playerImg;
    [SerializeField]
    private TextMeshProUGUI scoreTxt;
    [SerializeField]
    private Image sharePreviewImg;
    private Sprite sharePreviewSprite;

    //TIMER
    bool isResumeAfterADS;
    /// <summary>
    /// Adds scaled time in Update, so paused time does not count. ScoreGoal shows an interstitial
    /// once it passes 60 seconds and then resets it, and CreateTeam(0) also resets it.
    /// </summary>
    float matchTime;
    /// <summary>
    /// Set after a successful rewarded ad and cleared by CreateTeam(0); EnableShare skips its
    /// interstitial while it is set.
    /// </summary>
    bool adWatched;
    /// <summary>
    /// Parent of every enemy slot in the current wave, so destroying it removes the whole team.
    /// </summary>
    GameObject enemyContainer;
    /// <summary>
    /// Remaining match seconds, shared by StartMatchTimer (decrement), ScoreGoal (+15) and
    /// FormatTimeMatch (display).
    /// </summary>
    float timer = 0;
    /// <summary>
    /// FormatTimeMatch runs every frame, so this flag makes the TimeEnds sound and pulse tween
    /// start only once per pass through the 10-second display window.
    /// </summary>
    bool isPulse;
    int timerColor = 0; // 0 - white, 1 - yellow, 2 - orange, 3 - red

    /// <summary>
    /// Square capture made by TakeSS and reused by TakeSSAndShare; TakeSS destroys the previous
    /// texture before making a new one.
    /// </summary>
    Texture2D screenshot;

    public TextMeshProUGUI goalText { get { return _goalText; } set { _goalText = value; } }
    public TextMeshProUGUI scoreText { get { return _scoreText; } set { _scoreText = value; } }
    public int countGoal { get { return _countGoal; } set { _countGoal = value; } }
    public bool IsTutorial { get { return isTutorial; } set { isTutorial = value; } }

    /// <summary>
    /// Even when this copy is a duplicate, Destroy is deferred, so the game-mode assignment below
    /// still runs.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        MainRoot.Instance.gameMode = GAMEMODE.ENDLESS;
    }

    /// <summary>
    /// Loops = -1 makes the tap-to-start punch pulse repeat until the tween is killed.
    /// </summary>
    void Start()
    {
        ServiceIronSource.Instance.CallDestroyBanner();
        Init();
        tapToStartBtn.GetComponent<RectTransform>().DOPunchScale(0.05f * Vector3.one, 0.8f, 1, 1).SetEase(Ease.InBounce).SetLoops(-1);
    }

    /// <summary>
    /// matchTime uses scaled delta time, so it stops while Time.timeScale is 0. Escape toggles
    /// pause during a running round, or returns to the menu while the continue popup is showing.
    /// </summary>
    void Update()
    {
        matchTime += Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape) && !isTutorial)
        {
            if (isStartGame) HardWareBtn();
            if (continuePopup.activeSelf) Preloader.Instance.LoadNewScene("Menu");
        }
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable, so a disabled or destroyed
    /// manager receives no currency, goal, coin or ad callbacks.
    /// </summary>
    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += SetScore;
        goalPlayer += ScoreGoal;
        gameOver += GameOver;
        tapToStart.onClick.AddListener(StartContinueGame);
        backBtn.onClick.AddListener(BackMenu);
        CoinsBuff.coinBuffCollision += ScoreGoalDT;
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }
    /// <summary>
    /// Time.timeScale goes back to 1 so leaving the scene while paused does not carry frozen time
    /// into the next scene. RemoveAllListeners only drops the listeners added in code, not ones set
    /// in the Inspector.
    /// </summary>
    private void OnDisable()
    {
        Time.timeScale = 1;
        goalPlayer -= ScoreGoal;
        gameOver -= GameOver;
        UserConfig.OnSoftCurrencyAmountChanged -= SetScore;
        tapToStart.onClick.RemoveAllListeners();
        CoinsBuff.coinBuffCollision -= ScoreGoalDT;
        backBtn.onClick.RemoveAllListeners();
        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Buttons use alpha 1 for on and 0.5 for off, the same convention SetEnableSound and
    /// SetEnableMusic use when toggling.
    /// </summary>
    void Init()
    {
        isTutorial = true;
        _countGoal = 0;
        _scoreText.text = MainRoot.Instance.userConfig.softCurrency.ToString();
        if (MainRoot.Instance.userConfig.isSound)
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        else
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);

        if (MainRoot.Instance.userConfig.isMusic)
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        else
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        pauseBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts a fresh run. CreateTeam(0) also clears matchTime and adWatched, and DOTween.Kill(45)
    /// stops the low-time pulse tween tagged with id 45. The old timer coroutine is stopped before
    /// the new one starts, so only one loop counts down.
    /// </summary>
    public void StartContinueGame()
    {
        CreateTeam(0);
        ZeroScore();

        matchTimerText.gameObject.SetActive(true);
        matchTimerText.transform.localScale = Vector3.one;
        DOTween.Kill(45);
        timer = GameManagers.instance.endlessTimeMatch;
        FormatTimeMatch(timer);
        if (timerCor != null) StopCoroutine(timerCor);
        timerCor = StartMatchTimer(GameManagers.instance.endlessTimeMatch, GameOver);
        StartCoroutine(timerCor);
        StartCoroutine(SetTimer());

    }

    /// <summary>
    /// Rebuilds the wave. config selects the bot config from ServiceXML (0 starts a new run; later
    /// rounds pass the goal count), while the number of type-20 slots comes from CountZeroBot using
    /// _countGoal.
    /// </summary>
    public void CreateTeam(int config)
    {
        DestroyTeam();
        DestroyCoins();
        GameManagers.instance.enemyTeam = RandomIDEnemyTeam();
        timeSlider.value = 0;
        int count = ServiceXML.Instance.CountZeroBot(_countGoal, "20");
        List<int> emptySlots = new List<int>();
        // With exactly three such slots, k starts at 0 or 1 and steps by 2, giving alternating
        // slots {0,2,4} or {1,3,5}; other counts are picked by CSRandom from six indices.
        if (count == 3)
        {
            for (int k = UnityEngine.Random.Range(0, 2); k < 6; k += 2)
            {
                emptySlots.Add(k);
            }
        }
        else
        {
            emptySlots = CSRandom.GetRandomNumbers(count, 6);
        }
        enemyContainer = new GameObject("EnemyContrainer");
        int j = 0;
        for (int i = 0; i < GameManagers.instance.listPoints.Count; i++)
        {
            Dictionary<string, int> currentConfig = ServiceXML.Instance.GetCongfig(config);
            // FindIndex only tests whether spawn point i is one of the chosen slots; -1 means it
            // is not, so its bot type is picked from the config.
            int emptyIndex = emptySlots.FindIndex(t => t == i);
            string botType = string.Empty;
            GameObject enemyPrefab = null;
            if (emptyIndex == -1)
            {
                botType = currentConfig.From().TakeOne("20");
                enemyPrefab = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType" + botType);
            }
            else
            {
                enemyPrefab = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType20");
            }
            GameObject enemySlot = Instantiate(enemyPrefab, GameManagers.instance.listPoints[i].position, Quaternion.identity);
            // Each child with a Bot component is renamed Enemy0, Enemy1 and so on, numbered across
            // all slots in spawn-point order, and added to listBots.
            for (int c = 0; c < enemySlot.transform.childCount; c++)
            {
                if (enemySlot.transform.GetChild(c).GetComponent<Bot>() != null)
                {
                    enemySlot.transform.GetChild(c).gameObject.name = "Enemy" + (j);
                    GameManagers.instance.listBots.Add(enemySlot.transform.GetChild(c).gameObject);
                    j++;
                }
            }
            // At most one coin per slot, placed at the slot's CoinPoint child, so every prefab
            // needs that child whenever the pool returns a coin. Parenting under coinsContainer
            // lets DestroyCoins clear it.
            var coin = CoinsEndlessController.instance.GetCoins();
            if (coin != null)
            {
                coin.transform.position = enemySlot.transform.Find("CoinPoint").position;
                coin.transform.SetParent(coinsContainer);
            }
            enemyContainer.transform.SetParent(GameManagers.instance.dynamicObjectContainer);
            enemySlot.transform.SetParent(enemyContainer.transform);
        }
        // After this, listBots runs from the last-spawned bot to the first.
        GameManagers.instance.listBots.Reverse();
        // Pass and collision counters, the ball and the camera are reset before NextRoundGame
        // fires, so listeners see a clean round state.
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        if (NextRoundGame != null) NextRoundGame();
        if (config == 0)
        {
            matchTime = 0;
            adWatched = false;
        }
        bestScoreImage.gameObject.SetActive(false);
        GameManagers.instance.ball.GetComponent<BallController>().SetSprite();
        StartCoroutine(EnableEnemy());
    }

    /// <summary>
    /// Random.Range(0, 2) with integer bounds returns 0 or 1, an even split between the regular and
    /// crazy team lists. If the player's own team is in the chosen list, its index goes to
    /// CSRandom.RandomNumber; otherwise any index in the list can be picked.
    /// </summary>
    string RandomIDEnemyTeam()
    {
        int teamKind = UnityEngine.Random.Range(0, 2);
        var id = string.Empty;

        if (teamKind == 0) //team
        {
            var playerTeam = ServiceXML.Instance.teams.FindIndex(x => x.id == MainRoot.Instance.userConfig.currentPlayerTeam);

            if (playerTeam != -1)
                id = ServiceXML.Instance.teams[CSRandom.RandomNumber(0, ServiceXML.Instance.teams.Count - 1, playerTeam)].id;
            else
                id = ServiceXML.Instance.teams[UnityEngine.Random.Range(0, ServiceXML.Instance.teams.Count)].id;
        }
        else //crazy
        {
            var playerTeam = ServiceXML.Instance.crazyTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.currentPlayerTeam);

            if (playerTeam != -1)
                id = ServiceXML.Instance.crazyTeams[CSRandom.RandomNumber(0, ServiceXML.Instance.crazyTeams.Count - 1, playerTeam)].id;
            else
                id = ServiceXML.Instance.crazyTeams[UnityEngine.Random.Range(0, ServiceXML.Instance.crazyTeams.Count)].id;
        }

        return id;
    }

    /// <summary>
    /// Public entry for running the countdown from outside.
    /// </summary>
    public void StartTimer()
    {
        StartCoroutine(SetTimer());
    }

    /// <summary>
    /// Three-two-one countdown on unscaled time (SetUpdate(true) and realtime waits), so it also
    /// runs while a pause holds Time.timeScale at 0. Each digit scales 0.5 to 1.2 to 1 and fades in
    /// 0.17 s, holds 0.25 s, fades out 0.08 s. Digits start 0.46 s and 0.37 s apart, so the last
    /// ends at 0.46 + 0.37 + 0.5 = 1.33 s, the wait used in SetTimer and StartTimerPause.
    /// </summary>
    IEnumerator TimerDT()
    {
        pauseBtn.gameObject.SetActive(false);
        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0;
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale
            .Append(timerText3.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic)
            .Append(timerText3.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha
            .Append(timerText3.DOFade(1, 0.17f))
            .AppendInterval(0.25f)
            .Append(timerText3.DOFade(0, 0.08f));
        yield return new WaitForSecondsRealtime(0.46f);

        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0;
        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale
            .Append(timerText2.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic)
            .Append(timerText2.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha
            .Append(timerText2.DOFade(1, 0.17f))
            .AppendInterval(0.25f)
            .Append(timerText2.DOFade(0, 0.08f));
        yield return new WaitForSecondsRealtime(0.37f);
        timerText.gameObject.SetActive(true);
        timerText.transform.localScale = Vector3.one * 0.5f;
        timerText.alpha = 0;
        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale
            .Append(timerText.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic)
            .Append(timerText.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha
            .Append(timerText.DOFade(1, 0.17f))
            .AppendInterval(0.25f)
            .Append(timerText.DOFade(0, 0.08f)).AppendCallback(() =>
            {
                timerText.gameObject.SetActive(false);
                timerText2.gameObject.SetActive(false);
                timerText3.gameObject.SetActive(false);
                if (!isTutorial)
                {
                    pauseBtn.gameObject.SetActive(true);
                    isTickTimer = true;
                    matchTimerText.gameObject.SetActive(true);
                    GameManagers.instance.IsStartGame = true;
                    GameManagers.instance.ball.namePlayer = string.Empty;
                    // Pausing kills the id-45 pulse, so when 10 or fewer seconds remained it is
                    // restarted here along with the TimerResume sound.
                    if (timerMatchTick <= 10)
                    {
                        matchTimerText.transform.SetLocalScaleX(1);
                        matchTimerText.transform.SetLocalScaleY(1);
                        AkSoundEngine.PostEvent("TimerResume", gameObject);
                        matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
                    }
                }
            });
    }

    /// <summary>
    /// Posts Countdown, waits 0.5 s, starts TimerDT and waits its 1.33 s, so play resumes 1.83 real
    /// seconds after the call. Only then is time restored, the ball launched (outside the tutorial)
    /// and StartRoundGame raised.
    /// </summary>
    IEnumerator SetTimer()
    {
        GameManagers.instance.isScrollPlayerController = true;
        AkSoundEngine.PostEvent("Countdown", gameObject);
        yield return new WaitForSecondsRealtime(0.5f);
        StartCoroutine(TimerDT());
        yield return new WaitForSecondsRealtime(1.33f);
        Time.timeScale = 1;
        GameManagers.instance.ball.namePlayer = string.Empty;
        if (!isTutorial)
        {
            GameManagers.instance.isMoveBall = true;
            GameManagers.instance.ball.AddVelocity(0);
            GameManagers.instance.ball.GetComponent<Animator>().enabled = true;
            if (GameManagers.instance != null && GameManagers.instance.ball != null)
            {
                GameManagers.instance.ball.GetComponent<BallController>().StartAnimation();
            }
            GameManagers.instance.ball.EnableCollider(true);
        }
        if (StartRoundGame != null) StartRoundGame();
        isStartGame = true;
        if (!isTutorial)
            pauseBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// A goal adds 15 seconds, so 4.2 s left becomes 19.2. Above 10 this stops the pulse and resets
    /// its scale. addTimeText is shown at scale 1 at once and set back to 0 one second later by
    /// zero-length tweens.
    /// </summary>
    void ScoreGoal()
    {
        GameManagers.instance.isScrollPlayerController = false;
        AkSoundEngine.PostEvent("TimerPause", gameObject);

        timer = timer + 15;
        addTimeText.transform.DOScale(1f, 0f);
        addTimeText.transform.DOScale(0, 0f).SetDelay(1);
        if (timer > 10)
        {
            matchTimerText.transform.localScale = Vector3.one;
            DOTween.Kill(45);
        }
        FormatTimeMatch(timer);
        // The team is removed at once, while NextRound rebuilds it two real seconds later. Ticking
        // stops so the timer holds during the goal animation.
        DestroyTeam();
        isStartGame = false;
        isTickTimer = false;
        AkSoundEngine.PostEvent("GoalScored", gameObject);

        _countGoal++;
        // Each goal pays 3 soft currency, including in the tutorial; only the animation, next
        // round, ads and analytics below are limited to normal play.
        MainRoot.Instance.userConfig.softCurrency += 3;
        AkSoundEngine.PostEvent("Coin", gameObject);
        SetScore();
        _goalText.text = _countGoal.ToString();
        timeSlider.value = timeSlider.maxValue;
        pauseBtn.gameObject.SetActive(false);
        ScoreGoalDT();
        if (!isTutorial)
        {
            StartCoroutine(GoalTextAnimation());
            StartCoroutine(NextRound());
            // The interstitial chance comes only after more than 60 seconds of unpaused play.
            // matchTime resets whether or not an ad is shown, since the rate check only gates the
            // show call.
            if (matchTime > 60)
            {
                if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
                    ServiceIronSource.Instance.CallShowInterstitial();
                matchTime = 0;
            }
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_GOALS_ACHIEVEMENT_ID_1", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_GOALS_ACHIEVEMENT_ID_2", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_GOALS_ACHIEVEMENT_ID_3", 1);

            ServiceFirebaseAnalytics.Instance.LogLevelUp(_countGoal);
            ServiceGameAnalytics.Instance.LogLevelUp(_countGoal);
            ServiceFacebook.Instance.LogLevelUp(_countGoal);
            Crashlytics.Log("goal_scored_" + _countGoal);

            // One-off milestone events fire when the count is exactly 10 or 30.
            if (_countGoal == 10)
            {
                ServiceFirebaseAnalytics.Instance.LogLevel10();
                ServiceGameAnalytics.Instance.LogLevel10();
                AppMetrica.Instance.ReportEvent("level10_reached");
            }
            else if (_countGoal == 30)
            {
                ServiceFirebaseAnalytics.Instance.LogLevel30();
                ServiceGameAnalytics.Instance.LogLevel30();
                AppMetrica.Instance.ReportEvent("level30_reached");
            }
            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("goals", 3);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("goals", 3);
        }
    }

    /// <summary>
    /// Also runs on CoinsBuff.coinBuffCollision. The coin text scales 0.3 to 1.2 to 1, holds 0.5 s
    /// and hides. These tweens use scaled time, so a pause freezes them.
    /// </summary>
    void ScoreGoalDT()
    {
        goalCoinText.gameObject.SetActive(true);
        goalCoinText.transform.localScale = Vector3.one * 0.3f;
        goalCoinText.alpha = 0;
        goalCoinText.DOFade(1, 0.17f);
        Sequence seq3Scale = DOTween.Sequence();
        seq3Scale
            .Append(goalCoinText.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutCubic))
            .Append(goalCoinText.transform.DOScale(1f, 0.25f).SetEase(Ease.InCubic)).AppendInterval(0.5f).AppendCallback(() =>
            {
                goalCoinText.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Appears 1 real second after the goal with three stacked Goal labels: text0 settles at alpha
    /// 153, text2 at 76 and text1, 0.33 s later, at 255. NextRound hides them at 2 s. The reset
    /// below, at about 3.33 s, returns scale and alpha to the start state for the next goal.
    /// </summary>
    IEnumerator GoalTextAnimation()
    {
        yield return new WaitForSecondsRealtime(1);
        backgroundStaticGoal.SetActive(true);
        goalStaticText0.text = LeanLocalization.GetTranslationText("Goal");
        goalStaticText0.gameObject.SetActive(true);
        goalStaticText0.DOColor(new Color32(255, 255, 255, 255), 0.17f);
        goalStaticText0.transform
            .DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                goalStaticText0.transform
                  .DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic);
                goalStaticText0.DOColor(new Color32(255, 255, 255, 153), 0.25f);

                goalStaticText2.gameObject.SetActive(true);
                goalStaticText2.text = LeanLocalization.GetTranslationText("Goal");
                goalStaticText2.DOColor(new Color32(255, 255, 255, 255), 0.16f);
                goalStaticText2.transform
                    .DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.16f).SetEase(Ease.OutCubic).OnComplete(() =>
                    {
                        goalStaticText2.transform
                            .DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic);
                        goalStaticText2.DOColor(new Color32(255, 255, 255, 76), 0.25f);
                    });
            });
        yield return new WaitForSecondsRealtime(0.33f);
        goalStaticText1.gameObject.SetActive(true);
        goalStaticText1.text = LeanLocalization.GetTranslationText("Goal");
        goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.17f);
        goalStaticText1.transform
            .DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                goalStaticText1.transform
                  .DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic);
                goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.25f);
            });

        yield return new WaitForSeconds(2);
        goalStaticText0.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText1.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText2.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText0.color = new Color(1, 1, 1, 0);
        goalStaticText1.color = new Color(1, 1, 1, 0);
        goalStaticText2.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Also subscribed to UserConfig.OnSoftCurrencyAmountChanged.
    /// </summary>
    public void SetScore()
    {
        _scoreText.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
    /// <summary>
    /// Destroy takes effect at frame end, but listBots is cleared now, so nothing later in this
    /// frame reads bots from the removed team.
    /// </summary>
    void DestroyTeam()
    {
        if (enemyContainer != null)
            Destroy(enemyContainer);
        GameManagers.instance.listBots.Clear();
    }
    /// <summary>
    /// Destroy does not detach children right away, so childCount stays the same during the loop
    /// and indexing reaches every coin.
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
    public void ZeroScore()
    {
        _countGoal = 0;
        _goalText.text = _countGoal.ToString();
    }

    /// <summary>
    /// Waits 0.1 s of scaled time, then moves every bot that has a MeshRenderer onto the Player
    /// sorting layer.
    /// </summary>
    IEnumerator EnableEnemy()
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
    /// Runs 2 real seconds after a goal. The countdown starts before CreateTeam, so the new wave is
    /// built during the countdown's first 0.5 s, and the difficulty config index is the current
    /// goal count.
    /// </summary>
    IEnumerator NextRound()
    {
        yield return new WaitForSecondsRealtime(2);
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        StartCoroutine(SetTimer());

        CreateTeam(_countGoal);

        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Posts the same TimerPause event used for pause and goals when the manager is destroyed.
    /// </summary>
    void OnDestroy()
    {

        AkSoundEngine.PostEvent("TimerPause", gameObject);
    }

    public void SetPause(bool paused)
    {
        StartCoroutine(StartTimerPause(paused));
    }

    /// <summary>
    /// Pausing sets Time.timeScale to 0, which freezes physics and scaled coroutines and makes
    /// StartMatchTimer subtract zero, so the timer holds. Resuming plays the countdown in real
    /// time, restores time after its 1.33 s and clears isOpenPause one frame later.
    /// </summary>
    IEnumerator StartTimerPause(bool paused)
    {
        if (paused)
        {
            isOpenPause = true;
            isPause = true;
            AkSoundEngine.PostEvent("TimerPause", gameObject);
            Time.timeScale = 0;
            DOTween.Kill(45);
        }
        if (!paused)
        {
            isPause = false;
            StartCoroutine(TimerDT());
            yield return new WaitForSecondsRealtime(1.33f);
            Time.timeScale = 1;
            yield return null;
            isOpenPause = false;
        }
    }

    /// <summary>
    /// Loops while timer is at least 0 and calls action once it drops below, for example 0.01 minus
    /// a 0.016 frame gives -0.006. Because timer is a shared field, ScoreGoal's +15 extends this
    /// same loop.
    /// </summary>
    IEnumerator StartMatchTimer(float time, Action action)
    {
        timer = time;
        while (timer >= 0)
        {
            if (isTickTimer)
            {
                timerMatchTick = timer;
                timer -= Time.deltaTime;
                FormatTimeMatch(timer);
            }
            yield return null;
        }
        if (action != null)
        {
            action();
        }
    }
    /// <summary>
    /// TimeSpan splits the seconds into minutes and seconds, so the checks below act only in the
    /// last minute.
    /// </summary>
    void FormatTimeMatch(float time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);

        // The pulse starts while the value is in [10, 11), where Seconds is 10 and Minutes 0;
        // leaving that window resets isPulse.
        if (!isPulse && t.Seconds == 10 && t.Minutes == 0)
        {
            AkSoundEngine.PostEvent("TimeEnds", gameObject);
            matchTimerText.transform.DOScale(1.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            isPulse = true;
        }
        else if (t.Seconds != 10 || t.Minutes != 0) isPulse = false;

        // Tint steps: white above 10 s, yellow at 9 or less, orange at 5 or less, red at 2 or
        // less. The ifs run in order, so a jump from 12 to 4.5 sets yellow and then orange in one
        // call. In [10, 11) no branch matches and the previous tint stays.
        if (timerColor != 0 && (t.Seconds > 10 || t.Minutes > 0))
        {
            matchTimerText.color = Color.white;
            timerColor = 0;
        }
        if (timerColor != 1 && t.Seconds <= 9 && t.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 218, 0, 255);
            timerColor = 1;
        }
        if (timerColor != 2 && t.Seconds <= 5 && t.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 112, 0, 255);
            timerColor = 2;
        }
        if (timerColor != 3 && t.Seconds <= 2 && t.Minutes == 0)
        {
            matchTimerText.color = new Color32(255, 21, 0, 255);
            timerColor = 3;
        }
        // "00" rounds rather than truncates, so 9.6 shows "10" while already yellow, and 90 shows
        // "90".
        matchTimerText.text = string.Format("{0}", time.ToString("00"));
    }

    /// <summary>
    /// Opens pause only when neither popup is open and no pause is active, and closes it only when
    /// both pause flags are set. During the resume countdown isPause is false and isOpenPause still
    /// true, so Escape does nothing.
    /// </summary>
    public void HardWareBtn()
    {
        if (!continuePopup.activeSelf && !pausePopup.activeSelf && !isOpenPause)
        {
            SetPause(true);
            pausePopup.SetActive(true);
            isOpenPause = true;
            pauseBtn.gameObject.SetActive(false);
        }
        else if (isOpenPause && isPause)
        {
            SetPause(false);
            continuePopup.SetActive(false);
            pausePopup.SetActive(false);
        }
    }

    void BackMenu()
    {
        Preloader.Instance.LoadNewScene("Menu");
    }

    /// <summary>
    /// Ends the round. The timer is set back to full and a new StartMatchTimer is started at once,
    /// but it waits without ticking until a later TimerDT sets isTickTimer, so a continue starts
    /// with a full clock.
    /// </summary>
    public void GameOver()
    {
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.isScrollPlayerController = false;
        isTickTimer = false;
        isStartGame = false;
        matchTimerText.gameObject.SetActive(false);
        DOTween.Kill(45);
        matchTimerText.transform.localScale = Vector3.one;
        timer = GameManagers.instance.endlessTimeMatch;
        FormatTimeMatch(timer);
        if (timerCor != null) StopCoroutine(timerCor);
        timerCor = StartMatchTimer(GameManagers.instance.endlessTimeMatch, GameOver);
        StartCoroutine(timerCor);
        AkSoundEngine.PostEvent("GoalScoredByEnemy", gameObject);
        pauseBtn.gameObject.SetActive(false);
        timeSlider.value = timeSlider.maxValue;
        continuePopup.SetActive(true);
        sharePopup.SetActive(true);
        sharePanel.SetActive(true);
        StartCoroutine(TakeSS());
        buttons.SetActive(false);
        timeSlider.gameObject.SetActive(true);
        // The continue offer lasts 10 real seconds; when the slider empties, it and the ad
        // continue option are hidden.
        timeSlider.DOValue(0, 10).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() =>
        {
            timeSlider.gameObject.SetActive(false);
            continueADS.SetActive(false);
        });

        AkSoundEngine.PostEvent("TimerPause", gameObject);

        // On a first game over the buttons appear after 5 s, and EnableShare follows 5 s after
        // that. After an ad continue, the buttons, achievements and leaderboard come at once and
        // no continue is offered.
        if (!isResumeAfterADS)
            CustomInvoke.Invoke(this, SetEnableButtons, 5);

        if (isResumeAfterADS)
        {
            continueADS.SetActive(false);
            isResumeAfterADS = false;
            buttons.SetActive(true);
            sharePopup.SetActive(true);
            ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_1");
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_2", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_3", 1);
            if (countGoal >= 5)
            {
                ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_5");
                if (countGoal >= 10)
                {
                    ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_10");
                    if (countGoal >= 25)
                    {
                        ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_25");
                    }
                }
            }
            ServiceGooglePlay.Instance.ReportScoreLeaderboard("YOUR_HIGHEST_SCORE_LEADERBOARD_ID", countGoal);

        }
        else continueADS.SetActive(true);
        bestScoreImage.gameObject.SetActive(true);
        // The best score only rises, and the label says New Best only when this run beat the
        // stored value.
        if (MainRoot.Instance.userConfig.bestScore < _countGoal)
        {
            MainRoot.Instance.userConfig.bestScore = _countGoal;
            bestScoreText.text = LeanLocalization.GetTranslationText("New Best") + " " + MainRoot.Instance.userConfig.bestScore.ToString();
        }
        else
        {
            bestScoreText.text = LeanLocalization.GetTranslationText("Best") + " " + MainRoot.Instance.userConfig.bestScore.ToString();
        }
        StartCoroutine(SetResize());
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_SAVED_BALLS_ACHIEVEMENT_ID_1", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_SAVED_BALLS_ACHIEVEMENT_ID_2", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_SAVED_BALLS_ACHIEVEMENT_ID_3", 1);

        GameManagers.instance.ball.StopVelocityBall();
        if (GameManagers.instance != null && GameManagers.instance.ball != null)
        {
            GameManagers.instance.ball.StopAnimation();
        }
        ServiceFirebaseAnalytics.Instance.LogDefeatEndless(countGoal);
        ServiceGameAnalytics.Instance.LogDefeatEndless(countGoal);
    }

    /// <summary>
    /// After 0.1 s of scaled time, the badge is resized to the best-score text's width plus 40,
    /// keeping its height.
    /// </summary>
    IEnumerator SetResize()
    {
        yield return new WaitForSeconds(0.1f);
        bestScoreImage.GetComponent<RectTransform>().sizeDelta = new Vector2(bestScoreText.GetComponent<RectTransform>().sizeDelta.x + 40, bestScoreImage.GetComponent<RectTransform>().sizeDelta.y);

    }

    /// <summary>
    /// Continues the same run after an ad: the goal count is kept and the clock resets to full.
    /// CreateTeam gets _countGoal, so with zero goals it is CreateTeam(0) and also clears matchTime
    /// and adWatched.
    /// </summary>
    public void ResumeAfterADS()
    {
        isResumeAfterADS = true;
        isTickTimer = false;
        DOTween.Kill(45);
        matchTimerText.transform.localScale = Vector3.one;
        timer = GameManagers.instance.endlessTimeMatch;
        FormatTimeMatch(timer);
        if (timerCor != null) StopCoroutine(timerCor);
        timerCor = StartMatchTimer(GameManagers.instance.endlessTimeMatch, GameOver);
        matchTimerText.gameObject.SetActive(true);
        StartCoroutine(timerCor);
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        StartCoroutine(SetTimer());
        CreateTeam(_countGoal);
    }

    /// <summary>
    /// Rechecks isResumeAfterADS when it fires, so if the player started an ad continue within the
    /// 5 seconds, the buttons stay hidden.
    /// </summary>
    void SetEnableButtons()
    {
        if (!isResumeAfterADS)
        {
            buttons.SetActive(true);
            CustomInvoke.Invoke(this, EnableShare, 5);
        }
    }
    /// <summary>
    /// The interstitial is only offered if the buttons are showing and no rewarded ad was watched
    /// this run; achievements and the leaderboard score are reported either way.
    /// </summary>
    void EnableShare()
    {
        if (buttons.activeSelf && !adWatched)
        {
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
                ServiceIronSource.Instance.CallShowInterstitial();
        }
        ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_1");
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_2", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("YOUR_MATCHES_ACHIEVEMENT_ID_3", 1);
        if (countGoal >= 5)
        {
            ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_5");
            if (countGoal >= 10)
            {
                ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_10");
                if (countGoal >= 25)
                {
                    ServiceGooglePlay.Instance.UnlockAchievement("YOUR_MATCH_GOALS_ACHIEVEMENT_ID_25");
                }
            }
        }
        ServiceGooglePlay.Instance.ReportScoreLeaderboard("YOUR_HIGHEST_SCORE_LEADERBOARD_ID", countGoal);
    }

    public void SetCustomize()
    {
        MainRoot.Instance.isOpenCustomize = true;
        Preloader.Instance.LoadNewScene("Menu");
        FirebaseAnalytics.SetCurrentScreen("Customize", "Menu");
        Crashlytics.Log("quit_endless_to_customize");
    }
    public void ReturnMainMenu()
    {
        Preloader.Instance.LoadNewScene("Menu");
        FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        Crashlytics.Log("quit_endless_to_menu");
    }

    void ShowPopUp(string text)
    {
        popUp.Open(text);
    }

    /// <summary>
    /// With an ads rate above 0 a rewarded video is requested; a show call that returns false
    /// brings up the No Ads popup. With a rate of 0 or less, the continue is granted at once
    /// without an ad.
    /// </summary>
    public void WatchAd()
    {
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0)
        {
            if (ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
            {
                isResumeAfterADS = true;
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
    /// AdLoadedCallback and AdLoading switch between the watch button and the loading indicator;
    /// both null-check their fields.
    /// </summary>
    void AdLoadedCallback()
    {
        if (watchAdBtn != null)
        {
            watchAdBtn.gameObject.SetActive(true);
        }
        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }
    }
    void AdLoading()
    {
        if (watchAdBtn != null)
        {
            watchAdBtn.gameObject.SetActive(false);
        }
        if (adLoading != null)
        {
            adLoading.SetActive(true);
        }
    }
    /// <summary>
    /// Success hides the popup and resumes after 0.2 real seconds. Failure calls GameOver again,
    /// and since WatchAd already set isResumeAfterADS, that second call takes the final game-over
    /// path.
    /// </summary>
    void WatchAdCallback(bool success)
    {
        if (success)
        {
            adWatched = true;
            continuePopup.SetActive(false);
            StartCoroutine(ResumeAfterAdsCour());
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("continue_match");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("continue_match");
            Crashlytics.Log("rewarded_ads_watched_continue_match");
        }
        else
        {
            GameOver();
        }
    }

    IEnumerator ResumeAfterAdsCour()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        ResumeAfterADS();
    }

    /// <summary>
    /// Flips the stored flag, then applies the same alpha convention as Init and posts the matching
    /// play or stop event.
    /// </summary>
    public void SetEnableSound()
    {
        MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            AkSoundEngine.PostEvent("PlaySFX", gameObject);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            AkSoundEngine.PostEvent("StopSFX", gameObject);

        }
        Debug.Log("SOUND " + MainRoot.Instance.userConfig.isSound);
    }
    public void SetEnableMusic()
    {
        MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;
        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            AkSoundEngine.PostEvent("PlayMusic", gameObject);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            AkSoundEngine.PostEvent("StopMusic", gameObject);

        }
        Debug.Log("MUSIC " + MainRoot.Instance.userConfig.isMusic);
    }

    /// <summary>
    /// Looks for a preview sprite named like the player's current team, first among regular team
    /// previews and then among crazy ones; the image gets null if neither list has it.
    /// </summary>
    void PrepareScreenshot()
    {
        Sprite _preview = ServiceSprites.Instance.GetTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.currentPlayerTeam);

        if (_preview == null)
        {
            _preview = ServiceSprites.Instance.GetCrazyTeamColoredPreviews().Find(q => q.name == MainRoot.Instance.userConfig.currentPlayerTeam);
        }

        playerImg.sprite = _preview;
        scoreTxt.text = _countGoal.ToString();
    }

    public void ShareScreenshotWithText(string text)
    {
        PrepareScreenshot();
        StartCoroutine(TakeSSAndShare(text));
        ServiceFirebaseAnalytics.Instance.LogShareScore();
        ServiceGameAnalytics.Instance.LogShareScore();
        Crashlytics.Log("shared_score");
    }

    /// <summary>
    /// Waiting for end of frame lets the share panel render before ReadPixels. The capture is a
    /// Screen.width square centred vertically: on 1080x1920 the rect starts at y = 960 - 540 = 420.
    /// The old sprite and texture are destroyed first, because Unity does not free them when
    /// references are dropped.
    /// </summary>
    IEnumerator TakeSS()
    {
        PrepareScreenshot();
        sharePanel.SetActive(true);
        yield return new WaitForEndOfFrame();
        Destroy(sharePreviewSprite);
        Destroy(screenshot);
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100);
        sharePreviewImg.sprite = sharePreviewSprite;
        // Shrinks the panel to 0.29 and moves it up 120 over 0.5 unscaled seconds, then hides it
        // and restores its position and scale for the next capture.
        sharePanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        sharePanel.transform.DOLocalMoveY(120, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() =>
        {
            sharePanel.SetActive(false);
            sharePanel.transform.localPosition = Vector3.zero;
            sharePanel.transform.localScale = Vector3.one;
        });
    }

    /// <summary>
    /// Reuses TakeSS's capture when there is one, otherwise takes the same square now. The PNG goes
    /// to a fixed file name in the temporary cache, so each share overwrites the last, and a null
    /// or empty text falls back to the localized default.
    /// </summary>
    IEnumerator TakeSSAndShare(string text)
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
        new NativeShare().AddFile(filePath).SetSubject("Scroll Soccer").SetText(string.IsNullOrEmpty(text) ? LeanLocalization.GetTranslationText("ShareDefault") : text).Share();
    }

    /// <summary>
    /// ToAchievements and ToLeaderboard open Unity's Social UI only for an authenticated local
    /// user, otherwise show the login popup; either way they play the button sound.
    /// </summary>
    public void ToAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"));
        }
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    public void ToLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("GooglePlayLogin"));
        }
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }
}
