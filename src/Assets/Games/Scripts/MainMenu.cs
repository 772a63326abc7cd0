/*
 * Drives the main menu screen: it waits for the shared MainRoot singleton, paints currency and
 * mode buttons from the saved user config, and routes each button to a game mode, a panel, a store
 * page or a social page. Button listeners are wired in OnEnable and mostly removed in OnDisable,
 * while Start runs later as a coroutine that stalls until MainRoot.Instance exists. World Cup,
 * Crazy Cup and EPL share one continue panel; before it is shown, its title, its visible new-game
 * buttons and its continue listener are swapped for that mode. Mode starts either load a scene
 * through Preloader or, when userConfig.isTutorial is true, open the ChooseTeam panel with a
 * chosen Mode. Social buttons set a flag that OnApplicationFocus turns into a 200 coin grant when
 * the app regains focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using Fabric.Crashlytics;
using Firebase.Analytics;
using Firebase;
using Firebase.DynamicLinks;
using Lean.Localization;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// The numeric values are saved as ints in userConfig.wcCurrentComplexity and cast back in
    /// LoadContinueWCGame, so reordering or renumbering them would change what a saved World Cup
    /// resumes as.
    /// </summary>
    public enum WCComplexity
    {
        EASY = 0,
        NORMAL = 1,
        HARD = 2
    }

    /// <summary>
    /// Static, so the value belongs to the class rather than this menu instance and is still there
    /// after a scene load. It starts at 0, which is EASY, and is reassigned whenever a World Cup is
    /// started or continued from this menu.
    /// </summary>
    public static WCComplexity wCComplexity = 0;

    [Header("---Main UI---")]
    [SerializeField]
    private Button playBtn;
    [SerializeField]
    private Button customizationBtn;
    [SerializeField]
    private Button customizationCloseBtn;
    [SerializeField]
    private Button settingsBtn;
    [SerializeField]
    private Button achievementsBtn;
    [SerializeField]
    private Button leaderboardBtn;
    [SerializeField]
    private Button worldCupBtn;
    [SerializeField]
    private Button endlessBtn;
    [SerializeField]
    private Button zombieBtn;
    [SerializeField]
    private Button crazyBtn;
    [SerializeField]
    private Button ePLBtn;
    [SerializeField]
    private Button removeAdsBtn;

    [Header("---Other Games---")]
    [SerializeField]
    private Button otherGameSkeletonBtn;
    [SerializeField]
    private Button otherGameTTUBtn;
    [SerializeField]
    private Button otherMazeRaceBtn;
    [SerializeField]
    private Button otherHoldITBtn;
    [SerializeField]
    private Button otherShoeLineBtn;
    [SerializeField]
    private Button otherBlockyWordsBtn;

    [SerializeField]
    private Button moreGamesBtn;
    [SerializeField]
    private GameObject moreGamesPanel;

    [SerializeField]
    private Button dailyRewardBtn;

    [Header("---Main Panels---")]
    [SerializeField]
    private GameObject mainMenu;
    [SerializeField]
    private GameObject customizationPanel;
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private GameObject freeGiftPanel;
    [SerializeField]
    private GameObject popupPanel;
    [SerializeField]
    private GameObject bottomPanel;

    [Header("---Main GUI---")]
    [SerializeField]
    private TextMeshProUGUI softCurrencyTxt;
    [SerializeField]
    private TextMeshProUGUI coinText;
    [SerializeField]
    private PopUpUI popUp;
    [SerializeField]
    private ChooseTeam chooseTeam;

    [Header("---Continue panel---")]
    [SerializeField]
    private GameObject continuePanel;
    [SerializeField]
    private GameObject wcTitleTxt;
    [SerializeField]
    private GameObject ccTitleTxt;
    [SerializeField]
    private GameObject eplTitleTxt;
    [SerializeField]
    private Button continueBtn;
    [SerializeField]
    private Button newGameCrazy;
    [SerializeField]
    private Button newEasyGameBtn;
    [SerializeField]
    private Button newNormalGameBtn;
    /// <summary>
    /// Label of the normal-mode button; Start turns it white once that mode is unlocked.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI newNormalGameTxt;
    [SerializeField]
    private Button newHardGameBtn;
    [SerializeField]
    private TextMeshProUGUI newHardGameTxt;
    [SerializeField]
    private Button newEPLGameBtn;
    [SerializeField]
    private Button continueBackBtn;

    [SerializeField] private Button facebookCompanyBtn;
    [SerializeField] private Button instagramCompanyBtn;
    [SerializeField] private TextMeshProUGUI facebookCompanyTxt;
    [SerializeField] private TextMeshProUGUI instagramCompanyTxt;

    [SerializeField] private Button facebookSoccerBtn;
    [SerializeField] private Button instagramSoccerBtn;

    /// <summary>
    /// Set by a social-link coroutine only when it claims a not-yet-rewarded entry.
    /// OnApplicationFocus reads it to pay the reward and then clears it, so one claim pays out
    /// once.
    /// </summary>
    private bool isClickSocial = false;

    /// <summary>
    /// Runs as a coroutine so it can wait for the singleton. OnEnable has already run by now, so
    /// listeners exist before the visuals below are adjusted.
    /// </summary>
    private IEnumerator Start()
    {

        // Forces normal time so tweens and WaitForSeconds in this scene run at full speed,
        // whatever time scale the previous scene left behind.
        Time.timeScale = 1;
        // Polls once per frame until MainRoot has been created. Every step below dereferences
        // MainRoot.Instance and would throw without this wait.
        yield return new WaitWhile(() => MainRoot.Instance == null);


        // An endless pulse on the button's first child: scale punch of 0.05 over 0.8 seconds,
        // repeated forever via SetLoops(-1).
        if (playBtn != null)
            playBtn.transform.GetChild(0).GetComponent<RectTransform>().DOPunchScale(Vector3.one * 0.05f, 0.8f, 1, 1).SetEase(Ease.InBounce).SetLoops(-1);

        RenderSoftCurrency();

        // One-shot request from elsewhere to land on the customization panel. The flag is cleared
        // first so a later visit to the menu opens normally.
        if (MainRoot.Instance.isOpenCustomize)
        {
            MainRoot.Instance.isOpenCustomize = false;
            OpenCusomizationPanel();
        }

        // Banner only shows when the remote ads rate is above 1. LoadEndlessGame uses the same
        // threshold for interstitials.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallDisplayBanner();
        }

        // Unlocked difficulty buttons are tinted fully opaque white. Locked ones keep their scene
        // colour but stay clickable; their listeners in LoadWorldCupGame show an unlock hint
        // instead of starting.
        if (MainRoot.Instance.userConfig.isOpenNormalModeWC)
        {
            newNormalGameBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
            newNormalGameTxt.color = Color.white;
        }
        if (MainRoot.Instance.userConfig.isOpenHardModeWC)
        {
            newHardGameBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
            newHardGameTxt.color = Color.white;
        }

        InitStartButton();

        // Find matches by name, so socialRewards must contain an entry with this exact name. A
        // claimed reward hides its reward label.
        if (MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "FBCompany").isReward)
        {
            facebookCompanyTxt.gameObject.SetActive(false);
        }

        if (MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "InstaCompany").isReward)
        {
            instagramCompanyTxt.gameObject.SetActive(false);
        }

    }


    /// <summary>
    /// Unity reports the Android back button as KeyCode.Escape, so this also handles the hardware
    /// back key.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWareBtn();
        }
    }

    /// <summary>
    /// Colours the Crazy, Zombie and Endless buttons by isTutorial. When it is false, it also hides
    /// the bottom panel, the four social buttons and the daily reward button.
    /// </summary>
    private void InitStartButton()
    {
        if (MainRoot.Instance.userConfig.isTutorial)
        {
            crazyBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(true);
            zombieBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(true);
            endlessBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(true);
        }
        else
        {
            crazyBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(false);
            zombieBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(false);
            endlessBtn.GetComponent<ButtonVisualBehaviour>().InteractableOnlyColor(false);
            bottomPanel.SetActive(false);
            facebookCompanyBtn.gameObject.SetActive(false);
            instagramCompanyBtn.gameObject.SetActive(false);
            facebookSoccerBtn.gameObject.SetActive(false);
            instagramSoccerBtn.gameObject.SetActive(false);
            dailyRewardBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs before Start, so it touches only serialized references and PlayerPrefs, never MainRoot.
    /// Listeners added here are runtime listeners, which the RemoveAllListeners calls in OnDisable
    /// clear.
    /// </summary>
    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        playBtn.onClick.AddListener(LoadEndlessGame);
        endlessBtn.onClick.AddListener(LoadEndlessGame);
        zombieBtn.onClick.AddListener(LoadZombieGame);
        customizationBtn.onClick.AddListener(OpenCusomizationPanel);
        customizationCloseBtn.onClick.AddListener(CloseCustomizationPanel);
        settingsBtn.onClick.AddListener(OpenSettings);
        worldCupBtn.onClick.AddListener(LoadWorldCupGame);
        crazyBtn.onClick.AddListener(LoadCrazyGame);
        ePLBtn.onClick.AddListener(EPLClick);
        otherGameSkeletonBtn.onClick.AddListener(LinkToSkeleton);
        otherGameTTUBtn.onClick.AddListener(LinkToTTU);
        otherMazeRaceBtn.onClick.AddListener(LinkToMazeRace);
        otherHoldITBtn.onClick.AddListener(LinkToHoldIT);
        otherShoeLineBtn.onClick.AddListener(LinkToShoeLine);
        otherBlockyWordsBtn.onClick.AddListener(LinkToBlockyWords);
        removeAdsBtn.onClick.AddListener(RemoveAdds);
        // Purchase results come back through these static IAPManager events rather than from
        // BuyNoAdds itself, which is why they are subscribed here and unsubscribed in OnDisable.
        IAPManager.NoAdsPurch += RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;
        dailyRewardBtn.onClick.AddListener(OpenPanelDaily);
        moreGamesBtn.onClick.AddListener(OpenPanelMoreGames);

        // GetInt returns 0 for a missing key, so the button is shown unless the stored value is
        // exactly 1.
        if (PlayerPrefs.GetInt("ads_removed") != 1)
        {
            removeAdsBtn.gameObject.SetActive(true);
        }

        newGameCrazy.onClick.AddListener(StartNewCrazyGame);

        // The social handlers are coroutines because they wait 0.1 seconds before acting, so each
        // click starts one through a lambda.
        facebookCompanyBtn.onClick.AddListener(() => 
        {
            StartCoroutine(FacebookCompany());
        });

        instagramCompanyBtn.onClick.AddListener(() => 
        {
            StartCoroutine(InstagramCompany());
        });

        facebookSoccerBtn.onClick.AddListener(() => 
        {
            StartCoroutine(FacebookScrollSoccer());
        });

        instagramSoccerBtn.onClick.AddListener(() => 
        {
            StartCoroutine(InstagramScrollSoccer());
        });

        continueBackBtn.onClick.AddListener(() => 
        {
            continuePanel.SetActive(false);
        });

        // Gives the EPL new-game button a fixed listener. The World Cup new-game buttons, by
        // contrast, are rewired on each LoadWorldCupGame call.
        newEPLGameBtn.onClick.AddListener(() => 
        {
            StartEPL();
        });
    }
    /// <summary>
    /// Clears the runtime listeners added in OnEnable and in the mode handlers, plus the static
    /// event subscriptions, so a later OnEnable does not stack a second copy of each.
    /// </summary>
    private void OnDisable()
    {
        playBtn.onClick.RemoveAllListeners();
        worldCupBtn.onClick.RemoveAllListeners();
        customizationBtn.onClick.RemoveAllListeners();
        customizationCloseBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();
        continueBtn.onClick.RemoveAllListeners();
        newEasyGameBtn.onClick.RemoveAllListeners();
        endlessBtn.onClick.RemoveAllListeners();
        zombieBtn.onClick.RemoveAllListeners();
        crazyBtn.onClick.RemoveAllListeners();
        ePLBtn.onClick.RemoveAllListeners();
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        otherGameSkeletonBtn.onClick.RemoveAllListeners();
        otherGameTTUBtn.onClick.RemoveAllListeners();
        removeAdsBtn.onClick.RemoveAllListeners();
        IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
        IAPManager.PurchErr -= RemoveAddsErr;

        // Kills the DOTween tweens whose id equals endlessBtn's instance id.
        DOTween.Kill(endlessBtn.GetInstanceID());

        dailyRewardBtn.onClick.RemoveAllListeners();

        newNormalGameBtn.onClick.RemoveAllListeners();
        newHardGameBtn.onClick.RemoveAllListeners();
        newGameCrazy.onClick.RemoveAllListeners();
        facebookCompanyBtn.onClick.RemoveAllListeners();
        instagramCompanyBtn.onClick.RemoveAllListeners();
        facebookSoccerBtn.onClick.RemoveAllListeners();
        instagramSoccerBtn.onClick.RemoveAllListeners();
        otherHoldITBtn.onClick.RemoveAllListeners();
        otherMazeRaceBtn.onClick.RemoveAllListeners();
        otherShoeLineBtn.onClick.RemoveAllListeners();
        otherBlockyWordsBtn.onClick.RemoveAllListeners();
        moreGamesBtn.onClick.RemoveAllListeners();
        continueBackBtn.onClick.RemoveAllListeners();
        newEPLGameBtn.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// With isTutorial false, it only shows the "Play Match" popup. Otherwise, it sets the
    /// Preloader tutorial mode, closes the continue panel and opens team selection in Zombie mode,
    /// dropping the banner.
    /// </summary>
    private void LoadZombieGame()
    {
        if (MainRoot.Instance.userConfig.isTutorial)
        {
            Preloader.tutorialMode = TutorialMode.ZOMBIE;
            continuePanel.SetActive(false);
            chooseTeam.choosenMode = Mode.Zombie;
            chooseTeam.TooglePanel(true);

            FirebaseAnalytics.SetCurrentScreen("Zombie", "Zombie");
            Crashlytics.Log("start_zombie");
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            ServiceIronSource.Instance.CallDestroyBanner();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("Play Match"));
        }
    }
    private void LoadEndlessGame()
    {
        if (MainRoot.Instance.userConfig.isTutorial)
        {
            // Resets the saved endless-run level, parts passed, ad-watched and coins-spent state,
            // so every Endless start from the menu begins a fresh run.
            MainRoot.Instance.userConfig.neLevel = 0;
            MainRoot.Instance.userConfig.nePartsPassed = 0;
            MainRoot.Instance.userConfig.neIsAdWatched = false;
            MainRoot.Instance.userConfig.neAreCoinsSpend = false;

            Preloader.tutorialMode = TutorialMode.ENDLESS;
            continuePanel.SetActive(false);
            chooseTeam.choosenMode = Mode.Endless;
            chooseTeam.TooglePanel(true);

            FirebaseAnalytics.SetCurrentScreen("Endless", "Endless");
            Crashlytics.Log("start_endless");
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
            ServiceIronSource.Instance.CallDestroyBanner();

            // An interstitial shows only above the same ads-rate threshold that Start uses for the
            // banner.
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
            {
                ServiceIronSource.Instance.CallShowInterstitial();
            }

        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("Play Match"));
        }
    }
    /// <summary>
    /// Decides between starting a new World Cup at once and showing the continue panel. In both
    /// cases it then rewires the continue and difficulty buttons for World Cup.
    /// </summary>
    private void LoadWorldCupGame()
    {
        // Configures the shared continue panel for World Cup: its title, plus easy, normal and
        // hard new-game buttons instead of the Crazy and EPL ones.
        if (MainRoot.Instance.userConfig.isTutorial)
        {
            wcTitleTxt.SetActive(true);
            ccTitleTxt.SetActive(false);
            eplTitleTxt.SetActive(false);
            newGameCrazy.gameObject.SetActive(false);
            newEasyGameBtn.gameObject.SetActive(true);
            newNormalGameBtn.gameObject.SetActive(true);
            newHardGameBtn.gameObject.SetActive(true);
            newEPLGameBtn.gameObject.SetActive(false);
        }

        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        // New-start branch. With isTutorial false, this is always taken. With isTutorial true, it
        // is taken only when no cup is in progress, no reward is waiting, normal mode is still
        // locked and team choice was not started. Example: isTutorial true and only
        // isOpenNormalModeWC true skips it and shows the panel so a difficulty can be picked.
        if ((!MainRoot.Instance.userConfig.isWorldCupInProgress &&
                    !MainRoot.Instance.userConfig.wcRewardIsReady &&
                    !MainRoot.Instance.userConfig.isOpenNormalModeWC &&
                    !MainRoot.Instance.userConfig.startedChooseWCTeam) || !MainRoot.Instance.userConfig.isTutorial)
        {
            // A cup needs a player team id; without one, the current team is used.
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
            }

            StartNewWC();

            FirebaseAnalytics.SetCurrentScreen("Table", "Table");
            Crashlytics.Log("start_wc");
        }
        else
        {
            // Continue is offered only when something is saved to resume: a cup in progress, a
            // pending reward, or a started team choice. Otherwise, the panel shows only new-game
            // buttons.
            if (!MainRoot.Instance.userConfig.isWorldCupInProgress && !MainRoot.Instance.userConfig.wcRewardIsReady && !MainRoot.Instance.userConfig.startedChooseWCTeam)
            {
                continueBtn.gameObject.SetActive(false);
            }
            else
            {
                continueBtn.gameObject.SetActive(true);
            }
            wcTitleTxt.SetActive(true);
            ccTitleTxt.SetActive(false);
            continuePanel.SetActive(true);
        }
        // Listeners are removed before being re-added because this method runs on every World Cup
        // click; without the removal, a single press would fire several handlers.
        continueBtn.onClick.RemoveAllListeners();
        newEasyGameBtn.onClick.RemoveAllListeners();
        newNormalGameBtn.onClick.RemoveAllListeners();
        newHardGameBtn.onClick.RemoveAllListeners();
        continueBtn.onClick.AddListener(LoadContinueWCGame);
        newEasyGameBtn.onClick.AddListener(() => { StartNewWCGame(WCComplexity.EASY); });
        // Normal and hard check their unlock flag at click time, not when wired, so unlocking
        // during the session takes effect without rewiring.
        newNormalGameBtn.onClick.AddListener(() =>
        {
            if (!MainRoot.Instance.userConfig.isOpenNormalModeWC)
            {
                popUp.Open(LeanLocalization.GetTranslationText("Finish Amateur"));
            }
            else
            {
                StartNewWCGame(WCComplexity.NORMAL);
            }
        });
        newHardGameBtn.onClick.AddListener(() =>
        {
            if (!MainRoot.Instance.userConfig.isOpenHardModeWC)
            {
                popUp.Open(LeanLocalization.GetTranslationText("Finish Semi-Pro"));
            }
            else
            {
                StartNewWCGame(WCComplexity.HARD);
            }
        });
    }

    /// <summary>
    /// Restores the difficulty from the saved int before resuming. With isTutorial false it loads
    /// the Endless scene; with a started team choice it reopens team selection; otherwise it loads
    /// the Table scene.
    /// </summary>
    private void LoadContinueWCGame()
    {
        wCComplexity = (WCComplexity)MainRoot.Instance.userConfig.wcCurrentComplexity;
        Preloader.tutorialMode = TutorialMode.WC;

        if (!MainRoot.Instance.userConfig.isTutorial)
        {
            Preloader.Instance.LoadNewScene("Endless", 2);
        }
        else if (MainRoot.Instance.userConfig.startedChooseWCTeam)
        {
            continuePanel.SetActive(false);
            chooseTeam.choosenMode = Mode.WorldCup;
            chooseTeam.TooglePanel(true);
        }
        else
        {
            Preloader.Instance.LoadNewScene("Table", 2);

            FirebaseAnalytics.SetCurrentScreen("Table", "Table");
        }

        Crashlytics.Log("continue_wc");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }
    /// <summary>
    /// Clears the cup progress flags, stage and the saved mid-match state, with time back to 60 and
    /// both scores 0, before either loading the Endless scene or opening team selection.
    /// </summary>
    private void StartNewWC()
    {
        Preloader.tutorialMode = TutorialMode.WC;

        MainRoot.Instance.userConfig.isWorldCupInProgress = false;
        MainRoot.Instance.userConfig.wcRewardIsReady = false;
        MainRoot.Instance.userConfig.wcStage = 0;

        MainRoot.Instance.userConfig.saveTimeWC = 60;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;

        if (!MainRoot.Instance.userConfig.isTutorial)
        {
            Preloader.Instance.LoadNewScene("Endless", 2);
        }
        else
        {
            continuePanel.SetActive(false);
            chooseTeam.choosenMode = Mode.WorldCup;
            chooseTeam.TooglePanel(true);
        }

        FirebaseAnalytics.SetCurrentScreen("Table", "Table");
        Crashlytics.Log("start_wc");
    }

    /// <summary>
    /// When a cup or its reward is pending, it first asks for confirmation, and the chosen
    /// complexity is stored only after the player accepts. That path goes through StartNewWC, which
    /// also resets the saved match fields; the direct path below resets only the progress flags and
    /// stage.
    /// </summary>
    private void StartNewWCGame(WCComplexity complexity)
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        if (MainRoot.Instance.userConfig.wcRewardIsReady || MainRoot.Instance.userConfig.isWorldCupInProgress)
        {
            popUp.OpenQuestion(LeanLocalization.GetTranslationText("WCProgress lost"), () =>
            {
                wCComplexity = complexity;
                MainRoot.Instance.userConfig.wcCurrentComplexity = (int)complexity;
                StartNewWC();
            });
        }
        else
        {
            wCComplexity = complexity;
            MainRoot.Instance.userConfig.wcCurrentComplexity = (int)complexity;
            // Same team fallback as in LoadWorldCupGame, so a cup never starts without a player
            // team id.
            if (MainRoot.Instance.userConfig.wcPlayerTeamId == null)
            {
                MainRoot.Instance.userConfig.wcPlayerTeamId = MainRoot.Instance.userConfig.currentPlayerTeam;
            }

            MainRoot.Instance.userConfig.isWorldCupInProgress = false;
            MainRoot.Instance.userConfig.wcRewardIsReady = false;
            MainRoot.Instance.userConfig.wcStage = 0;

            if (!MainRoot.Instance.userConfig.isTutorial)
            {
                Preloader.Instance.LoadNewScene("Endless", 2);
            }
            else
            {
                continuePanel.SetActive(false);
                chooseTeam.choosenMode = Mode.WorldCup;
                chooseTeam.TooglePanel(true);
            }

            FirebaseAnalytics.SetCurrentScreen("Table", "Table");
            Crashlytics.Log("start_wc");
        }
    }

    /// <summary>
    /// Mirrors LoadWorldCupGame for Crazy Cup. With nothing in progress and no reward waiting, it
    /// goes straight to team selection; otherwise it shows the continue panel with only the Crazy
    /// new-game button.
    /// </summary>
    private void LoadCrazyGame()
    {
        if (MainRoot.Instance.userConfig.isTutorial)
        {
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

            wcTitleTxt.SetActive(false);
            ccTitleTxt.SetActive(true);
            eplTitleTxt.SetActive(false);
            newGameCrazy.gameObject.SetActive(true);
            newEasyGameBtn.gameObject.SetActive(false);
            newNormalGameBtn.gameObject.SetActive(false);
            newHardGameBtn.gameObject.SetActive(false);
            newEPLGameBtn.gameObject.SetActive(false);

            if (!MainRoot.Instance.userConfig.ccRewardisReady && !MainRoot.Instance.userConfig.isCrazyModeInProgress)
            {
                MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
                MainRoot.Instance.userConfig.ccRewardisReady = false;
                continuePanel.SetActive(false);
                chooseTeam.choosenMode = Mode.CrazyCup;
                chooseTeam.TooglePanel(true);
            }
            else
            {
                wcTitleTxt.SetActive(false);
                ccTitleTxt.SetActive(true);
                continuePanel.SetActive(true);
                continueBtn.gameObject.SetActive(true);
            }
            // The continue button is shared between modes, so its listener is replaced here to
            // resume Crazy Cup instead of whatever mode set it last.
            continueBtn.onClick.RemoveAllListeners();
            continueBtn.onClick.AddListener(ContinueCrazyGame);
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("Play Match"));
        }
    }

    /// <summary>
    /// Always asks for confirmation, even without saved progress. Only on acceptance does it reset
    /// the Crazy Cup flags and saved match state (time 60, scores 0) and open team selection.
    /// </summary>
    private void StartNewCrazyGame()
    {
        popUp.OpenQuestion(LeanLocalization.GetTranslationText("CCProgress lost"), () =>
        {
            MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
            MainRoot.Instance.userConfig.ccRewardisReady = false;

            MainRoot.Instance.userConfig.saveTimeCC = 60;
            MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
            MainRoot.Instance.userConfig.saveScorePlayerCC = 0;
            MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
            MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
            MainRoot.Instance.userConfig.isSaveLastRoundCC = false;
            continuePanel.SetActive(false);
            chooseTeam.choosenMode = Mode.CrazyCup;
            chooseTeam.TooglePanel(true);

            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
    }

    /// <summary>
    /// Resuming Crazy Cup loads its own menu scene directly; the saved userConfig state is left
    /// untouched.
    /// </summary>
    private void ContinueCrazyGame()
    {
        Preloader.Instance.LoadNewScene("CrazyCupMenu", 0);
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// With isTutorial false, it goes straight to the Endless scene in EPL tutorial mode.
    /// Otherwise, a running season or pending reward shows the continue panel set up for EPL, and
    /// anything else starts a new season.
    /// </summary>
    private void EPLClick()
    {
        if (!MainRoot.Instance.userConfig.isTutorial)
        {
            Preloader.tutorialMode = TutorialMode.EPL;
            Preloader.Instance.LoadNewScene("Endless", 2);
        }
        else
        {
            if (MainRoot.Instance.userConfig.eplIsPlaying || MainRoot.Instance.userConfig.eplRewardReady)
            {
                continuePanel.SetActive(true);
                wcTitleTxt.SetActive(false);
                ccTitleTxt.SetActive(false);
                eplTitleTxt.SetActive(true);
                continueBtn.gameObject.SetActive(true);
                newGameCrazy.gameObject.SetActive(false);
                newEasyGameBtn.gameObject.SetActive(false);
                newNormalGameBtn.gameObject.SetActive(false);
                newHardGameBtn.gameObject.SetActive(false);
                newEPLGameBtn.gameObject.SetActive(true);
                continueBtn.onClick.RemoveAllListeners();
                continueBtn.onClick.AddListener(ContinueEPL);
            }
            else
            {
                StartEPL();
            }
        }
    }

    /// <summary>
    /// Starting EPL marks eplStartNew and clears the playing and reward flags, then opens team
    /// selection. If a season or reward exists, this happens only after the player confirms the
    /// loss.
    /// </summary>
    private void StartEPL()
    {
        if (MainRoot.Instance.userConfig.eplIsPlaying || MainRoot.Instance.userConfig.eplRewardReady)
        {
            popUp.OpenQuestion(LeanLocalization.GetTranslationText("WCProgress lost"), () =>
            {
                MainRoot.Instance.userConfig.eplStartNew = true;
                MainRoot.Instance.userConfig.eplRewardReady = false;
                MainRoot.Instance.userConfig.eplIsPlaying = false;
                chooseTeam.choosenMode = Mode.EPL;
                chooseTeam.TooglePanel(true);
                continuePanel.SetActive(false);
            });
        }
        else
        {
            MainRoot.Instance.userConfig.eplStartNew = true;
            MainRoot.Instance.userConfig.eplRewardReady = false;
            MainRoot.Instance.userConfig.eplIsPlaying = false;
            chooseTeam.choosenMode = Mode.EPL;
            chooseTeam.TooglePanel(true);
            continuePanel.SetActive(false);
        }
    }

    private void ContinueEPL()
    {
        Preloader.Instance.LoadNewScene("EPLTable", -1);
    }

    /// <summary>
    /// The customization panel replaces the main menu rather than overlaying it, so closing must
    /// reactivate mainMenu.
    /// </summary>
    private void OpenCusomizationPanel()
    {
        customizationPanel.SetActive(true);
        mainMenu.SetActive(false);
        FirebaseAnalytics.SetCurrentScreen("Customize", "Menu");
        Crashlytics.Log("panel_customize_open");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

    }

    private void CloseCustomizationPanel()
    {
        customizationPanel.SetActive(false);
        mainMenu.SetActive(true);
        FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        Crashlytics.Log("panel_customize_close");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    private void OpenSettings()
    {
        settingsPanel.SetActive(true);

        FirebaseAnalytics.SetCurrentScreen("Settings", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        Crashlytics.Log("panel_settings_open");
    }

    /// <summary>
    /// Starts the no-ads purchase and logs the click. The outcome arrives later through the
    /// NoAdsPurch or PurchErr events subscribed in OnEnable.
    /// </summary>
    private void RemoveAdds()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        IAPManager.Instance.BuyNoAdds();
        ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("main_menu");
        ServiceGameAnalytics.Instance.LogRemoveAdsClicked("main_menu");
    }
    /// <summary>
    /// Handler for a completed no-ads purchase; it hides the button for this session, while
    /// OnEnable decides visibility from PlayerPrefs next time.
    /// </summary>
    private void RemoveNoAdsBtn()
    {
        removeAdsBtn.gameObject.SetActive(false);
    }
    private void RemoveAddsErr()
    {
        popUp.Open(LeanLocalization.GetTranslationText("CheckInternet"));
    }
    /// <summary>
    /// Also subscribed to UserConfig.OnSoftCurrencyAmountChanged, so the label follows currency
    /// changes made elsewhere.
    /// </summary>
    private void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Back or Escape handling. It does nothing while team selection is active. With no panel open
    /// it asks to quit; otherwise it closes every panel at once rather than only the top one.
    /// </summary>
    public void HardWareBtn()
    {
        if (chooseTeam.IsActive())
        {
            return;
        }

        // All seven panel checks must be false to reach the quit prompt. Example: only the
        // settings panel open sends this to the else branch, which closes it and shows the main
        // menu.
        if (customizationPanel.activeSelf == false && settingsPanel.activeSelf == false && freeGiftPanel.activeSelf == false && popupPanel.activeSelf == false
        && continuePanel.activeSelf == false && DailyRewardManager.Instance.IsPanelOpened() == false && moreGamesPanel.activeSelf == false)
        {
            ApplicationQuit();
        }
        else
        {
            customizationPanel.SetActive(false);
            mainMenu.SetActive(true);
            settingsPanel.SetActive(false);
            // Also hides the settings panel's third child (index 2), so this depends on the child
            // order in the settings hierarchy.
            settingsPanel.transform.GetChild(2).gameObject.SetActive(false);
            freeGiftPanel.SetActive(false);
            popUp.Close();
            continuePanel.SetActive(false);
            DailyRewardManager.Instance.ClosePanel();
            moreGamesPanel.SetActive(false);
        }
    }

    private void OpenPanelDaily()
    {
        DailyRewardManager.Instance.OpenPanel();
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// The more-games panel has no close handler here; HardWareBtn is what hides it.
    /// </summary>
    private void OpenPanelMoreGames()
    {
        moreGamesPanel.SetActive(true);
    }

    /// <summary>
    /// Logs the click to both analytics services, plays the click sound and opens the store page.
    /// It also builds a DynamicLinkComponents value with a store link and a short link.
    /// </summary>
    private void LinkToSkeleton()
    {
        ServiceFirebaseAnalytics.Instance.LogSkeletonClicked();
        ServiceGameAnalytics.Instance.LogSkeletonClicked();
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        // A market: URL opens the app's listing in the device's store app.
        Application.OpenURL("market://details?id=kz.zalritix.skeleton");

        DynamicLinkComponents components = new DynamicLinkComponents(
      new System.Uri("https://play.google.com/store/apps/details?id=kz.zalritix.skeleton"),
      "https://trickybones.page.link/?link=https://play.google.com/store/apps/details?id%3Dkz.zalritix.skeleton&apn=kz.zalritix.skeleton&st=Scroll+Soccer&utm_source=Scroll+Soccer")
        {
            AndroidParameters = new AndroidParameters(
          "kz.zalritix.skeleton")
        };
    }

    /// <summary>
    /// Same pattern as LinkToSkeleton minus the dynamic link: sound, analytics on both services,
    /// then the store page.
    /// </summary>
    private void LinkToTTU()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceFirebaseAnalytics.Instance.LogTTUClicked();
        ServiceGameAnalytics.Instance.LogTTUClicked();
        Application.OpenURL("market://details?id=kz.zalritix.taptounbox");
    }
    private void LinkToMazeRace()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceFirebaseAnalytics.Instance.LogMazeRaceClicked();
        ServiceGameAnalytics.Instance.LogMazeRaceClicked();
        Application.OpenURL("market://details?id=kz.zalritix.racepuzzle");
    }
    private void LinkToHoldIT()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceFirebaseAnalytics.Instance.LogHoldITClicked();
        ServiceGameAnalytics.Instance.LogHoldITClicked();
        Application.OpenURL("market://details?id=kz.zalritix.holder");
    }
    private void LinkToShoeLine()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceFirebaseAnalytics.Instance.LogShoeLineClicked();
        ServiceGameAnalytics.Instance.LogShoeLineClicked();
        Application.OpenURL("market://details?id=kz.zalritix.shoelinerush");
    }
    private void LinkToBlockyWords()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        ServiceFirebaseAnalytics.Instance.LogBlockyWordsClicked();
        ServiceGameAnalytics.Instance.LogBlockyWordsClicked();
        Application.OpenURL("market://details?id=kz.zalritix.blockywords");
    }

    /// <summary>
    /// Plays the click sound, then waits 0.1 seconds before the connection check, which blocks the
    /// frame until the request returns or fails.
    /// </summary>
    private IEnumerator FacebookCompany()
    {
		AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        yield return new WaitForSeconds(0.1f);
        // Without a reachable network, nothing happens: no page opens and no reward is flagged.
        if (isCheckConnection())
        {
            bool isReward = MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "FBCompany").isReward;
            // Pays at most once per entry. The first visit flags the reward in userConfig and arms
            // isClickSocial, and later visits just open the page.
            if (isReward == false)
            {
                isClickSocial = true;
                MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "FBCompany").isReward = true;

                facebookCompanyTxt.gameObject.SetActive(false);
            }
            // Opening the page usually sends the app to the background. Returning to it raises
            // OnApplicationFocus(true), which pays the armed reward.
            Application.OpenURL("https://www.facebook.com/ZalriTixGames/");

            ServiceFirebaseAnalytics.Instance.LogFBClicked();
            ServiceGameAnalytics.Instance.LogFBClicked();
        }
    }

    private IEnumerator InstagramCompany()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        yield return new WaitForSeconds(0.1f);
        if (isCheckConnection())
        {
            bool isReward = MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "InstaCompany").isReward;
            if (isReward == false)
            {
                isClickSocial = true;
                MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "InstaCompany").isReward = true;

                instagramCompanyTxt.gameObject.SetActive(false);
            }

            Application.OpenURL("https://www.instagram.com/zalritixgames/");

            ServiceFirebaseAnalytics.Instance.LogInstaClicked();
            ServiceGameAnalytics.Instance.LogInstaClicked();
        }
    }

    /// <summary>
    /// Like FacebookCompany but for the game's own page. It has no reward label to hide and logs no
    /// analytics.
    /// </summary>
    private IEnumerator FacebookScrollSoccer()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        yield return new WaitForSeconds(0.1f);
        if (isCheckConnection())
        {
            bool isReward = MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "FBSoccer").isReward;
            if (isReward == false)
            {
                isClickSocial = true;
                MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "FBSoccer").isReward = true;
            }

            Application.OpenURL("https://www.facebook.com/scrollsoccer/");
        }
    }

    private IEnumerator InstagramScrollSoccer()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        yield return new WaitForSeconds(0.1f);
        if (isCheckConnection())
        {
            bool isReward = MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "InstaSoccer").isReward;
            if (isReward == false)
            {
                isClickSocial = true;
                MainRoot.Instance.userConfig.socialRewards.Find(x => x.name == "InstaSoccer").isReward = true;
            }

            Application.OpenURL("https://www.instagram.com/scrollsoccer/");
        }
    }

    /// <summary>
    /// Coin popup animation: it fades in over 0.17 seconds from 0.3 scale, grows to 1.2 over 0.25
    /// seconds, settles to 1 over 0.25 seconds, holds 0.5 seconds and hides itself, one second in
    /// total.
    /// </summary>
    private void ScoreGoalDT()
    {
        coinText.gameObject.SetActive(true);
        coinText.transform.localScale = Vector3.one * 0.3f;
        coinText.alpha = 0;
        coinText.DOFade(1, 0.17f);

        Sequence s = DOTween.Sequence();

        s.Append(coinText.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutCubic));
        s.Append(coinText.transform.DOScale(1, 0.25f).SetEase(Ease.InCubic));
        s.AppendInterval(0.5f);
        s.AppendCallback(() =>
        {
            coinText.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Pays 200 soft currency on the first focus gain after a social claim. Example: 1000 becomes
    /// 1200, the label updates and the flag clears, so later focus changes pay nothing.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (isClickSocial && hasFocus)
        {
            MainRoot.Instance.userConfig.softCurrency += 200;
            // The label is written directly because the softCurrency assignment above does not
            // call RenderSoftCurrency here.
            softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
            isClickSocial = false;
            ScoreGoalDT();
        }
    }

    /// <summary>
    /// Quitting needs confirmation; Application.Quit runs only in the accept callback.
    /// </summary>
    private void ApplicationQuit()
    {
		popUp.OpenQuestion(LeanLocalization.GetTranslationText("QuitTheGame"), () =>
        {
            Debug.Log("Application Quit");
            Application.Quit();
        });
    }

    /// <summary>
    /// Synchronous HTTP GET that returns up to the first 80 characters of the body, or an empty
    /// string on any exception. The call blocks the calling thread until the response arrives.
    /// </summary>
    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(resource);
        try
        {
            // GetResponse throws a WebException for error statuses such as 404 or 500, which the
            // catch turns into an empty result.
            using (System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse())
            {
                // Success means a status from 200 to 298 inclusive. Another status that does not
                // throw leaves html empty.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        reader.Read(cs, 0, cs.Length);
                        // Appends all 80 slots, including unfilled ones, which stay '\0'. Example:
                        // a body of "ok" yields "ok" followed by 78 null characters, still
                        // non-empty.
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }
        return html;
    }

    /// <summary>
    /// Treats any non-empty result from GetHtmlFromUri at a fixed address as a live connection; an
    /// exception or a non-success status gives false.
    /// </summary>
    public bool isCheckConnection()
    {
        string htmlText = GetHtmlFromUri("http://google.com");
        if (htmlText == string.Empty)
        {
            return false;
        }
        return true;
    }
}
