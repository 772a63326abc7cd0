/*
 * Runs one world-cup match. It restores a half-played match from the saved fields in userConfig,
 * or starts a fresh one, then spawns the enemy bot formation and plays rounds. Each round runs a
 * 3-2-1 countdown followed by a countdown timer. Goals arrive through the static delegates, which
 * other scripts invoke: each goal stops play, rebuilds the enemy team and starts the next round
 * from the remaining time. When the timer runs out, EndMatch picks victory, draw or defeat. On
 * stages above 2, a draw leads to a 20-second golden-ball round and then to an additive penalty
 * shoot-out scene. End screens offer a continue by rewarded video or by coins, and a square
 * screenshot that can be shared. Live state is copied into userConfig save fields, so leaving the
 * match or losing focus can resume it later.
 */
using Firebase.Analytics;
using Lean.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene component that owns the match flow, the match HUD and the end-of-match popups; it reads
/// and writes the shared MainRoot userConfig and drives GameManagers.instance for the ball, camera
/// and bots.
/// </summary>
public class WCManager : MonoBehaviour
{
    /// <summary>
    /// Coin balance label; SetScore rewrites it from userConfig after every change to softCurrency.
    /// </summary>
    [Header("---Game GUI---")]
    [SerializeField] private TextMeshProUGUI softCurrency;
    /// <summary>
    /// Remaining match seconds shown as two digits; FormatTimeMatch sets its text and colour and
    /// starts its pulsing tween.
    /// </summary>
    [SerializeField] private TextMeshProUGUI matchTimerText;
    [SerializeField] private TextMeshProUGUI scoreGoalText;
    /// <summary>
    /// The three countdown digits that TimerDT animates in the order 3, 2, 1 before each round.
    /// </summary>
    [SerializeField] private TextMeshProUGUI timerText1;
    [SerializeField] private TextMeshProUGUI timerText2;
    [SerializeField] private TextMeshProUGUI timerText3;
    /// <summary>
    /// Three layered copies of the goal banner; TextAnimationStaticGoal pops them in turn to
    /// different final opacities.
    /// </summary>
    [SerializeField] private TextMeshProUGUI goalStaticText0;
    [SerializeField] private TextMeshProUGUI goalStaticText1;
    [SerializeField] private TextMeshProUGUI goalStaticText2;
    /// <summary>
    /// Small coin popup shown by ScoreGoalDT after a player goal.
    /// </summary>
    [SerializeField] private TextMeshProUGUI goalCoinText;
    [SerializeField] private TextMeshProUGUI titleEndMatch;
    [SerializeField] private GameObject backgroundStaticGoal;
    [SerializeField] private Image playerFlag;
    [SerializeField] private Image enemyFlag;
    /// <summary>
    /// Plays the podium animation for place 1, 2 or 3 at the end of stage 6.
    /// </summary>
    [SerializeField] private WCWinAnimation winAnimation;
    /// <summary>
    /// Shares the champion screenshot that TakeChampSS captured last.
    /// </summary>
    [SerializeField] private Button shareChBtn;

    [Header("---Pause Popup---")]
    [SerializeField] private GameObject pausePopup;
    [SerializeField] private Button pauseBtn;
    [SerializeField] private Button resumeBtn;
    [SerializeField] private Button backBtnPause;

    [Header("---End Match Popup---")]
    [SerializeField] private GameObject endMatchPopup;
    /// <summary>
    /// Holds the continue offer (ad button and countdown slider) on the draw and defeat screens.
    /// </summary>
    [SerializeField] private GameObject continueADS;
    [SerializeField] private GameObject buttons;
    [SerializeField] private GameObject sharePopup;
    /// <summary>
    /// Countdown bar for the continue offer: EndMatch fills it, and Draw and Defeat drain it to 0
    /// over 10 real seconds.
    /// </summary>
    [SerializeField] private Slider timeSlider;
    [SerializeField] private Button backBtn;
    [SerializeField] private Button playADS;
    [SerializeField] private Button playForCoins;
    [SerializeField] private GameObject adLoading;
    [SerializeField] private GameObject backgroundVictory;
    [SerializeField] private GameObject backgroundEndMatch;
    /// <summary>
    /// Shown on the ad button in place of its normal image when ads are removed or the stored ad
    /// rate is 0, since the continue is then free.
    /// </summary>
    [SerializeField] private Sprite replaySpr;
    [SerializeField] private Button backMenu;
    [SerializeField] private Button shareBtn;
    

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
    /// <summary>
    /// Built from the screenshot texture in TakeSS, and destroyed there before each rebuild so that
    /// old sprites do not pile up.
    /// </summary>
    private Sprite sharePreviewSprite;

    [SerializeField] private GameObject shareChPanel;
    [SerializeField] private Image player1ChImg;
    [SerializeField] private Image flag1ChImg;
    [SerializeField] private TextMeshProUGUI team1ChTxt;
    [SerializeField] private Image sharePreviewChImg;
    [SerializeField] private Image sharePreviewChBorderImg;
    [SerializeField] private Image placeImg;
    /// <summary>
    /// Preview sprite of the champion screenshot, made in TakeChampSS.
    /// </summary>
    private Sprite sharePreviewSpriteCh;
    /// <summary>
    /// Indexed with place - 1, so places 1 to 3 need at least three entries.
    /// </summary>
    [SerializeField] private Sprite[] placesSprites;
    [SerializeField] private TextMeshProUGUI placeChTxt;

    /// <summary>
    /// Layered end-of-match titles, animated the same way as the goal banner by TextAnimation.
    /// </summary>
    [SerializeField] private TextMeshProUGUI title0;
    [SerializeField] private TextMeshProUGUI title1;
    [SerializeField] private TextMeshProUGUI title2;

    [SerializeField] private PopUpUI popUp;

    [Header("---Golden Ball Popup---")]
    [SerializeField] private GameObject goldenBallPopup;

    [Header("---SOUND---")]
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button musicBtn;

    [Header("GamePlay")]
    private bool isStartGame;
    /// <summary>
    /// isPause marks time as frozen by the pause popup; isOpenPause stays set until a frame after
    /// play resumes, and HardWareBtn reads both.
    /// </summary>
    private bool isPause;
    private bool isOpenPause;
    /// <summary>
    /// While false, StartMatchTimer keeps looping without lowering the time, which freezes the
    /// clock during goal celebrations.
    /// </summary>
    private bool isTickTimer;
    /// <summary>
    /// Length of a full period in seconds. A saved time equal to it also means "start fresh" to
    /// Init.
    /// </summary>
    [SerializeField] private int startTimerMatch = 60;
    /// <summary>
    /// Set from stage 3 onward. A draw then leads to a golden-ball round and a shoot-out instead of
    /// the continue offer.
    /// </summary>
    private bool isGoldenBall;
    /// <summary>
    /// Set once the golden-ball round has started; a second draw while it is set goes to the
    /// shoot-out.
    /// </summary>
    private bool isLastRound;
    /// <summary>
    /// Static, and set once a continue has been used; Draw and Defeat then hide the ad offer and
    /// the countdown slider.
    /// </summary>
    private static bool isWatchADS;

    /// <summary>
    /// Start value for the next StartMatchTimer run; NextRound copies the live remaining time into
    /// it after each goal.
    /// </summary>
    public float timerMatch;
    /// <summary>
    /// Backing fields for the score; the goal handlers and WatchADS change them directly rather
    /// than through the properties.
    /// </summary>
    private int _scorePlayer;
    private int _scoreEnemy;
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

    /// <summary>
    /// Static hooks, so any script can fire them without a reference to this object:
    /// ScoreGoalPlayer and ScoreGoalEnemy are bound to the goal handlers in OnEnable,
    /// StartRoundGame fires when a countdown ends, and NextRoundGame fires before a new round is
    /// set up.
    /// </summary>
    public delegate void GoalPlayer();
    public static GoalPlayer ScoreGoalPlayer;
    public delegate void GoalEnemy();
    public static GoalEnemy ScoreGoalEnemy;
    public delegate void StartRoundLoad();
    public static StartRoundLoad StartRoundGame;
    public delegate void NextRoundLoad();
    public static NextRoundLoad NextRoundGame;

    /// <summary>
    /// Scaled play time summed in Update; it stops growing while Time.timeScale is 0 and is reset
    /// in the goal handlers after 60 s.
    /// </summary>
    private float matchTime;

    /// <summary>
    /// Parent of every spawned bot, so that DestroyTeam can remove the whole formation with one
    /// Destroy.
    /// </summary>
    private GameObject enemyContainer;

    /// <summary>
    /// Set after the first group-stage save. Later saves then revert the earlier result first
    /// instead of adding a second one.
    /// </summary>
    private bool dataWasSavedBefore = false;
    /// <summary>
    /// Penalty scores from the shoot-out scene; SaveDataMatch passes them to the play-off game
    /// record.
    /// </summary>
    private int shootOutScorePlayer = 0;
    private int shootOutScoreEnemy = 0;
    /// <summary>
    /// Live remaining time, written every frame by StartMatchTimer; it is used for the save fields
    /// and as the start time after a goal.
    /// </summary>
    private float timerMatchTick;
    /// <summary>
    /// Handle to the running StartMatchTimer, so that NextRound can stop it before starting another
    /// one.
    /// </summary>
    private Coroutine matchTimerCoroutine;
    /// <summary>
    /// Most recent delayed sequence on an end screen; the continue buttons kill it so that its
    /// callback cannot reopen the end UI.
    /// </summary>
    private Sequence tweenDelay;
    /// <summary>
    /// Set by EndMatch and cleared when the next countdown finishes; while it is set,
    /// OnApplicationFocus does not overwrite the saved fields.
    /// </summary>
    private bool isNoSave;
    /// <summary>
    /// Makes the coin continue replace the ad offer at most once after a defeat.
    /// </summary>
    private bool secondChance;
    /// <summary>
    /// Records that the final-seconds pulse tween has started, so FormatTimeMatch starts it only
    /// once per run of the clock.
    /// </summary>
    private bool isPulse;
    /// <summary>
    /// Current timer colour step: 0 white, 1 yellow, 2 orange, 3 red. Colours are only assigned
    /// when the step changes.
    /// </summary>
    private int timerColor;
    /// <summary>
    /// Last captured frame; TakeSS and TakeChampSS replace it, and the share coroutines encode it
    /// to PNG.
    /// </summary>
    [SerializeField] private Texture2D screenshot;
    /// <summary>
    /// Handles to the shrink-and-move tweens of both share panels, so that StopSSTweens can cancel
    /// them.
    /// </summary>
    private Tweener ssScaleTween;
    private Tweener ssYTween;
    private Tweener ssChScaleTween;
    private Tweener ssChYTween;

    /// <summary>
    /// Sets the game mode in Awake, which runs before any Start in the scene, so that other
    /// components read WC from their own Start.
    /// </summary>
    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.WC;
    }

    /// <summary>
    /// Sets up the match, then shows the loading indicator in place of the ad button when no
    /// rewarded video is ready and ads are still enabled.
    /// </summary>
    void Start()
    {
        Init();

        if (!ServiceIronSource.Instance.CheckRewardBasedVideo() && PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Chooses between resuming and a fresh match, spawns the team and starts the first countdown
    /// unless the saved state is already finished. It then binds every button and the sound toggles
    /// and sets the flags. The listeners are removed again in OnDisable.
    /// </summary>
    void Init()
    {
        // The continue flag is static and would otherwise carry over from the previous match; the
        // resume branch below can restore it.
        isWatchADS = false;

        // Stages 3 and up use the golden-ball rules for draws.
        if (MainRoot.Instance.userConfig.wcStage > 2)
        {
            isGoldenBall = true;
        }
        // Default before the save check, so a fresh start and the restored branch both begin from
        // a defined time.
        timerMatch = startTimerMatch;
        // Resumes when the saved time, truncated to int, is neither 0 nor a full period, or when
        // the last-round flag was saved. For example, a saved 37.4 becomes 37 and is restored. A
        // saved 60 (written by BackMenu or the result handlers) starts fresh. A saved 0 with the
        // last-round flag (written by StartShootOut) is restored and then ends at once below.
        if ((int)MainRoot.Instance.userConfig.saveTimeWC != 0 && (int)MainRoot.Instance.userConfig.saveTimeWC != startTimerMatch || MainRoot.Instance.userConfig.isSaveLastRoundWC)
        {            
            timerMatch = MainRoot.Instance.userConfig.saveTimeWC;
            scorePlayer = MainRoot.Instance.userConfig.saveScorePlayerWC;
            scoreEnemy = MainRoot.Instance.userConfig.saveScoreEnemyWC;
            isWatchADS = MainRoot.Instance.userConfig.isSaveWatchADSWC;
            isLastRound = MainRoot.Instance.userConfig.isSaveLastRoundWC;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
        }
        else if ((int)MainRoot.Instance.userConfig.saveTimeWC == 0 || (int)MainRoot.Instance.userConfig.saveTimeWC == startTimerMatch)
        {
            // Fresh-match branch: it zeroes the state and logs a match start. The logged index is
            // complexity * 7 + stage, so complexity 1 at stage 3 logs 10.
            timerMatch = startTimerMatch;
            scorePlayer = 0;
            scoreEnemy = 0;            
            isWatchADS = false;
            isLastRound = false;
            scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
            FormatTimeMatch(timerMatch);
            ServiceFirebaseAnalytics.Instance.LogStartWCMatch(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + MainRoot.Instance.userConfig.wcStage);
            ServiceGameAnalytics.Instance.LogStartWCMatch(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + MainRoot.Instance.userConfig.wcStage);
        }
        // The live tick starts equal to the start time, so a save made before the clock first runs
        // still holds the right value.
        timerMatchTick = timerMatch;

        // Reached after StartShootOut saved time 0 with a tie. EndMatch then routes through Draw
        // straight back into the shoot-out instead of replaying regular time.
        if (isLastRound && timerMatch <= 0 && scorePlayer == scoreEnemy)
        {
            EndMatch();
        }
        else
        {          
            // Group stages (below 3) size the formation by the enemy team's own complexity from
            // XML; play-off stages use LevelConfig's mapping of the stage. The goal handlers and
            // both continue buttons repeat the same choice.
            int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
            if (MainRoot.Instance.userConfig.wcStage < 3)
            {                
                CreateTeam(complexity);
            }
            else
            {
                CreateTeam(LevelConfig());
            }

            // The first round starts through the same countdown that every later round uses.
            StartCoroutine(SetTimer());
        }


        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
        FormatTimeMatch(timerMatch);

        #region Btn
        // Opening the pause popup hides the pause button, so the two cannot be shown together;
        // resuming swaps them back.
        pauseBtn.onClick.AddListener(() => {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            pausePopup.SetActive(true);
            pauseBtn.gameObject.SetActive(false);
            SetPause(true);
        });

        resumeBtn.onClick.AddListener(() => {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            pauseBtn.gameObject.SetActive(true);
            pausePopup.SetActive(false);
            SetPause(false);
        });

        // Continue by rewarded video. If the match had gone to a shoot-out, the additive ShootOut
        // scene is unloaded first. Then the main-match view comes back: a fresh team, the HUD, the
        // ball and the camera following again at the origin. The shoot-out scores are cleared so
        // that they do not reach the next SaveDataMatch.
        playADS.onClick.AddListener(() => {
            if (SceneManager.GetSceneByName("ShootOut").isLoaded)
            {
                shootOutScoreEnemy = 0;
                shootOutScorePlayer = 0;
                int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
                if (MainRoot.Instance.userConfig.wcStage < 3)
                {
                    CreateTeam(complexity);
                }
                else
                {
                    CreateTeam(LevelConfig());
                }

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
            }
            // The timer label is hidden on end screens and during the shoot-out, so it is shown
            // again before play returns.
            matchTimerText.gameObject.SetActive(true);
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            // With a positive ad rate a video must be shown, and WatchAdCallback only resumes play
            // if it reports success. With rate 0 the same UI reset runs and the callback is called
            // directly with true.
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 0)
            {
                // When the service cannot show a video the popup says so, and the end screen stays
                // as it is.
                if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
                {
                    ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
                }
                else
                {
                    // Killing the pending end-screen sequence stops its delayed callback from
                    // showing the buttons again after the popups are closed here.
                    tweenDelay.Kill();
                    if (GameManagers.instance != null && GameManagers.instance.ball != null)
                    {
                        GameManagers.instance.ball.StopAnimation();
                    }
                    GameManagers.instance.ball.StopVelocityBall();
                    // Clearing the last-round flag lets the continued match go through the
                    // golden-ball round again if it ends level.
                    isLastRound = false;
                    if (MainRoot.Instance.userConfig.wcStage > 2)
                    {
                        isGoldenBall = true;
                    }
                    buttons.SetActive(false);
                    continueADS.SetActive(false);
                    endMatchPopup.SetActive(false);
                    sharePopup.SetActive(false);
                    // Marks the continue as used, so the next draw or defeat screen does not offer
                    // another one.
                    isWatchADS = true;
                    FormatTimeMatch(timerMatch);
                    // Time is unfrozen here, but the scores and the clock are only reset 0.2 s
                    // later, by WatchADS through ResumeAfterAdsCour.
                    Time.timeScale = 1;
                }
            }
            else
            {
                tweenDelay.Kill();
                if (GameManagers.instance != null && GameManagers.instance.ball != null)
                {
                    GameManagers.instance.ball.StopAnimation();
                }
                GameManagers.instance.ball.StopVelocityBall();
                isLastRound = false;
                if (MainRoot.Instance.userConfig.wcStage > 2)
                {
                    isGoldenBall = true;
                }
                buttons.SetActive(false);
                continueADS.SetActive(false);
                endMatchPopup.SetActive(false);
                sharePopup.SetActive(false);
                isWatchADS = true;
                FormatTimeMatch(timerMatch);
                Time.timeScale = 1;
                // The callback is invoked directly because no video is shown when the ad rate is
                // 0.
                WatchAdCallback(true);
            }

        });

        // Continue for 200 coins, with the same shoot-out teardown as the ad button. It needs at
        // least 200 coins; otherwise only the "NoMoney" popup appears. It then starts the resume
        // directly and does not reset the save fields the way WatchAdCallback does.
        playForCoins.onClick.AddListener(() => {
            if (SceneManager.GetSceneByName("ShootOut").isLoaded)
            {
                int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
                shootOutScoreEnemy = 0;
                shootOutScorePlayer = 0;
                if (MainRoot.Instance.userConfig.wcStage < 3)
                {
                    CreateTeam(complexity);
                }
                else
                {
                    CreateTeam(LevelConfig());
                }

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
                // Clears the penalty flag, so the next share image shows only the regular scores.
                penalties = false;
            }
            matchTimerText.gameObject.SetActive(true);
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            if (MainRoot.Instance.userConfig.softCurrency < 200)
            {
                ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            }
            else
            {
                StartCoroutine(ResumeAfterAdsCour());
                // The coins are deducted first, and SetScore then refreshes the coin label from
                // the new balance.
                MainRoot.Instance.userConfig.softCurrency -= 200;
                SetScore();
                tweenDelay.Kill();
                if (GameManagers.instance != null && GameManagers.instance.ball != null)
                {
                    GameManagers.instance.ball.StopAnimation();
                    GameManagers.instance.ball.StopVelocityBall();
                }
                isLastRound = false;
                if (MainRoot.Instance.userConfig.wcStage > 2)
                {
                    isGoldenBall = true;
                }
                buttons.SetActive(false);
                continueADS.SetActive(false);
                endMatchPopup.SetActive(false);
                sharePopup.SetActive(false);
                isWatchADS = true;
                FormatTimeMatch(timerMatch);
                Time.timeScale = 1;
                // Hides the coin button after use, so it is offered once.
                playForCoins.gameObject.SetActive(false);
                ServiceFirebaseAnalytics.Instance.LogSoftCurrencyRematch();
                ServiceGameAnalytics.Instance.LogSoftCurrencyRematch();
            }

        });


        backMenu.onClick.AddListener(BackMenu);
        backBtnPause.onClick.AddListener(BackMenuPause);
        // Shares the result screenshot, capturing one first if none exists yet.
        shareBtn.onClick.AddListener(() =>
        {
            StartCoroutine(TakeSSAndShare());
            ServiceFirebaseAnalytics.Instance.LogShareScore();
            ServiceGameAnalytics.Instance.LogShareScore();
        });

        // Shows the champion panel again and shares the texture last captured by TakeChampSS.
        shareChBtn.onClick.AddListener(() =>
        {
            shareChPanel.SetActive(true);
            StartCoroutine(TakeChSSAndShare());
            ServiceFirebaseAnalytics.Instance.LogShareScore();
            ServiceGameAnalytics.Instance.LogShareScore();
        });

        // The toggle buttons show the stored setting by opacity: fully opaque when on, half
        // transparent when off.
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
        soundBtn.onClick.AddListener(SetEnableSound);
        musicBtn.onClick.AddListener(SetEnableMusic);

        #endregion

        playerFlag.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcPlayerTeamId);
        enemyFlag.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcEnemyTeamId);

        // Ads are off, so the continue is free and the button shows the replay sprite instead of
        // the video icon.
        if (PlayerPrefs.GetInt("ads_removed", 0) == 1 || PlayerPrefs.GetInt("ads_rate", 1) == 0)
        {
            playADS.image.sprite = replaySpr;
        }
    }
    
    /// <summary>
    /// Sums scaled play time and routes the Escape key: during live play it toggles the pause
    /// popup; on the final share screen it leaves for the menu.
    /// </summary>
    void Update()
    {
        matchTime += Time.deltaTime;
        // Escape is read as the hardware back key here.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isStartGame && !endMatchPopup.activeSelf)
            {
                HardWareBtn();
            }

            // Unlike BackMenu, this exit neither resets the saved match fields nor calls
            // SaveDataMatch before loading the menu scene.
            if (sharePopup.activeSelf && backgroundEndMatch.activeSelf)
            {
                Preloader.Instance.LoadNewScene("Menu", 2);
                FirebaseAnalytics.SetCurrentScreen("Menu", "Menu");
                Fabric.Crashlytics.Crashlytics.Log("quit_wc_match_to_menu");
            }
        }
    }

    /// <summary>
    /// Subscribes to the static goal hooks, the shoot-out finish event and the ad-availability
    /// callbacks. OnDisable removes each of them, so a destroyed manager is not called after a
    /// scene change.
    /// </summary>
    private void OnEnable()
    {
        ScoreGoalPlayer += SetPlayerGoal;
        ScoreGoalEnemy += SetEnemyGoal;
        ShootOutManager.Finish += ShootOutOver;
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Removes the button listeners added in Init and the handlers added in OnEnable.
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
        ShootOutManager.Finish -= ShootOutOver;
        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    /// <summary>
    /// Replaces the enemy formation for the given config: one prefab per spawn point in listPoints.
    /// Points listed in numbers get the type-20 prefab, and the rest get a type key drawn from the
    /// config. Each child carrying a Bot component is renamed Enemy0, Enemy1 and so on, and added
    /// to listBots.
    /// </summary>
    public void CreateTeam(int config)
    {
        // Clears the previous formation and the shared bot list first; without this, every goal
        // would add a second set of bots.
        DestroyTeam();
        // Asks the config how many spawn points get the type-20 prefab; that count decides how
        // their positions are picked.
        int countZeroBot = ServiceXML.Instance.WCCountZeroBot(config, "20");
        List<int> numbers = new List<int>();
        // A count of 3 gets an alternating pattern instead of random positions. The start is 0 or
        // 1, stepping by 2 below 6, which gives {0, 2, 4} or {1, 3, 5}.
        if (countZeroBot == 3)
        {
            for (int i = UnityEngine.Random.Range(0, 2); i < 6; i += 2)
            {
                numbers.Add(i);
            }
        }
        else
        {
            numbers = CSRandom.GetRandomNumbers(countZeroBot, 7);
        }
        enemyContainer = new GameObject("EnemyContrainer");
        int EnemyID = 0;
        for (int i = 0; i < GameManagers.instance.listPoints.Count; i++)
        {
            var dic = ServiceXML.Instance.WCGetCongfig(config);
            // FindIndex returns -1 when this spawn point was not picked for the type-20 prefab.
            var idx = numbers.FindIndex(t => t == i);
            string key = string.Empty;
            GameObject prefab = null;
            if (idx == -1)
            {
                // Unpicked points draw a prefab type key from the config dictionary through
                // TakeOne, passing "20".
                key = dic.From().TakeOne("20");
                prefab = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType" + key);
            }
            else
            {
                prefab = ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType20");
            }
            // The bot is spawned at its point with no rotation; the Bot components sit on the
            // prefab's children.
            GameObject bot = Instantiate(prefab, GameManagers.instance.listPoints[i].position, Quaternion.identity);
            for (int j = 0; j < bot.transform.childCount; j++)
            {
                if (bot.transform.GetChild(j).GetComponent<Bot>() != null)
                {
                    bot.transform.GetChild(j).gameObject.name = "Enemy" + EnemyID;
                    GameManagers.instance.listBots.Add(bot.transform.GetChild(j).gameObject);
                    EnemyID++;
                }
            }
            enemyContainer.transform.SetParent(GameManagers.instance.dynamicObjectContainer);
            bot.transform.SetParent(enemyContainer.transform);
        }
        // Reverses listBots, so the bots spawned last come first.
        GameManagers.instance.listBots.Reverse();
        // Resets the pass counter and the collision counter and returns the ball and the camera to
        // the centre, so that the new formation starts a clean round.
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
        // The sorting-layer change is delayed; see EnableEnemy.
        StartCoroutine(EnableEnemy());
    }

    /// <summary>
    /// Maps play-off stages to the formation config: stage 3 gives 0 and stage 7 gives 4 (stage 5
    /// gives 2). Any other stage gives 0.
    /// </summary>
    private int LevelConfig()
    {
        int result = 0;
        switch (MainRoot.Instance.userConfig.wcStage)
        {
            case 3:
                result = 0;
                break;
            case 4:
                result = 1;
                break;
            case 5:
                result = 2;
                break;
            case 6:
                result = 3;
                break;
            case 7:
                result = 4;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Destroying the container removes every bot under it. Unity runs the Destroy at the end of
    /// the frame, but listBots is cleared at once, so the bots spawned next are not mixed with the
    /// old ones.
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
    /// Picks a random team id. A coin flip chooses the userConfig world-cup list or the XML
    /// crazy-team list, then an entry is drawn from it.
    /// </summary>
    string RandomIDEnemyTeam()
    {
        int typeTeam = UnityEngine.Random.Range(0, 2);
        string randomID = string.Empty;
        if (typeTeam == 0)
        {
            // When the nePlayerTeamId team is found in the chosen list, its index is passed as the
            // exclusion to CSRandom.RandomNumber.
            var teamIdx = MainRoot.Instance.userConfig.wcTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.nePlayerTeamId);
            if (teamIdx != -1)
            {
                randomID = MainRoot.Instance.userConfig.wcTeams[CSRandom.RandomNumber(0, MainRoot.Instance.userConfig.wcTeams.Count - 1, new int[]{teamIdx})].id;
            }
            else
            {
                randomID = MainRoot.Instance.userConfig.wcTeams[UnityEngine.Random.Range(0, MainRoot.Instance.userConfig.wcTeams.Count - 1)].id;
            }
        }
        else
        {
            var teamIdx = ServiceXML.Instance.crazyTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.nePlayerTeamId);
            if (teamIdx != -1)
            {
                randomID = ServiceXML.Instance.crazyTeams[CSRandom.RandomNumber(0, ServiceXML.Instance.crazyTeams.Count - 1, new int[]{teamIdx})].id;
            }
            else
            {
                randomID = ServiceXML.Instance.crazyTeams[UnityEngine.Random.Range(0, ServiceXML.Instance.crazyTeams.Count - 1)].id;
            }
            
        }
        return randomID;       
    }

    /// <summary>
    /// Handles a goal by the enemy. It freezes the ball and all tweens, stops the clock, raises the
    /// enemy score and shows the banner. It also rebuilds the formation at once, so the new team is
    /// in place while NextRound waits.
    /// </summary>
    void SetEnemyGoal()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.IsKinematic(true);
        // KillAll also removes the timer pulse (id 45) and any pending end-screen sequence;
        // TimerDT starts the pulse again after the countdown if 10 s or less remain.
        DOTween.KillAll();

        // Stops the timer without ending its coroutine; NextRound stops and replaces it two
        // seconds later.
        isTickTimer = false;
        _scoreEnemy++;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", gameObject);
        pauseBtn.gameObject.SetActive(false);

        // NextRound waits on real time, so it runs on even while the banner plays.
        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("GoalEnemy")));
        // Advances the achievement counters tied to conceding.
        int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
        if (MainRoot.Instance.userConfig.wcStage < 3)
        {
            CreateTeam(complexity);
        }
        else
        {
            CreateTeam(LevelConfig());
        }
        #region Achievements
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_1", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_2", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_3", 1);
        #endregion


        if (MainRoot.Instance.userConfig.wcStage > 3 && matchTime > 60)
        {
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
            {
            }
            matchTime = 0;
        }
    }

    /// <summary>
    /// Handles a player goal. It runs the same freeze and round restart as SetEnemyGoal, and also
    /// pays 3 coins, refreshes the coin label, shows the coin popup and logs the earning.
    /// </summary>
    void SetPlayerGoal()
    {
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.ball.StopVelocityBall();
        // Marks the goal as scored by the player in the shared manager.
        GameManagers.instance.IsPlayerGoal = true;
        isTickTimer = false;
        _scorePlayer++;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        isStartGame = false;
        AkSoundEngine.PostEvent("GoalScored", gameObject);
        // Every player goal is worth 3 coins; the analytics calls below log the same amount.
        MainRoot.Instance.userConfig.softCurrency += 3;
        AkSoundEngine.PostEvent("Coin", gameObject);
        SetScore();
        pauseBtn.gameObject.SetActive(false);
        ScoreGoalDT();
        StartCoroutine(NextRound());
        StartCoroutine(TextAnimationStaticGoal(LeanLocalization.GetTranslationText("Goal")));
        ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("wc_goals", 3);
        ServiceGameAnalytics.Instance.LogEarnSoftCurrency("wc_goals", 3);
        int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
        if (MainRoot.Instance.userConfig.wcStage < 3)
        {
            CreateTeam(complexity);
        }
        else
        {
            CreateTeam(LevelConfig());
        }


        #region Achievements
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_4", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_5", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_6", 1);
        #endregion

        if (MainRoot.Instance.userConfig.wcStage > 2 && matchTime > 60)
        {
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
            {
            }
            matchTime = 0;
        }
    }

    /// <summary>
    /// Restarts play two real seconds after a goal. It fires NextRoundGame, re-centres the ball and
    /// the camera, replaces the timer coroutine and hides the goal banner.
    /// </summary>
    IEnumerator NextRound()
    {
        if (GameManagers.instance != null && GameManagers.instance.ball != null)
        {
            GameManagers.instance.ball.StopAnimation();
        }

        // Real-time wait, so the delay holds even if the time scale is 0.
        yield return new WaitForSecondsRealtime(2f);

        if (NextRoundGame != null)
        {
            NextRoundGame();
        }
        matchTimerText.gameObject.SetActive(true);
        GameManagers.instance.ball.transform.position = Vector2.zero;
        GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);

        // The old timer coroutine is only paused (isTickTimer is false). Left running, it would
        // count down again next to the new one once SetTimer set the flag, and each would call
        // EndMatch.
        StopCoroutine(matchTimerCoroutine);
        // The next round continues from the remaining time: a goal at 41.7 s left starts the new
        // timer at 41.7.
        timerMatch = timerMatchTick;
        StartCoroutine(SetTimer());
        backgroundStaticGoal.SetActive(false);
        goalStaticText0.gameObject.SetActive(false);
        goalStaticText1.gameObject.SetActive(false);
        goalStaticText2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies a continue. Both scores return to 0, the pulse is allowed again and killed, the
    /// round hooks fire, and a new countdown starts. EndMatch had already reset timerMatch to the
    /// full period, so the continued match runs a full period.
    /// </summary>
    void WatchADS()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
        _scorePlayer = 0;
        _scoreEnemy = 0;
        isPulse = false;
        scoreGoalText.text = _scorePlayer + ":" + _scoreEnemy;
        GameManagers.instance.ball.StopVelocityBall();
        matchTimerText.gameObject.SetActive(true);
        // Kills the final-seconds pulse by its tween id, since a full period follows.
        DOTween.Kill(45);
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
    /// Leaves an ended match for the table. The save fields are reset to fresh-match values, so the
    /// next Init starts over; the current score is recorded with SaveDataMatch. The time scale is
    /// restored because the end screen froze it.
    /// </summary>
    void BackMenu()
    {
        MainRoot.Instance.userConfig.saveTimeWC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Time.timeScale = 1;
        SaveDataMatch();

        Preloader.Instance.LoadNewScene("Table", 2);
        FirebaseAnalytics.SetCurrentScreen("Table", "Table");
        Fabric.Crashlytics.Crashlytics.Log("back_to_wc_table");
    }

    /// <summary>
    /// Leaves a paused match for the menu and stores the live state for Init to resume. For
    /// example, 23.9 s left is saved and later restored as a whole-number check of 23.
    /// </summary>
    void BackMenuPause()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        MainRoot.Instance.userConfig.saveTimeWC = timerMatchTick;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = scoreEnemy;
        MainRoot.Instance.userConfig.saveScorePlayerWC = scorePlayer;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = isWatchADS;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = isLastRound;
        Time.timeScale = 1;
        Preloader.Instance.LoadNewScene("Menu", 2);
        FirebaseAnalytics.SetCurrentScreen("Menu", "Menu");
        Fabric.Crashlytics.Crashlytics.Log("quit_wc_match_to_menu");
    }

    /// <summary>
    /// Unity calls this when focus is both gained and lost; each call copies the live state into
    /// the save fields unless a result screen is active (isNoSave).
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!isNoSave)
        {
            MainRoot.Instance.userConfig.saveTimeWC = timerMatchTick;
            MainRoot.Instance.userConfig.saveScoreEnemyWC = scoreEnemy;
            MainRoot.Instance.userConfig.saveScorePlayerWC = scorePlayer;
            MainRoot.Instance.userConfig.isSaveWatchADSWC = isWatchADS;
            MainRoot.Instance.userConfig.isSaveLastRoundWC = isLastRound;
        }
    }

    /// <summary>
    /// Writes the current score into the tournament data. Group stages update both team records,
    /// and play-off stages update the stage's game, with each score placed on the matching team's
    /// side.
    /// </summary>
    void SaveDataMatch()
    {
        if (MainRoot.Instance.userConfig.wcStage < 3)
        {
            Team playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
            Team enemyTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcEnemyTeamId);

            // A match can be saved more than once, for example at the result and again after a
            // continue. The earlier result is reverted first, so the team tables count the match
            // once.
            if (dataWasSavedBefore == true)
            {
                playerTeam.RevertPrevious();
                enemyTeam.RevertPrevious();
            }
            // Each team gets its own goals first and the other team's goals second.
            playerTeam.SetResult(_scorePlayer, _scoreEnemy);
            enemyTeam.SetResult(_scoreEnemy, _scorePlayer);
            dataWasSavedBefore = true;
            MainRoot.Instance.userConfig.wcIsMatchFinished = true;
        }
        else
        {
            // Finds the play-off game of the current stage that includes the player's team on
            // either side.
            Game game = MainRoot.Instance.userConfig.wcPlayOffGames.Find(g => g.stage == MainRoot.Instance.userConfig.wcStage &&
            (g.team1.id == MainRoot.Instance.userConfig.wcPlayerTeamId || g.team2.id == MainRoot.Instance.userConfig.wcPlayerTeamId));
            // The scores are stored in the game's team1/team2 order, so they are swapped when the
            // player is team2.
            if (game.team1.id == MainRoot.Instance.userConfig.wcPlayerTeamId)
            {
                game.SetScore(_scorePlayer, _scoreEnemy, shootOutScorePlayer, shootOutScoreEnemy);
            }
            else
            {
                game.SetScore(_scoreEnemy, _scorePlayer, shootOutScoreEnemy, shootOutScorePlayer);
            }
            // The game stays unfinished only while both the regular and the shoot-out scores are
            // level. For example, 1-1 with shoot-out 0-0 (golden ball pending) is unfinished, and
            // 1-1 with 4-3 is finished.
            if (_scoreEnemy == _scorePlayer && shootOutScoreEnemy == shootOutScorePlayer)
            {
                MainRoot.Instance.userConfig.wcIsMatchFinished = false;
            }
            else
            {
                MainRoot.Instance.userConfig.wcIsMatchFinished = true;
            }

        }

    }

    /// <summary>
    /// Counts down from time by scaled deltaTime, so pausing with time scale 0 or clearing
    /// isTickTimer freezes it. Each tick it refreshes the label and timerMatchTick. The loop runs
    /// until the value drops below 0, then calls the action, which is EndMatch.
    /// </summary>
    IEnumerator StartMatchTimer(float time, Action action)
    {
        isTickTimer = true;

        var timer = time;
        while (timer >= 0)
        {
            if (isTickTimer == true)
            {
                timer -= Time.deltaTime;
                FormatTimeMatch(timer);
                timerMatchTick = timer;
            }
            yield return null;
        }
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Starts a round. It takes about 1.83 real seconds: a 0.5 s lead-in, then TimerDT's 3-2-1
    /// countdown, then 1.33 s more. After that, time is unfrozen, the round hook fires, the ball is
    /// launched and the match timer starts from timerMatch.
    /// </summary>
    IEnumerator SetTimer()
    {
        AkSoundEngine.PostEvent("Countdown", this.gameObject);
        // Sets isScrollPlayerController on the shared manager during the countdown; EndMatch
        // clears it.
        GameManagers.instance.isScrollPlayerController = true;
        yield return new WaitForSecondsRealtime(0.5f);

        StartCoroutine(TimerDT());

        // 1.33 s matches the length of TimerDT (0.46 + 0.37 + 0.5), so play starts as the last
        // digit fades.
        yield return new WaitForSecondsRealtime(0.5f + 0.5f + 0.33f);

        // Goals and end screens may have left the time scale at 0, so it is restored before the
        // ball moves.
        Time.timeScale = 1;

        if (StartRoundGame != null)
        {
            StartRoundGame();
        }

        GameManagers.instance.ball.namePlayer = "";
        isTickTimer = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.ball.AddVelocity(0);
        // The handle is kept, so that NextRound can stop this exact timer later.
        matchTimerCoroutine = StartCoroutine(StartMatchTimer(timerMatch, EndMatch));
        isStartGame = true;
        pauseBtn.gameObject.SetActive(true);
        if (GameManagers.instance != null && GameManagers.instance.ball != null)
        {
            GameManagers.instance.ball.StartAnimation();
        }
        GameManagers.instance.ball.EnableCollider(true);
        matchTimerText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Refreshes the coin label from the stored balance; the score label is not touched here.
    /// </summary>
    public void SetScore()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Plays the 3-2-1 countdown. Each digit starts at half scale and transparent, grows to 1.2 and
    /// settles at 1 over 0.5 s, and fades in over 0.17 s, holds for 0.25 s and fades out over 0.08
    /// s. The digits are staggered by 0.46 s and 0.37 s.
    /// </summary>
    IEnumerator TimerDT()
    {
        pauseBtn.gameObject.SetActive(false);
        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0;
        // SetUpdate(true) runs the sequences on unscaled time, so the countdown also plays while
        // the time scale is 0 after a pause.
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale.Append(timerText3.transform.DOScale(1.2f, 0.25F)).SetEase(Ease.OutCubic);
        seq3Scale.Append(timerText3.transform.DOScale(1, 0.25F)).SetEase(Ease.InCubic);
        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha.Append(timerText3.DOFade(1f, 0.17F));
        seq3Alpha.AppendInterval(0.25f);
        seq3Alpha.Append(timerText3.DOFade(0, 0.08F));
        yield return new WaitForSecondsRealtime(0.46f);

        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0;
        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale.Append(timerText2.transform.DOScale(1.2f, 0.25F)).SetEase(Ease.OutCubic);
        seq2Scale.Append(timerText2.transform.DOScale(1, 0.25F)).SetEase(Ease.InCubic);
        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha.Append(timerText2.DOFade(1f, 0.17F));
        seq2Alpha.AppendInterval(0.25f);
        seq2Alpha.Append(timerText2.DOFade(0, 0.08F));
        yield return new WaitForSecondsRealtime(0.37f);

        timerText1.gameObject.SetActive(true);
        timerText1.transform.localScale = Vector3.one * 0.5f;
        timerText1.alpha = 0;
        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale.Append(timerText1.transform.DOScale(1.2f, 0.25F)).SetEase(Ease.OutCubic);
        seqScale.Append(timerText1.transform.DOScale(1, 0.25F)).SetEase(Ease.InCubic);
        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha.Append(timerText1.DOFade(1f, 0.17F));
        seqAlpha.AppendInterval(0.25f);
        seqAlpha.Append(timerText1.DOFade(0, 0.08F));
        // When the last digit fades out, the digits are hidden and control returns: the pause
        // button, saving on focus change, ball physics and the game-start flag.
        seqAlpha.AppendCallback(() =>
        {
            timerText1.gameObject.SetActive(false);
            timerText2.gameObject.SetActive(false);
            timerText3.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            isNoSave = false;
            GameManagers.instance.ball.namePlayer = "";
            GameManagers.instance.ball.IsKinematic(false);
            GameManagers.instance.IsStartGame = true;
            // The pulse was killed by the goal or pause, so it is restarted here when 10 s or less
            // remain, under the same tween id 45 that FormatTimeMatch checks.
            if (timerMatchTick <= 10)
            {
                CSTransform.SetLocalScaleX(matchTimerText.transform, 1f);
                CSTransform.SetLocalScaleY(matchTimerText.transform, 1f);
                AkSoundEngine.PostEvent("TimerResume", gameObject);
                matchTimerText.transform.DOScale(1f + 0.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            }
        });

    }

    /// <summary>
    /// Pops the coin popup over 0.5 s, holds for 0.5 s and hides it; these tweens use scaled time.
    /// </summary>
    void ScoreGoalDT()
    {
        goalCoinText.gameObject.SetActive(true);
        goalCoinText.transform.localScale = Vector3.one * 0.3f;
        goalCoinText.alpha = 0;
        goalCoinText.DOFade(1f, 0.17F);
        Sequence seqScale = DOTween.Sequence();
        seqScale.Append(goalCoinText.transform.DOScale(1.2f, 0.25F).SetEase(Ease.OutCubic));
        seqScale.Append(goalCoinText.transform.DOScale(1, 0.25F).SetEase(Ease.InCubic));
        seqScale.AppendInterval(0.5f);
        seqScale.AppendCallback(() =>
        {
            goalCoinText.gameObject.SetActive(false);
        });

    }

    /// <summary>
    /// Plays the goal banner on three layered copies. Copy 0 pops and settles at alpha 153 of 255
    /// (60%), then copy 2 pops and settles at 76 (about 30%), and 0.33 s after the start copy 1
    /// pops and stays opaque. After 2 s all three go back to half scale and transparent for the
    /// next goal; NextRound hides the background.
    /// </summary>
    IEnumerator TextAnimationStaticGoal(string title)
    {
        backgroundStaticGoal.SetActive(true);
        goalStaticText0.gameObject.SetActive(true);
        goalStaticText0.text = title;

        // SetUpdate(true) keeps the banner animating on unscaled time.
        goalStaticText0.DOColor(new Color32(255, 255, 255, 255), 0.17F).SetUpdate(true);
        goalStaticText0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            goalStaticText0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
            goalStaticText0.DOColor(new Color32(255, 255, 255, 153), 0.25F).SetUpdate(true);
            goalStaticText2.gameObject.SetActive(true);
            goalStaticText2.text = title;
            goalStaticText2.DOColor(new Color32(255, 255, 255, 255), 0.16F).SetUpdate(true);
            goalStaticText2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
            {
                goalStaticText2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
                goalStaticText2.DOColor(new Color32(255, 255, 255, 76), 0.25F).SetUpdate(true);
            });
        });
        yield return new WaitForSecondsRealtime(0.33f);

        goalStaticText1.gameObject.SetActive(true);
        goalStaticText1.text = title;

        goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.17F).SetUpdate(true).SetUpdate(true);
        goalStaticText1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            goalStaticText1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
            goalStaticText1.DOColor(new Color32(255, 255, 255, 255), 0.25F).SetUpdate(true);
        });
        // The 2-second hold matches NextRound's wait before the banner objects are hidden.
        yield return new WaitForSecondsRealtime(2f);

        goalStaticText0.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText1.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText2.transform.localScale = new Vector2(0.5f, 0.5f);
        goalStaticText0.color = new Color(1f, 1f, 1f, 0f);
        goalStaticText1.color = new Color(1f, 1f, 1f, 0f);
        goalStaticText2.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Plays the same three-layer title animation as the goal banner over the victory background.
    /// After 2 s it resets the titles, switches back to the end-match background and shows the
    /// score HUD again, which the shoot-out hides.
    /// </summary>
    IEnumerator TextAnimation(string title)
    {
        backgroundEndMatch.SetActive(false);
        backgroundVictory.SetActive(true);

        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17F).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
            title0.DOColor(new Color32(255, 255, 255, 153), 0.25F).SetUpdate(true);
            title2.gameObject.SetActive(true);
            title2.text = title;
            title2.DOColor(new Color32(255, 255, 255, 255), 0.16F).SetUpdate(true);
            title2.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
            {
                title2.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
                title2.DOColor(new Color32(255, 255, 255, 76), 0.25F).SetUpdate(true);
            });
        });
        yield return new WaitForSecondsRealtime(0.33f);

        title1.gameObject.SetActive(true);
        title1.text = title;

        title1.DOColor(new Color32(255, 255, 255, 255), 0.17F).SetUpdate(true);
        title1.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.17F).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() =>
        {
            title1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25F).SetEase(Ease.InCubic).SetUpdate(true);
            title1.DOColor(new Color32(255, 255, 255, 255), 0.25F).SetUpdate(true);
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

        titleEndMatch.gameObject.SetActive(true);
        scoreGoalText.gameObject.SetActive(true);
        playerFlag.transform.parent.gameObject.SetActive(true);
        enemyFlag.transform.parent.gameObject.SetActive(true);
        softCurrency.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Finishes regular time or a golden-ball round. It stops gameplay flags, every coroutine on
    /// this object, all tweens and both share-panel tweens, and sets the time scale to 0. It then
    /// resets the clock to a full period and routes the result: 2-1 goes to Victory, 1-1 to Draw,
    /// 0-1 to Defeat.
    /// </summary>
    void EndMatch()
    {
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        // Blocks focus saves until the next countdown ends, so the reset values written by the
        // result handlers stay in the save fields.
        isNoSave = true;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.countCollisionBots = 0;
        GameManagers.instance.IsEnemyBall = false;
        // This also stops the timer coroutine that called EndMatch and any NextRound still
        // waiting.
        StopAllCoroutines();
        GameManagers.instance.ball.IsKinematic(true);
        DOTween.KillAll();
        DOTween.Kill(45);
        StopSSTweens();
        Time.timeScale = 0;

        // Any continue then plays a full period, since WatchADS keeps timerMatch as it is.
        timerMatch = startTimerMatch;
        FormatTimeMatch(timerMatch);

        isTickTimer = false;
        sharePopup.SetActive(false);
        endMatchPopup.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        // The continue countdown starts full; Draw and Defeat drain it.
        timeSlider.value = timeSlider.maxValue;
        matchTimerText.gameObject.SetActive(false);
        // FormatTimeMatch(60) leaves the colour as it was, because 60 s gives Minutes 1 and
        // Seconds 0, so white is set here directly.
        matchTimerText.color = Color.white;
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
        #region Achievements
        ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER_7");
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_8", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_9", 1);
        ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER_10", 1);

        #endregion
    }

    /// <summary>
    /// Handles a win. It resets the save fields to fresh-match values and hides the continue offer.
    /// After 2.5 real seconds it shows the share screen, or on stage 6 the podium, and then records
    /// and logs the score.
    /// </summary>
    void Victory()
    {
        MainRoot.Instance.userConfig.saveTimeWC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;
        // These flags mark the world-cup tutorial as done after any finished result; Draw and
        // Defeat set them too.
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteWCTutorial = true;
        AkSoundEngine.PostEvent("Victory", gameObject);
        timeSlider.gameObject.SetActive(false);
        playADS.gameObject.SetActive(false);
        continueADS.SetActive(false);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Victory");
        // On stage 6 the result depends on the player's index in wcPlayOffTeams. Index 0 or 1
        // readies the reward, opens the next difficulty mode and later plays place 1; index 2 or 3
        // plays place 3.
        if (MainRoot.Instance.userConfig.wcStage == 6)
        {
            int teamIdx = MainRoot.Instance.userConfig.wcPlayOffTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
            // Complexity 0 opens normal mode and complexity 1 opens hard mode, each only if not
            // yet open.
            if (teamIdx == 0 || teamIdx == 1)
            {
                MainRoot.Instance.userConfig.wcRewardIsReady = true;
                MainRoot.Instance.userConfig.isFirstWin = true;
                if (MainRoot.Instance.userConfig.wcCurrentComplexity == 1 && MainRoot.Instance.userConfig.isOpenHardModeWC == false)
                {
                    MainRoot.Instance.userConfig.isOpenHardModeWC = true;
                }
                if (MainRoot.Instance.userConfig.wcCurrentComplexity == 0 && MainRoot.Instance.userConfig.isOpenNormalModeWC == false)
                {
                    MainRoot.Instance.userConfig.isOpenNormalModeWC = true;
                }
            }
            endMatchPopup.SetActive(true);
            Time.timeScale = 0;
            StartCoroutine(TextAnimation(LeanLocalization.GetTranslationText("Victory")));
            // The sequence runs on unscaled time, since EndMatch froze the game.
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(2.5f);
            tweenDelay.AppendCallback(() =>
            {
                endMatchPopup.SetActive(false);
                // teamIdx is captured by the closure, so the callback uses the index found when
                // the win was handled.
                if (teamIdx == 0 || teamIdx == 1)
                {
                    winAnimation.PlayAnim(1);
                    ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER_11");
                    AppMetrica.Instance.ReportEvent("wc_completed");
                    currentPlace = 1;
                    StartCoroutine(TakeChampSS(1));
                }
                else if (teamIdx == 2 || teamIdx == 3)
                {
                    // currentPlace keeps the podium place that was last shown.
                    currentPlace = 3;
                    winAnimation.PlayAnim(3);
                    StartCoroutine(TakeChampSS(3));
                }
            });
        }
        else
        {
            // Other stages show the victory title, then after 2.5 s the buttons and the share
            // screen with a new screenshot.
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
        }

        // The save runs at once, before the delayed screens appear.
        SaveDataMatch();
        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
    }

    /// <summary>
    /// Handles a level score. Without golden-ball rules it offers a continue, or shows the buttons
    /// at once if one was used. With golden-ball rules the first draw starts a 20-second extra
    /// round and a second draw starts the shoot-out. For example, at stage 4, 2-2 at full time
    /// plays 20 s more, and 2-2 again goes to penalties.
    /// </summary>
    void Draw()
    {
        // The reset values are written first; StartShootOut overwrites them later in this method
        // when the shoot-out follows.
        MainRoot.Instance.userConfig.saveTimeWC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteWCTutorial = true;
        sharePopup.SetActive(true);
        buttons.SetActive(false);
        titleEndMatch.gameObject.SetActive(true);
        titleEndMatch.text = LeanLocalization.GetTranslationText("Draw");
        backgroundEndMatch.SetActive(true);
        if (!isGoldenBall)
        {
            // First draw without a continue: the offer stays for the 10-second slider, and the
            // back buttons appear after 5 s.
            if (!isWatchADS)
            {
                continueADS.SetActive(true);
                tweenDelay = DOTween.Sequence().SetUpdate(true);
                tweenDelay.AppendInterval(5f);
                tweenDelay.AppendCallback(() =>
                {
                    buttons.SetActive(true);
                });
                // When the slider reaches 0, the continue offer is hidden; the share popup is set
                // active again.
                timeSlider.DOValue(0, 10f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
                {
                    sharePopup.SetActive(true);
                    continueADS.SetActive(false);
                });
                StartCoroutine(TakeSS());
            }
            else
            {
                // A continue was already used, so the ad button and the slider are hidden and the
                // buttons show at once.
                continueADS.SetActive(true);
                playADS.gameObject.SetActive(false);
                timeSlider.gameObject.SetActive(false);
                buttons.SetActive(true);
                sharePopup.SetActive(true);
                StartCoroutine(TakeSS());
            }
            // Records the draw in the team tables and logs the score.
            SaveDataMatch();
            ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
            ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        }
        else
        {
            // The golden-ball round is offered once; isLastRound marks it as used.
            if (isLastRound == false)
            {
                isLastRound = true;
                // The game stays frozen while the popup punches (0.5 s) and holds (3 s).
                Time.timeScale = 0;
                goldenBallPopup.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText("Golden Ball");
                goldenBallPopup.SetActive(true);
                endMatchPopup.SetActive(false);
                GameManagers.instance.ball.transform.position = Vector2.zero;
                GameManagers.instance.cam.transform.position = new Vector3(0, 0, -10);
                // All steps run on unscaled time, since the game is frozen.
                tweenDelay = DOTween.Sequence().SetUpdate(true);
                tweenDelay.Append(goldenBallPopup.transform.GetChild(0).GetChild(0).DOPunchScale(0.1f * Vector3.one, 0.5f, 10, 1));
                tweenDelay.AppendInterval(3f);
                tweenDelay.AppendCallback(() =>
                {
                    goldenBallPopup.SetActive(false);
                    Time.timeScale = 1;
                    // The golden-ball round lasts 20 s; isPulse is cleared so that its final
                    // seconds pulse again.
                    timerMatch = 20;
                    matchTimerText.text = timerMatch.ToString();
                    matchTimerText.gameObject.SetActive(true);
                    isPulse = false;
                    StartCoroutine(SetTimer());
                });
                GameManagers.instance.ball.StopVelocityBall();
                GameManagers.instance.ball.StopAnimation();

                // Saves the tie. A play-off game stays unfinished because the regular and
                // shoot-out scores are both level.
                SaveDataMatch();
            }
            else
            {
                // Second draw in a row: no more extra time; the tie goes to penalties.
                StartShootOut();
            }
        }
    }

    /// <summary>
    /// Handles a loss. It resets the save fields, shows the defeat screen and a screenshot, and
    /// runs the continue offer unless one was used. On stage 6 it may end in the second-place
    /// podium. Last, it records the result and logs the defeat with the complexity * 7 + stage
    /// index.
    /// </summary>
    void Defeat()
    {
        MainRoot.Instance.userConfig.saveTimeWC = startTimerMatch;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;
        MainRoot.Instance.userConfig.isTutorial = true;
        MainRoot.Instance.userConfig.isCompleteWCTutorial = true;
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
        // First defeat without a continue: the 10-second offer runs, and the back buttons appear
        // after 5 s only in group stages.
        if (!isWatchADS)
        {
            tweenDelay = DOTween.Sequence().SetUpdate(true);
            tweenDelay.AppendInterval(5f);
            tweenDelay.AppendCallback(() =>
            {
                if (MainRoot.Instance.userConfig.wcStage < 3)
                {
                    buttons.SetActive(true);
                }
            });
            // What happens when the slider runs out depends on whether a continue was taken
            // meanwhile and on whether a rewarded video is ready.
            timeSlider.DOValue(0, 10f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
            {
                if (!isWatchADS)
                {
                    // Without a ready video, and with ads still enabled, the offer turns into the
                    // 200-coin continue once; secondChance keeps it from coming back.
                    if (!secondChance && !ServiceIronSource.Instance.CheckRewardBasedVideo() && PlayerPrefs.GetInt("ads_removed", 0) != 1 && PlayerPrefs.GetInt("ads_rate", 1) != 0)
                    {
                        secondChance = true;
                        timeSlider.value = timeSlider.maxValue;
                        playADS.gameObject.SetActive(false);
                        adLoading.gameObject.SetActive(false);
                        playForCoins.gameObject.SetActive(true);
                    }
                    else
                    {
                        // Stage 6 without a continue: after 2 s the player's index 0 or 1 in
                        // wcPlayOffTeams gives the second-place podium; other indexes get the
                        // normal share screen.
                        if (MainRoot.Instance.userConfig.wcStage == 6)
                        {
                            buttons.SetActive(false);
                            sharePopup.SetActive(false);
                            continueADS.SetActive(false);
                            endMatchPopup.SetActive(true);
                            tweenDelay = DOTween.Sequence().SetUpdate(true);
                            tweenDelay.AppendInterval(2f);
                            tweenDelay.AppendCallback(() =>
                            {
                                int teamIdx = MainRoot.Instance.userConfig.wcPlayOffTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
                                if (teamIdx == 0 || teamIdx == 1)
                                {
                                    endMatchPopup.SetActive(false);
                                    currentPlace = 2;
                                    winAnimation.PlayAnim(2);
                                    StartCoroutine(TakeChampSS(2));
                                }
                                else
                                {
                                    continueADS.SetActive(false);
                                    buttons.SetActive(true);
                                    sharePopup.SetActive(true);
                                    StartCoroutine(TakeSS());
                                }
                            });
                        }
                        else
                        {
                            sharePopup.SetActive(true);
                            StartCoroutine(TakeSS());
                            continueADS.SetActive(false);
                            buttons.SetActive(true);
                        }
                    }
                }
                // The slider is hidden on every path once its countdown ends.
                timeSlider.gameObject.SetActive(false);
            });
        }
        else
        {
            // A continue was already used, so no offer is shown: stage 6 takes the same 2-second
            // podium check, and other stages show the buttons at once.
            if (MainRoot.Instance.userConfig.wcStage == 6)
            {
                endMatchPopup.SetActive(true);
                tweenDelay = DOTween.Sequence().SetUpdate(true);
                tweenDelay.AppendInterval(2f);
                buttons.SetActive(false);
                sharePopup.SetActive(false);
                continueADS.SetActive(false);
                tweenDelay.AppendCallback(() =>
                {
                    int teamIdx = MainRoot.Instance.userConfig.wcPlayOffTeams.FindIndex(x => x.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
                    if (teamIdx == 0 || teamIdx == 1)
                    {
                        endMatchPopup.SetActive(false);
                        currentPlace = 2;
                        winAnimation.PlayAnim(2);
                        StartCoroutine(TakeChampSS(2));
                    }
                    else
                    {
                        buttons.SetActive(true);
                        sharePopup.SetActive(true);
                        StartCoroutine(TakeSS());
                    }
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
        }

        // The save runs at once, whatever the delayed UI does later.
        SaveDataMatch();
        ServiceFirebaseAnalytics.Instance.LogDefeatWC(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + MainRoot.Instance.userConfig.wcStage);
        ServiceGameAnalytics.Instance.LogDefeatWC(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + MainRoot.Instance.userConfig.wcStage);
        ServiceFirebaseAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
        ServiceGameAnalytics.Instance.LogMatchScore(_scorePlayer + "-" + _scoreEnemy);
    }

    /// <summary>
    /// Moves every spawned bot that has a MeshRenderer to the "Player" sorting layer.
    /// WaitForSeconds uses scaled time, so while the game is frozen the change waits until time
    /// runs again.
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
    /// Refreshes the timer label and its look. At 10 whole seconds or less, with no tween of id 45
    /// running, it starts the looping pulse once. The colour steps from yellow at 9 s to orange at
    /// 5 s and red at 2 s. For example, 7.3 gives yellow, 4.2 gives orange and 1.6 gives red.
    /// </summary>
    void FormatTimeMatch(float time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);
        // t.Minutes == 0 matters: 60 s gives Seconds 0 with Minutes 1, which would otherwise
        // trigger the pulse on a full clock.
        if (isPulse == false && t.Seconds <= 10 && t.Minutes == 0 && DOTween.TweensById(45) == null)
        {
            AkSoundEngine.PostEvent("TimeEnds", gameObject);
            matchTimerText.transform.DOScale(1f + 0.4f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(45);
            isPulse = true;
        }
        // Returns to white whenever more than 10 whole seconds remain, as after a continue.
        if (timerColor != 0 && t.Seconds > 10)
        {
            matchTimerText.color = Color.white;
            timerColor = 0;
        }
        // These checks run in order, so near 2 s, each step assigns its colour in turn and the
        // last one, red, stays.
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
        // The "00" format rounds to whole seconds, so 7.6 shows as 08.
        matchTimerText.text = string.Format("{0}", time.ToString("00"));
    }

    /// <summary>
    /// Posts the same TimerPause event used at goals and pauses when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        AkSoundEngine.PostEvent("TimerPause", gameObject);
    }

    /// <summary>
    /// Starts pause or resume as a coroutine, since resuming must wait for the countdown.
    /// </summary>
    public void SetPause(bool paused)
    {
        StartCoroutine(StartTimerPause(paused));
    }

    /// <summary>
    /// Pausing freezes time at once and kills the pulse tween. Resuming replays the countdown and
    /// unfreezes time after its 1.33 s, then clears isOpenPause one frame later, so HardWareBtn
    /// keeps treating the pause as open until play has restarted.
    /// </summary>
    IEnumerator StartTimerPause(bool paused)
    {
        if (paused == true)
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            isOpenPause = true;
            isPause = true;
            AkSoundEngine.PostEvent("TimerPause", gameObject);
            // Freezing the time scale also stops the scaled-time match clock.
            Time.timeScale = 0;
            DOTween.Kill(45);
        }
        if (paused == false)
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            isPause = false;
            StartCoroutine(TimerDT());
            // Waits for the full TimerDT length, so play resumes as the last digit fades.
            yield return new WaitForSecondsRealtime(1.33f);
            Time.timeScale = 1;
            yield return null;
            isOpenPause = false;
        }
    }

    /// <summary>
    /// The back key toggles the pause popup. It opens only when no pause is open or pending and the
    /// victory background is hidden; it closes only an open, paused popup.
    /// </summary>
    public void HardWareBtn()
    {
        if (pausePopup.activeSelf == false && isOpenPause == false && backgroundVictory.activeSelf == false)
        {
            SetPause(true);
            pausePopup.SetActive(true);
            isOpenPause = true;
            pauseBtn.gameObject.SetActive(false);
        }
        else if (isOpenPause == true && isPause == true)
        {
            SetPause(false);
            pausePopup.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a message in the shared popup with no callback.
    /// </summary>
    void ShowPopUp(string text)
    {
        popUp.Open(text, null);
    }

    /// <summary>
    /// Flips the sound setting, updates the button's opacity and posts the matching start or stop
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

    /// <summary>
    /// Same as SetEnableSound, for music.
    /// </summary>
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

    /// <summary>
    /// Same video-or-free branch as the ad button, without its UI reset; success still leads to
    /// ResumeAfterAdsCour through WatchAdCallback.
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
    /// Called by the ad service when a video becomes ready: the ad button replaces the loading
    /// indicator. The null checks use Unity's overloaded comparison, so they also skip objects that
    /// have been destroyed.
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

    /// <summary>
    /// Called while a video is loading, and from Start: shows the loading indicator in place of the
    /// ad button.
    /// </summary>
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
    /// Runs after a rewarded video or a free continue. On success it resets the save fields, so the
    /// next Init starts fresh, and resumes play after 0.2 s. It also cancels the share-panel
    /// animation and clears the penalty flag. A failed video changes nothing.
    /// </summary>
    private void WatchAdCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.saveTimeWC = startTimerMatch;
            MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
            MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
            MainRoot.Instance.userConfig.isSaveLastRoundWC = false;
            StartCoroutine(ResumeAfterAdsCour());
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("continue_wc_match" + MainRoot.Instance.userConfig.wcStage);
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("continue_wc_match" + MainRoot.Instance.userConfig.wcStage);
            Fabric.Crashlytics.Crashlytics.Log("rewarded_ads_watched_continue_wc_match" + MainRoot.Instance.userConfig.wcStage);
            StopSSTweens();
            penalties = false;
        }
    }

    /// <summary>
    /// Waits 0.2 real seconds after the continue before WatchADS resets the score and starts the
    /// countdown.
    /// </summary>
    IEnumerator ResumeAfterAdsCour()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        WatchADS();
    }

    /// <summary>
    /// Fills the share panel. The player's picture comes from the team previews or, failing that,
    /// the crazy-team previews; flags and names come from the team data, and the scores come last.
    /// </summary>
    void PrepareScreenshot()
    {
        Sprite player1ImgSprite = ServiceSprites.Instance.GetTeamColoredPreviews()
            .Find(q => q.name == MainRoot.Instance.userConfig.wcPlayerTeamId);
        if (player1ImgSprite == null)
        {
            player1ImgSprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews()
                .Find(q => q.name == MainRoot.Instance.userConfig.wcPlayerTeamId);
        }
        player1Img.sprite = player1ImgSprite;
        // The enemy picture is looked up among the regular team previews only.
        player2Img.sprite = ServiceSprites.Instance.GetTeamColoredPreviews()
            .Find(q => q.name == MainRoot.Instance.userConfig.wcEnemyTeamId);

        flag1Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcPlayerTeamId);
        flag2Img.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcEnemyTeamId);
        Team playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
        Team enemyTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcEnemyTeamId);
        team1Txt.text = playerTeam.name.ToUpper();
        team2Txt.text = enemyTeam.name.ToUpper();

        // After a shoot-out, each score carries its penalties in brackets, for example 2(4)
        // against 2(3).
        if (!penalties)
        {
            score1Txt.text = scorePlayer.ToString();
            score2Txt.text = scoreEnemy.ToString();
        }
        else
        {
            score1Txt.text = scorePlayer.ToString() + "(" + playerPen + ")";
            score2Txt.text = scoreEnemy.ToString() + "(" + enemyPen + ")";
        }
    }

    /// <summary>
    /// Podium place (1 to 3) set by the stage-6 paths in Victory and Defeat.
    /// </summary>
    int currentPlace = 0;

    /// <summary>
    /// Fills the champion panel for the given place. The team name comes from the XML team list, or
    /// from the crazy-team list when the id is not there. The place picks the medal sprite and the
    /// localized caption.
    /// </summary>
    void PrepareChampionScreenshot(int place)
    {
        CCConfig ccConf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);

        Sprite player1ImgSprite = ServiceSprites.Instance.GetTeamColoredPreviews()
            .Find(q => q.name == MainRoot.Instance.userConfig.wcPlayerTeamId);
        if (player1ImgSprite == null)
        {
            player1ImgSprite = ServiceSprites.Instance.GetCrazyTeamColoredPreviews()
                .Find(q => q.name == MainRoot.Instance.userConfig.wcPlayerTeamId);
        }
        player1ChImg.sprite = player1ImgSprite;

        flag1ChImg.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcPlayerTeamId);
        
        Team playerTeam = ServiceXML.Instance.teams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
        CrazyTeam playerTeamCr = ServiceXML.Instance.crazyTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
        if (playerTeam == null)
        {
            team1ChTxt.text = playerTeamCr.name.ToUpper();
        }
        else
        {
            team1ChTxt.text = playerTeam.name.ToUpper();
        }
        
        // The place must be 1 to 3 here; place 1 reads element 0.
        placeImg.sprite = placesSprites[place-1];
        if (place == 1)
        {
            placeChTxt.text = LeanLocalization.GetTranslationText("ChampionShare");
        }
        else if (place == 2)
        {
            placeChTxt.text = LeanLocalization.GetTranslationText("SecondShare");
        }
        else
        {
            placeChTxt.text = LeanLocalization.GetTranslationText("ThirdShare");
        }

    }

    /// <summary>
    /// Shows the filled share panel full size in the centre, captures a centred square of the
    /// screen after rendering, and makes a preview sprite from it. The panel then shrinks to 0.29
    /// and slides up to y 280 over 0.5 real seconds, and hides.
    /// </summary>
    IEnumerator TakeSS()
    {
        PrepareScreenshot();
        sharePanel.SetActive(true);
        sharePanel.transform.localPosition = Vector3.zero;
        sharePanel.transform.localScale = Vector3.one;
        // ReadPixels reads the current frame, so the capture waits until the frame with the panel
        // has been rendered.
        yield return new WaitForEndOfFrame();
        // The previous sprite and texture are destroyed before new ones are made, so repeated
        // results do not leak textures.
        Destroy(sharePreviewSprite);
        Destroy(screenshot);
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        // The square is Screen.width on each side and centred vertically. On a 1080×1920 screen it
        // starts at y 420 and covers 1080×1080.
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        sharePreviewSprite = Sprite.Create(screenshot, new Rect(0.0f, 0.0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100.0f);
        sharePreviewImg.sprite = sharePreviewSprite;

        // Both tweens run on unscaled time, since the end screen has the game frozen.
        ssScaleTween = sharePanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        ssYTween = sharePanel.transform.DOLocalMoveY(280f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() => {
            sharePanel.SetActive(false);
        });
    }

    /// <summary>
    /// Cancels both share-panel animations and puts the two panels back hidden, centred and full
    /// size, so that a later capture starts from a clean layout.
    /// </summary>
    void StopSSTweens()
    {
        if(ssScaleTween != null){
            ssScaleTween.Kill();
        }
        if(ssYTween != null){
            ssYTween.Kill();
        }
        if(ssChScaleTween != null){
            ssChScaleTween.Kill();
        }
        if(ssChYTween != null){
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
    /// Captures the champion panel the same way as TakeSS, after one real second. The preview and
    /// its border stay transparent until the capture is done, then fade in over 1 s while the panel
    /// shrinks to 0.29 and slides down to y -375.
    /// </summary>
    IEnumerator TakeChampSS(int place)
    {
        // The preview images start fully transparent and only fade in after the capture.
        sharePreviewChImg.color = new Color(1f, 1f, 1f, 0f);
        sharePreviewChBorderImg.color = new Color(1f, 1f, 1f, 0f);
        shareChPanel.transform.localPosition = Vector3.zero;
        shareChPanel.transform.localScale = Vector3.one;
        PrepareChampionScreenshot(place);
        yield return new WaitForSecondsRealtime(1);
        shareChPanel.SetActive(true);
        // The capture waits for the end of the frame, as in TakeSS.
        yield return new WaitForEndOfFrame();
        screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
        screenshot.Apply();
        sharePreviewSpriteCh = Sprite.Create(screenshot, new Rect(0.0f, 0.0f, screenshot.width, screenshot.width), new Vector2(0.5f, 0.5f), 100.0f);
        sharePreviewChImg.sprite = sharePreviewSpriteCh;
        sharePreviewChImg.DOFade(1.0f, 1.0f).SetUpdate(true).SetEase(Ease.OutCubic);
        sharePreviewChBorderImg.DOFade(1.0f, 1.0f).SetUpdate(true).SetEase(Ease.OutCubic);
        // The handles are kept, so StopSSTweens can cancel this animation when a continue starts.
        ssChScaleTween = shareChPanel.transform.DOScale(0.29f, 0.5f).SetUpdate(true).SetEase(Ease.InCubic);
        ssChYTween = shareChPanel.transform.DOLocalMoveY(-375, 0.5f).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() => {
            shareChPanel.SetActive(false);
        });
    }

    /// <summary>
    /// Writes the last screenshot as a PNG to the temporary cache and opens the native share sheet
    /// with the localized default text. It captures a new frame only if no screenshot exists yet.
    /// </summary>
    IEnumerator TakeSSAndShare()
    {

        yield return new WaitForEndOfFrame();

        // Normally TakeSS has already captured the result; this capture only runs when no texture
        // exists yet.
        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, Screen.height / 2 - Screen.width / 2, Screen.width, Screen.width), 0, 0);
            screenshot.Apply();
        }
        // The fixed file name means each share overwrites the previous file.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
        new NativeShare().AddFile(filePath)
                .SetSubject("Scroll Soccer")
                .SetText(LeanLocalization.GetTranslationText("ShareDefault"))
                .Share();
        sharePanel.SetActive(false);
    }

    /// <summary>
    /// Shares the texture from the last TakeChampSS capture, using the same file and text as
    /// TakeSSAndShare.
    /// </summary>
    IEnumerator TakeChSSAndShare()
    {
        yield return new WaitForEndOfFrame();
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
        new NativeShare().AddFile(filePath)
                .SetSubject("Scroll Soccer")
                .SetText(LeanLocalization.GetTranslationText("ShareDefault"))
                .Share();
        shareChPanel.SetActive(false);
    }

    /// <summary>
    /// Set when a shoot-out ends; PrepareScreenshot then appends the penalty scores. Both continue
    /// paths clear it.
    /// </summary>
    bool penalties = false;
    int playerPen;
    int enemyPen;

    /// <summary>
    /// Handler for the shoot-out scene's finish event. It stores the penalty scores for the save
    /// and the share image, then treats winner 0 as a player win and any other value as a loss. The
    /// regular scores are still level, so the shoot-out scores decide whether SaveDataMatch marks
    /// the game finished.
    /// </summary>
    private void ShootOutOver(int winner, int playerScore, int enemyScore)
    {
        penalties = true;
        playerPen = playerScore;
        enemyPen = enemyScore;
        shootOutScorePlayer = playerScore;
        shootOutScoreEnemy = enemyScore;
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

    /// <summary>
    /// Saves a resumable shoot-out state and shows a "TimesUp" popup for 1.5 real seconds (0.5 s
    /// punch and 1 s hold). It then loads the ShootOut scene additively and hides the main match:
    /// ball, HUD and camera follow.
    /// </summary>
    private void StartShootOut()
    {
        // Saved time 0 with the last-round flag makes the next Init restore this state and call
        // EndMatch, which leads through Draw back into the shoot-out. EndMatch's isNoSave keeps
        // focus changes from overwriting these values.
        MainRoot.Instance.userConfig.saveTimeWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = scoreEnemy;
        MainRoot.Instance.userConfig.saveScorePlayerWC = scorePlayer;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = isWatchADS;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = isLastRound;
        goldenBallPopup.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText("TimesUp");
        goldenBallPopup.SetActive(true);
        endMatchPopup.SetActive(false);
        // The sequence runs on unscaled time, since EndMatch froze the game.
        Sequence seq = DOTween.Sequence().SetUpdate(true);
        seq.Append(goldenBallPopup.transform.GetChild(0).GetChild(0).DOPunchScale(0.1f * Vector3.one, 0.5f, 10, 1));
        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            // Additive load keeps this scene and this manager alive, so it can receive
            // ShootOutManager.Finish.
            SceneManager.LoadScene("ShootOut", LoadSceneMode.Additive);
            goldenBallPopup.SetActive(false);
            GameManagers.instance.ball.StopAnimation();
            GameManagers.instance.ball.StopVelocityBall();
            GameManagers.instance.ball.gameObject.SetActive(false);
            GameManagers.instance.cam.transform.GetComponent<CameraController>().enabled = false;
            // The camera is moved to (-50, -1) with its follow script off and its first child
            // hidden; the continue buttons undo each of these.
            GameManagers.instance.cam.transform.position = new Vector3(-50, -1, -10);
            GameManagers.instance.cam.transform.GetChild(0).gameObject.SetActive(false);
            // Time runs again for the shoot-out scene, and the pause button is shown for it.
            Time.timeScale = 1;
            scoreGoalText.gameObject.SetActive(false);
            playerFlag.transform.parent.gameObject.SetActive(false);
            enemyFlag.transform.parent.gameObject.SetActive(false);
            matchTimerText.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            softCurrency.transform.parent.gameObject.SetActive(false);
            goalCoinText.gameObject.SetActive(false);
            FirebaseAnalytics.SetCurrentScreen("Penalty", "WorldCup");
            Fabric.Crashlytics.Crashlytics.Log("penalty_wc");
        });
    }
}
