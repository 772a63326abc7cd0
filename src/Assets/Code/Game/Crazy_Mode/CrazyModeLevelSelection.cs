/*
 * Runs the crazy-mode level selection screen. On start it either resumes a run already in progress
 * or starts a new one at stage 0. It then spawns one preview per config from ServiceXML and
 * scrolls to the level derived from the stored stage. Scroll callbacks turn the horizontal scroll
 * position into a level index, swap the background sprite, and enable confirm only on the level
 * the player is currently at. Button and IAP handlers are attached in OnEnable and detached in
 * OnDisable, so they live only while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Lean.Localization;
using DG.Tweening;
using Firebase.Analytics;
using Fabric.Crashlytics;
using Firebase.RemoteConfig;

public class CrazyModeLevelSelection: MonoBehaviour
{
    [SerializeField] private GameObject levelSelectionPanel;
    [SerializeField] private Button settingsBtn;
    [SerializeField] private TextMeshProUGUI coinsTxt;
    [SerializeField] private Button confirmBtn;
    [SerializeField] private Button mainMenuBtn;
    [SerializeField] private Transform previewParent;
    [SerializeField] private GameObject levelPreviewPrefab;
    [SerializeField] private Button removeAdsBtn;

    [SerializeField] private PopUpUI popUp;
    [SerializeField] private RateUs rateUs;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject rateUsPanel;
    [SerializeField] private GameObject popUpPanel;
    [Header("Field Background")]
    [SerializeField] private List<Sprite> fieldSprites = new List<Sprite>();
    [SerializeField] private Image backgroundImage;

    /// <summary>
    /// Share of the normalized 0..1 scroll range taken by one level, set to 1 / config count; with
    /// 4 configs each level spans 0.25.
    /// </summary>
    private float scrollValuePerLevel;
    /// <summary>
    /// Index of the level whose background is shown; it starts at levelStage / 3 and then follows
    /// the scroll position.
    /// </summary>
    private int currentLevelIndex;

    private List<CCConfig> ccConfigs;

    private void OnEnable()
    {
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        settingsBtn.onClick.AddListener(ShowSettings);
        mainMenuBtn.onClick.AddListener(ReturnToMainMenu);
        confirmBtn.onClick.AddListener(ConfirmMatch);

        IAPManager.NoAdsPurch += RemoveNoAdsBtn;
        IAPManager.PurchErr += RemoveAddsErr;
        removeAdsBtn.onClick.AddListener(RemoveAdds);
    }

    private void OnDisable()
    {
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        // RemoveAllListeners clears every listener on these buttons, not only the ones added in
        // OnEnable.
        settingsBtn.onClick.RemoveAllListeners();
        mainMenuBtn.onClick.RemoveAllListeners();
        confirmBtn.onClick.RemoveAllListeners();
        removeAdsBtn.onClick.RemoveAllListeners();

        IAPManager.NoAdsPurch -= RemoveNoAdsBtn;
        IAPManager.PurchErr -= RemoveAddsErr;
    }

    private void Start()
    {
        Time.timeScale = 1.0f;

        if (MainRoot.Instance.userConfig.isCrazyModeInProgress)
        {
            InitLevelSelection();
        }
        else
        {
            // A new run resets the stage and the saved star animation counter before TeamSelected
            // marks the run as in progress.
            MainRoot.Instance.userConfig.levelStage = 0;
            PlayerPrefs.SetInt("LastAnimatedStar", 0);
            TeamSelected();
        }

        RenderSoftCurrency();

        if (PlayerPrefs.GetInt("ads_removed") == 1)
        {
            removeAdsBtn.gameObject.SetActive(false);
        }

        // The rate-us panel opens only when it is ready, the player has not opted out, and no
        // crazy-cup reward is pending. Clearing the ready flag keeps it from opening again on the
        // next Start.
        if (MainRoot.Instance.userConfig.rateUsIsReady && !MainRoot.Instance.userConfig.stopShowingRateUs 
            && !MainRoot.Instance.userConfig.ccRewardisReady)
        {
            rateUs.OpenPanel();
            MainRoot.Instance.userConfig.rateUsIsReady = false;
        }

        FirebaseAnalytics.SetCurrentScreen("Menu", "CCMenu");
        Crashlytics.Log("cc_menu");
    }
    
    private void TeamSelected()
    {
        MainRoot.Instance.userConfig.isCrazyModeInProgress = true;
        InitLevelSelection();
    }

    private void InitLevelSelection()
    {
        ccConfigs = ServiceXML.Instance.GetAllCCConfigs();

        for (int i = 0; i < ccConfigs.Count; i++)
        {
            var preview = Instantiate(levelPreviewPrefab, previewParent);
            preview.GetComponent<CrazyModeLevelPreview>().InitCrazyLevelPreview(i);
        }

        // Each level covers three stages, and integer division picks the level: levelStage 7 gives
        // index 2.
        currentLevelIndex = (MainRoot.Instance.userConfig.levelStage / 3);
        scrollValuePerLevel = 1f / ccConfigs.Count;

        StartCoroutine(MoveScrollToDefaultPosition());
    }

    private System.Collections.IEnumerator MoveScrollToDefaultPosition()
    {
        // Waiting until the end of the frame lets the freshly spawned previews be laid out before
        // the parent is shifted by 1100 units per level, so index 2 moves it to x = -2200.
        yield return new WaitForEndOfFrame();
        CSRectTransform.SetAnchoredX(previewParent.GetComponent<RectTransform>(), -1100f * currentLevelIndex);
        SetBackgroundImage(currentLevelIndex);
    }

    public void OnLevelPreviewScrollValueChanged(Vector2 value)
    {
        // Worked example: with 4 configs and x = 0.6, 0.6 / 0.25 = 2.4 floors to level 2. With x =
        // 1.0 the result is 4, which the check below clamps to 3.
        int levelNumber = Mathf.FloorToInt(value.x / scrollValuePerLevel);
        if (levelNumber < 0)
        {
            levelNumber = 0;
        }

        if (levelNumber > ccConfigs.Count - 1)
        {
            levelNumber = ccConfigs.Count - 1;
        }

        if (levelNumber != currentLevelIndex)
        {
            SetBackgroundImage(levelNumber);
            currentLevelIndex = levelNumber;
        }

        // Other levels can be browsed, but confirm is enabled only on the level that matches the
        // current stage.
        if (currentLevelIndex == (MainRoot.Instance.userConfig.levelStage / 3))
        {
            confirmBtn.interactable = true;
        }
        else
        {
            confirmBtn.interactable = false;
        }
    }

    private void ShowSettings()
    {
        settingsPanel.SetActive(true);
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }


    private void RenderSoftCurrency()
    {
        coinsTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    private void ConfirmMatch()
    {
        // Sets the static tutorial mode to CC before asking the preloader to load the CrazyCup
        // scene.
        Preloader.tutorialMode = TutorialMode.CC;
        Preloader.Instance.LoadNewScene("CrazyCup", 0);

        AkSoundEngine.PostEvent("ButtonUI", gameObject);

        FirebaseAnalytics.SetCurrentScreen("CrazyCup", "CrazyCup");
        Crashlytics.Log("start_cc");
        ServiceIronSource.Instance.CallDestroyBanner();
    }

    private void ReturnToMainMenu()
    {
        Preloader.Instance.LoadNewScene("Menu", 0);
        FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Crashlytics.Log("quit_crazy_cup_to_menu");
    }

   
    private void SetBackgroundImage(int levelNumber)
    {
        // The sprite changes only when a sprite exists for that index; otherwise the previous
        // sprite stays, but the fade still runs.
        if (levelNumber < fieldSprites.Count)
        {
            backgroundImage.sprite = fieldSprites[levelNumber];
        }
        // Sets a grey tint at alpha 153 (0.6 of 255), then tweens it to full opacity over half a
        // second.
        backgroundImage.color = new Color32(200, 200, 200, 153);
        backgroundImage.DOFade(1.0f, 0.5f);
    }

    private void RemoveAdds()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        IAPManager.Instance.BuyNoAdds();
        ServiceFirebaseAnalytics.Instance.LogRemoveAdsClicked("cc_menu");
        ServiceGameAnalytics.Instance.LogRemoveAdsClicked("cc_menu");
    }

    private void RemoveNoAdsBtn()
    {
        removeAdsBtn.gameObject.SetActive(false);
    }

    private void RemoveAddsErr()
    {
        // A purchase error shows the localized "CheckInternet" text in the pop-up.
        popUp.Open(LeanLocalization.GetTranslationText("CheckInternet"), null);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWareBtn();
        }
    }

    private void HardWareBtn()
    {
        // Escape loads the Menu scene only when the settings, pop-up and rate-us panels are all
        // closed. Otherwise it closes all of them, plus the daily reward panel, and stays on this
        // screen.
        if (!settingsPanel.activeSelf && !popUpPanel.activeSelf && !rateUsPanel.activeSelf)
        {
            Preloader.Instance.LoadNewScene("Menu", 0);
        }
        else
        {
            settingsPanel.SetActive(false);
            popUp.Close();
            rateUsPanel.SetActive(false);
            DailyRewardManager.Instance.ClosePanel();
        }
    }
}
