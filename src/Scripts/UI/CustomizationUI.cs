/*
 * Drives the customization screen where the player browses, buys and equips team, ball and field
 * skins. Start builds four horizontal preview scrolls from the ServiceXML catalogs, giving each
 * preview a colored or BW sprite by ownership. The public scroll handlers turn a scroll fraction
 * into an index, enlarge that preview and set up the confirm and price buttons. One confirm button
 * is rewired whenever the tab or sub-tab changes. Purchases, ad unlocks, random draws, pack
 * purchases and daily rewards all write ownership and selection into MainRoot.Instance.userConfig,
 * then recolor the preview found by its id-based name.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;
using UnityEngine.Purchasing;
using Lean.Localization;
using Fabric.Crashlytics;

/// <summary>
/// Managing UI components in Customization for team, ball, field and playerPrefs for buying and selecting of skins.
/// </summary>
public class CustomizationUI : MonoBehaviour
{
    /// <summary>
    /// Raised by the confirm handlers when the focused item's priceType is "dailyreward". Because
    /// the field is static, one subscriber list is shared by every instance of this class. The
    /// handlers invoke it only when at least one subscriber exists.
    /// </summary>
    public delegate void DailyClick();
    public static DailyClick dailyClicked;

    #region UI Panel
    /// <summary>
    /// Root of the whole screen; CloseCustomizationPanel deactivates it.
    /// </summary>
    [Header("Main")]
	[SerializeField]
	private GameObject customizationPanel = null;

    [SerializeField]
    private GameObject mainMenuPanel = null;

    /// <summary>
    /// Opened by ShowSettings.
    /// </summary>
    [SerializeField]
    private GameObject settingsPanel = null;

    /// <summary>
    /// The three category tabs. The Activate*Panel methods draw the active tab in whiteColor and
    /// the other two in tintColor, for both the button image and its label.
    /// </summary>
    [SerializeField] 
    private Button teamsBTN = null;
    
    [SerializeField] 
    private Button ballsBTN = null;
    
	[SerializeField]
	private Button fieldsBTN = null;

    [SerializeField]
    private Button settingsBTN = null;

    /// <summary>
    /// Shows the coin balance. RenderSoftCurrency rewrites it in Start and again on each
    /// UserConfig.OnSoftCurrencyAmountChanged while the component is enabled.
    /// </summary>
    [SerializeField]
	private TextMeshProUGUI softCurrencyTxt = null;

	/// <summary>
	/// Three looks for the confirm button: owned but not equipped (purchased), not owned, and owned
	/// and currently equipped (selected).
	/// </summary>
	[SerializeField]
	private Sprite confirmBtnPurchasedState = null;

	[SerializeField]
	private Sprite confirmBtnNotPurchasedState = null;

	[SerializeField]
	private Sprite confirmBtnSelectedState = null;
    /// <summary>
    /// Price widgets under the confirm button. The refresh code shows the one matching the focused
    /// item's priceType (coins, ad, money or daily) and hides all four for owned items.
    /// </summary>
    [SerializeField]
    private GameObject buttonForCoins = null;
    /// <summary>
    /// Shows the coin price of the focused coin-priced item.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI buttonForCoinsTxt = null;
    [SerializeField]
    private GameObject buttonForAdd = null;
    /// <summary>
    /// Shows ad progress as watched/needed for ad-priced items.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI buttonForAddTxt = null;
    /// <summary>
    /// Two states of the ad price button. AdLoadedCallback and AdLoading toggle them as the
    /// rewarded video becomes ready or starts loading.
    /// </summary>
    [SerializeField]
    private GameObject buttonForAddAvailable = null;
    [SerializeField]
    private GameObject buttonForAddLoading = null;
    [SerializeField]
    private GameObject buttonForDaily = null;
    [SerializeField]
    private GameObject buttonForMoney = null;
    #endregion
    #region UI Team Panel

    [Header("Team Skin Panel")]
	[SerializeField]
	private GameObject teamSkinsPanel = null;

	/// <summary>
	/// Content transforms whose children are the team previews. Each child is named with its
	/// catalog id, and its first child is the equipped marker. Find(id) and GetChild(0) elsewhere
	/// depend on both of these facts.
	/// </summary>
	[SerializeField]
	private Transform teamWCPreviewScroll = null;
    [SerializeField]
    private Transform teamCrazyPreviewScroll = null;

    /// <summary>
    /// Shared by both team scrolls. The prefab needs an Image and at least one child to serve as
    /// the marker.
    /// </summary>
    [SerializeField]
	private GameObject teamPreviewPrefab = null;

	[SerializeField]
	private TextMeshProUGUI teamNameTXT = null;

    /// <summary>
    /// Sub-tabs that choose between the World Cup and crazy team lists inside the teams tab.
    /// </summary>
    [SerializeField]
    private Button worldCupBTN = null;
    [SerializeField]
    private Button crazyBTN = null;

    /// <summary>
    /// Which of these two panels is active decides which team list OnEnable, ActivateTeamsPanel,
    /// BuyRandom and the ad callback work on.
    /// </summary>
    [SerializeField]
    private GameObject worldCupPanel = null;
    [SerializeField]
    private GameObject crazyPanel = null;

    /// <summary>
    /// Preview sprites fetched from ServiceSprites by the Fill methods. Lookups match a sprite's
    /// name against a catalog id, so a sprite is only found when it is named exactly like its item.
    /// </summary>
    private List<Sprite> teamColoredPreviewList = new List<Sprite>();
	private List<Sprite> teamBWPreviewList = new List<Sprite>();
    private List<Sprite> teamCrazyColoredPreviewList = new List<Sprite>();
    private List<Sprite> teamCrazyBWPreviewList = new List<Sprite>();

    /// <summary>
    /// Index of the enlarged preview in each team scroll. The Fill methods reset it to 0 and the
    /// scroll handlers move it. The confirm, refresh and ad code read the catalog entry at this
    /// index.
    /// </summary>
    private int currentTeamIndex;
    private int currentCrazyTeamIndex;
    #endregion
    #region UI Balls Panel

    [Header("Balls Skin Panel")]
    [SerializeField] 
    private GameObject ballSkinsPanel = null;
    
    [SerializeField] 
    private Transform ballPreviewScroll = null;
    
    [SerializeField] 
    private GameObject ballPreviewPrefab = null;
    
    [SerializeField] 
    private TextMeshProUGUI ballNameTXT = null;

    /// <summary>
    /// Colored and BW ball previews, matched to catalog items by sprite name.
    /// </summary>
    private List<Sprite> ballColoredPreviewList = new List<Sprite>();
    private List<Sprite> ballBWPreviewList = new List<Sprite>();

    /// <summary>
    /// Index of the enlarged ball preview; ActivateBallsPanel reuses it, so it keeps its value
    /// across tab switches.
    /// </summary>
    private int currentBallIndex;
    #endregion
    #region UI Fields Panel

    [Header("Fields Skin Panel")]
	[SerializeField]
	private GameObject fieldsPanel = null;

	[SerializeField]
	private Transform fieldPreviewScroll = null;

	[SerializeField]
	private GameObject fieldPreviewPrefab = null;

	[SerializeField]
	private TextMeshProUGUI fieldNameTXT = null;

    /// <summary>
    /// Colored and BW field previews, matched to catalog items by sprite name.
    /// </summary>
    private List<Sprite> fieldColoredPreviewList = new List<Sprite>();
    private List<Sprite> fieldBWPreviewList = new List<Sprite>();

	/// <summary>
	/// Index of the enlarged field preview; ActivateFieldsPanel reuses it, so it keeps its value
	/// across tab switches.
	/// </summary>
	private int currentFieldIndex;
    #endregion

    #region Changing Scroll between float values

    /// <summary>
    /// Share of the 0..1 horizontal scroll position taken by one preview, set in the Fill methods.
    /// For example, 10 previews give 0.1, so a position of 0.37 maps to index 3.
    /// </summary>
    private float scrollValuePerTeam;
    private float scrollValuePerCrazyTeam;
    private float scrollValuePerBall;
	private float scrollValuePerField;
    #endregion
    #region Colors

    /// <summary>
    /// Half-transparent white for inactive tabs and sub-tabs. whiteColor marks the active one, and
    /// oneVector is the normal preview scale; the focused preview uses 1.3 times it.
    /// </summary>
    private Color tintColor = new Color(1, 1, 1, 0.5f);
	private Color whiteColor = Color.white;
	private Vector3 oneVector = Vector3.one;
    #endregion
    #region UI Buttons

    [Header("Bottom Buttons")]
	[SerializeField]
	private Button confirmChoiceBTN = null;

	/// <summary>
	/// Plays a rewarded video for coins through WatchAd. It is hidden while adLoading is shown.
	/// </summary>
	[SerializeField]
	private Button adBTN = null;

	/// <summary>
	/// Buys a random unowned coin-priced item of the shown category. Its label shows the price from
	/// RandomPurchasePrice, and it is disabled while the draw animation runs.
	/// </summary>
	[SerializeField]
	private Button randomBTN = null;

	[SerializeField] 
	private Button backBTN = null;

	/// <summary>
	/// Shown only until the "shared" PlayerPrefs key exists; ShareScreenshotWithText writes that
	/// key.
	/// </summary>
	[SerializeField] 
	private Button shareBTN = null;

	[SerializeField]
	private GameObject adLoading = null;
    #endregion
    #region PopUp
    [Header("PopUp Panel")]
    [SerializeField]
    private PopUpUI popUp = null;
    #endregion
    #region UI Random Purchase Panel

    /// <summary>
    /// Overlay for the random draw. The children of randomScrollParent are the sliding slots that
    /// RandomPurchaseCoroutine reuses on every draw.
    /// </summary>
    [Header("Random Purchase Panel")]
	[SerializeField]
	private GameObject randomPurchasePanel = null;

	[SerializeField] 
	private Transform randomScrollParent = null;

	/// <summary>
	/// Coin cost of a random draw for each section key. BuyRandom charges by the same key it passes
	/// to the coroutine, and the Activate/Switch methods print these values on randomBTN; for
	/// example, the fields tab shows 1500.
	/// </summary>
	private Dictionary<string, int> RandomPurchasePrice = new Dictionary<string, int>
	{
		{"WCteam", 200},
		{"crazyteam", 500},
		{"ball", 500},
		{"field", 1500}
	};
    #endregion
    #region Field Background

    /// <summary>
    /// Menu background art. SetBackgroundImage expects two sprites per field, in pairs starting at
    /// even indices, and four images; images 0-1 and 2-3 each receive the same pair.
    /// </summary>
    [Header("Field Background")]
    [SerializeField]
    private List<Sprite> fieldSprites = new List<Sprite>();
    [SerializeField]
    private List<Image> backgroundImages = new List<Image>();
    #endregion

    /// <summary>
    /// Pack offer. packBTN and packPanelBuyBTN both call BuyPack. packPanel opens when a
    /// money-priced item is confirmed, and its cancel button only closes it.
    /// </summary>
    [Header("Packs")]
    [SerializeField]
    private Button packBTN = null;
    [SerializeField]
    private TextMeshProUGUI packBtnTXT = null;

    [SerializeField]
    private GameObject packPanel = null;
    [SerializeField]
    private Button packPanelBuyBTN = null;
    [SerializeField]
    private TextMeshProUGUI packPanelBuyBtnTXT = null;
    [SerializeField]
    private Button packPanelCancelBTN = null;


    //for screenshot
    [SerializeField]
    private Texture2D screenshot = null;

    //methods
    void Start()
    {
        // Unity runs OnEnable before Start, so ActivateTeamsPanel here replaces the confirm
        // listener chosen in OnEnable and opens on the teams tab. The refresh it triggers reads
        // the catalog at index 0, since the indices still hold their default.
        ActivateTeamsPanel();

        // The Fill methods instantiate previews without clearing the scrolls. This relies on Start
        // running only once per component; calling them again would duplicate children.
        FillWorldCupTeamsScroll();
        FillCrazyTeamsScroll();
		FillBallScroll();
		FillFieldScroll();

		RenderSoftCurrency();

		SetBackgroundImage();

        // The share reward can be taken only once per install, because the key is written when
        // sharing.
        this.shareBTN.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));

        // If no rewarded video is ready yet, the ad buttons start in their loading state.
        // AdLoadedCallback switches them back once the service reports a loaded video.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }

    }
    void OnEnable()
    {
        #region ButtonListeners
        // Listeners are added here and removed in OnDisable, so toggling the object does not stack
        // duplicate handlers. Each tab click also plays the ButtonUI sound.
        this.teamsBTN.onClick.AddListener(() => {
			ActivateTeamsPanel();
			AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
		});
        this.ballsBTN.onClick.AddListener(() => {
            ActivateBallsPanel();
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
        this.fieldsBTN.onClick.AddListener(() => {
            ActivateFieldsPanel();
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
        this.worldCupBTN.onClick.AddListener(() => {
            SwitchToWorldCupteams();
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
        this.crazyBTN.onClick.AddListener(() => {
            SwitchToCrazyTeams();
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
        this.packPanelCancelBTN.onClick.AddListener(() => {
            packPanel.SetActive(false);
            AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        });
        this.randomBTN.onClick.AddListener(BuyRandom);
        this.adBTN.onClick.AddListener(WatchAd);
        this.backBTN.onClick.AddListener(CloseCustomizationPanel);
        this.settingsBTN.onClick.AddListener(ShowSettings);
        this.shareBTN.onClick.AddListener(ShareScreenshotWithText);
        // Points confirm at the category whose panel is active when the component is enabled. The
        // ball and field panels are checked first; after that, worldCupPanel alone picks between
        // World Cup and crazy teams.
        if (ballSkinsPanel.activeSelf) this.confirmChoiceBTN.onClick.AddListener(ConfirmBallChoice);
        else if (fieldsPanel.activeSelf) this.confirmChoiceBTN.onClick.AddListener(ConfirmFieldChoice);
        else if (worldCupPanel.activeSelf) this.confirmChoiceBTN.onClick.AddListener(ConfirmTeamChoice);
        else this.confirmChoiceBTN.onClick.AddListener(ConfirmCrazyTeamChoice);
        #endregion

        // Adds the pack buy listeners on every enable; OnDisable clears them again.
        InitPacks();

        // Keeps the coin label in sync with any balance change made elsewhere while the screen is
        // enabled.
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        // The ad service callbacks drive the available and loading states of both ad buttons.
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
        // Called by IAPManager once the pack purchase succeeds; see PackPurchaised.
        IAPManager.NinjaPackPurch += PackPurchaised;
        // Daily reward claims arrive with an item id; RefreshScorlls recolors that item.
        DailyRewardManager.rewardClaimed += RefreshScorlls;

    }
    void OnDisable()
    {
        // RemoveAllListeners removes only listeners added from code, so any listeners set in the
        // Inspector stay.
        this.teamsBTN.onClick.RemoveAllListeners();
        this.ballsBTN.onClick.RemoveAllListeners();
        this.fieldsBTN.onClick.RemoveAllListeners();
        this.worldCupBTN.onClick.RemoveAllListeners();
        this.crazyBTN.onClick.RemoveAllListeners();
        this.confirmChoiceBTN.onClick.RemoveAllListeners();
        this.adBTN.onClick.RemoveAllListeners();
        this.randomBTN.onClick.RemoveAllListeners();
        this.backBTN.onClick.RemoveAllListeners();
        this.settingsBTN.onClick.RemoveAllListeners();
        this.shareBTN.onClick.RemoveAllListeners();

        // Each subscription made in OnEnable is undone here, so a disabled or destroyed screen is
        // no longer called by UserConfig, the ad service, IAPManager or DailyRewardManager.
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);

        this.packBTN.onClick.RemoveAllListeners();
        this.packPanelBuyBTN.onClick.RemoveAllListeners();
        this.packPanelCancelBTN.onClick.RemoveAllListeners();
        IAPManager.NinjaPackPurch -= PackPurchaised;
        DailyRewardManager.rewardClaimed -= RefreshScorlls;
    }

    /// <summary>
    /// Builds one preview per World Cup team in catalog order, so child index i matches teams[i].
    /// Owned teams get the colored sprite and the others the BW one. The equipped team's marker
    /// child is turned on.
    /// </summary>
    void FillWorldCupTeamsScroll()
    {
        this.teamColoredPreviewList = ServiceSprites.Instance.GetTeamColoredPreviews();
        this.teamBWPreviewList = ServiceSprites.Instance.GetTeamBWPreviews();

        for (int i = 0; i < ServiceXML.Instance.teams.Count; i++)
        {
            GameObject teamPreview = Instantiate(teamPreviewPrefab, teamWCPreviewScroll);

            if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[i].id))
            {
				// Find runs the lambda at once, so capturing the loop variable i is safe here.
				teamPreview.GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.teams[i].id);
            }
            else
            {
				teamPreview.GetComponent<Image>().sprite = teamBWPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.teams[i].id);
            }

            // The id becomes the GameObject name; Transform.Find(id) in the purchase and refresh
            // code depends on it.
            teamPreview.name = ServiceXML.Instance.teams[i].id;

			string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

			// currentPlayerTeam is one id shared by both team lists, so at most one preview across
			// both scrolls has its marker on after filling.
			if (currentTeam == ServiceXML.Instance.teams[i].id)
			{
				teamPreview.transform.GetChild(0).gameObject.SetActive(true);
			}
        }


		// The first preview starts enlarged, matching currentTeamIndex 0.
		teamWCPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

		currentTeamIndex = 0;

		// One step per team. For example, 16 teams give 1/16 = 0.0625.
		this.scrollValuePerTeam = 1.0f / ServiceXML.Instance.teams.Count;
    }

    /// <summary>
    /// Works like the World Cup fill, except that the "Mascot" entry gets no preview until it is
    /// owned. Without it, the scroll has one child fewer than the catalog.
    /// </summary>
    void FillCrazyTeamsScroll()
    {
        this.teamCrazyColoredPreviewList = ServiceSprites.Instance.GetCrazyTeamColoredPreviews();
        this.teamCrazyBWPreviewList = ServiceSprites.Instance.GetCrazyTeamBWPreviews();

        for (int i = 0; i < ServiceXML.Instance.crazyTeams.Count; i++)
        {
            // The skipped entry still takes a catalog index, so later entries no longer share
            // their child index with their catalog index.
            if (ServiceXML.Instance.crazyTeams[i].id == "Mascot" && !MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
            {
                continue;
            }
            GameObject teamPreview = Instantiate(teamPreviewPrefab, teamCrazyPreviewScroll);

            if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[i].id))
            {
                teamPreview.GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.crazyTeams[i].id);
            }
            else
            {
                teamPreview.GetComponent<Image>().sprite = teamCrazyBWPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.crazyTeams[i].id);
            }

            teamPreview.name = ServiceXML.Instance.crazyTeams[i].id;

			string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

			if (currentTeam == ServiceXML.Instance.crazyTeams[i].id)
			{
				teamPreview.transform.GetChild(0).gameObject.SetActive(true);
			}
        }


		teamCrazyPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

		currentCrazyTeamIndex = 0;

        // The step follows the real child count. With 9 catalog entries and no Mascot there are 8
        // previews, so the step is 1/8 = 0.125 rather than 1/9.
        if(MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
        {
            this.scrollValuePerCrazyTeam = 1.0f / ServiceXML.Instance.crazyTeams.Count;
        }
        else
        {
            this.scrollValuePerCrazyTeam = 1.0f / (ServiceXML.Instance.crazyTeams.Count - 1);
        }
    }

    /// <summary>
    /// Same pattern for balls, with "RedCupBall" held back until owned.
    /// </summary>
    void FillBallScroll()
    {
        this.ballColoredPreviewList = ServiceSprites.Instance.GetBallColoredPreviews();
        this.ballBWPreviewList = ServiceSprites.Instance.GetBallBWPreviews();

        for (int i = 0; i < ServiceXML.Instance.balls.Count; i++)
        {
            if (ServiceXML.Instance.balls[i].id == "RedCupBall" && !MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
            {
                continue;
            }
            GameObject ballPreview = Instantiate(ballPreviewPrefab, ballPreviewScroll);

            if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[i].id))
            {
                ballPreview.GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.balls[i].id);
            }
            else
            {
                ballPreview.GetComponent<Image>().sprite = ballBWPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.balls[i].id);
            }

            ballPreview.name = ServiceXML.Instance.balls[i].id;

            string currentBall = MainRoot.Instance.userConfig.currentBall;

            if (currentBall == ServiceXML.Instance.balls[i].id)
            {
                ballPreview.transform.GetChild(0).gameObject.SetActive(true);
            }
        }


        ballPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

        currentBallIndex = 0;

        // With 12 balls and RedCupBall not owned, 11 previews exist and the step is 1/11, about
        // 0.0909.
        if(MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
        {
            this.scrollValuePerBall = 1.0f / ServiceXML.Instance.balls.Count;
        }
        else
        {
            this.scrollValuePerBall = 1.0f / (ServiceXML.Instance.balls.Count - 1);
        }
    }

    /// <summary>
    /// Same pattern for fields, with "SnowField" held back until owned.
    /// </summary>
    void FillFieldScroll()
	{
        this.fieldColoredPreviewList = ServiceSprites.Instance.GetFieldColoredPreviews();
        this.fieldBWPreviewList = ServiceSprites.Instance.GetFieldBWPreviews();

        for (int i = 0; i < ServiceXML.Instance.fields.Count; i++)
        {
            if (ServiceXML.Instance.fields[i].id == "SnowField" && !MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
            {
                continue;
            }
            GameObject fieldPreview = Instantiate(fieldPreviewPrefab, fieldPreviewScroll);

            if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[i].id))
            {
                fieldPreview.GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.fields[i].id);
            }
            else
            {
                fieldPreview.GetComponent<Image>().sprite = fieldBWPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.fields[i].id);
            }

            fieldPreview.name = ServiceXML.Instance.fields[i].id;

            string currentField = MainRoot.Instance.userConfig.currentField;

            if (currentField == ServiceXML.Instance.fields[i].id)
            {
                fieldPreview.transform.GetChild(0).gameObject.SetActive(true);
            }
        }


		fieldPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

		currentFieldIndex = 0;

        // With 11 fields and SnowField not owned, 10 previews exist and the step is 0.1.
        if(MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
        {
            this.scrollValuePerField = 1.0f / ServiceXML.Instance.fields.Count;
        }
        else
        {
            this.scrollValuePerField = 1.0f / (ServiceXML.Instance.fields.Count - 1);
        }
    }

    /// <summary>
    /// Turns the horizontal scroll position into a preview index, then refreshes the focus, the
    /// name label and the confirm and price UI. Only value.x is read.
    /// </summary>
    public void OnNormalTeamScrollValueChanged(Vector2 value)
    {
        // With a step of 0.0625, a value.x of 0.37 gives floor(5.92) = 5. Positions just below 0
        // or exactly at 1.0 give -1 or 16, which the clamps below pull back to 0 and 15.
        int number = Mathf.FloorToInt(value.x / scrollValuePerTeam);

        if (number < 0)
            number = 0;
        if (number > ServiceXML.Instance.teams.Count - 1)
            number = ServiceXML.Instance.teams.Count - 1;

        // Shrinks the old focus before the index moves, so only the focused preview stays
        // enlarged.
        teamWCPreviewScroll.GetChild(currentTeamIndex).localScale = oneVector;

		currentTeamIndex = number;

        teamWCPreviewScroll.GetChild(currentTeamIndex).localScale = 1.3f * oneVector;

        teamNameTXT.text = ServiceXML.Instance.teams[number].name;

        // Owned items get the selected or purchased confirm sprite and no price button. Unowned
        // items get the not-purchased sprite plus the single price button for their priceType. A
        // priceType outside the four handled strings leaves the sprite and the buttons as they
        // were.
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
        {
            string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

            // Equipped shows the selected sprite; owned but not equipped shows the purchased
            // sprite.
            if (ServiceXML.Instance.teams[currentTeamIndex].id == currentTeam)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
            }
            else
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            }
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            // The coin label is refreshed every time, because one price button is shared by all
            // items.
            buttonForCoinsTxt.text = ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            // Shows ad progress as watched/needed, for example "2/5". The counter is
            // customizationAdsWatched, which all ad-priced items share.
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            // Money items show only the money button; its price is not set here.
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);
        }
    }

    /// <summary>
    /// Same mapping for the crazy scroll. The upper clamp is Count-1 when Mascot is owned and
    /// Count-2 when it is not, matching the number of previews FillCrazyTeamsScroll created.
    /// </summary>
    public void OnCrazyTeamScrollValueChanged(Vector2 value)
    {
        // With 9 entries and no Mascot the step is 0.125. A value.x of 0.8 gives floor(6.4) = 6,
        // and 1.0 gives 8, which is clamped to 7.
        int number = Mathf.FloorToInt(value.x / scrollValuePerCrazyTeam);

        if (number < 0)
            number = 0;
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains("Mascot"))
        {
            if (number > ServiceXML.Instance.crazyTeams.Count - 1)
                number = ServiceXML.Instance.crazyTeams.Count - 1;
        } else
        {
            if (number > ServiceXML.Instance.crazyTeams.Count - 2)
                number = ServiceXML.Instance.crazyTeams.Count - 2;
        }

        teamCrazyPreviewScroll.GetChild(currentCrazyTeamIndex).localScale = oneVector;

        currentCrazyTeamIndex = number;

        teamCrazyPreviewScroll.GetChild(currentCrazyTeamIndex).localScale = 1.3f * oneVector;

        teamNameTXT.text = ServiceXML.Instance.crazyTeams[number].name;

        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

            if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id == currentTeam)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
            }
            else
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            }
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);

        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);

        }

    }

    /// <summary>
    /// Ball version of the scroll mapping. The clamp depends on whether RedCupBall is owned, since
    /// only then does it have a preview.
    /// </summary>
    public void OnBallScrollValueChanged(Vector2 value)
	{
		// With 12 balls, no RedCupBall and a step of 1/11, a value.x of 0.5 gives floor(5.5) = 5,
		// and 1.0 gives 11, which is clamped to 10.
		int number = Mathf.FloorToInt(value.x / scrollValuePerBall);

		if (number < 0)
			number = 0;
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains("RedCupBall"))
        {
            if (number > ServiceXML.Instance.balls.Count - 1)
		        number = ServiceXML.Instance.balls.Count - 1;
        } else
        {
            if (number > ServiceXML.Instance.balls.Count - 2)
                number = ServiceXML.Instance.balls.Count - 2;
        }
        

		ballPreviewScroll.GetChild(currentBallIndex).localScale = oneVector;
        
		currentBallIndex = number;

        ballPreviewScroll.GetChild(currentBallIndex).localScale = 1.3f * oneVector;

        ballNameTXT.text = ServiceXML.Instance.balls[number].name;

        if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            string currentBall = MainRoot.Instance.userConfig.currentBall;

            if (ServiceXML.Instance.balls[currentBallIndex].id == currentBall)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
            }
            else
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            }
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);

        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);

        }
    }	

	/// <summary>
	/// Field version of the scroll mapping. The clamp depends on whether SnowField is owned.
	/// </summary>
	public void OnFieldScrollValueChanged(Vector2 value)
	{
		// With 11 fields, no SnowField and a step of 0.1, a value.x of 0.95 gives 9. That is also
		// the upper clamp Count-2.
		int number = Mathf.FloorToInt(value.x / scrollValuePerField);

		if (number < 0)
			number = 0;
		if (MainRoot.Instance.userConfig.purchasedFields.Contains("SnowField"))
		{
            if (number > ServiceXML.Instance.fields.Count - 1)
			    number = ServiceXML.Instance.fields.Count - 1;
        } else
        {
            if (number > ServiceXML.Instance.fields.Count - 2)
                number = ServiceXML.Instance.fields.Count - 2;
        }
        

		// Shrinks the old field focus before moving the index, so only the new focus ends up
		// enlarged.
		fieldPreviewScroll.GetChild(currentFieldIndex).localScale = oneVector;

		currentFieldIndex = number;

        fieldPreviewScroll.GetChild(currentFieldIndex).localScale = 1.3f * oneVector;

        fieldNameTXT.text = ServiceXML.Instance.fields[number].name;

		if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
		{
			string currentField = MainRoot.Instance.userConfig.currentField;

			if (ServiceXML.Instance.fields[currentFieldIndex].id == currentField)
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
			}
			else
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
			}
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
		else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
		{
			confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);
        }

    }

    /// <summary>
    /// Shows the teams tab, then hands off to the World Cup or crazy switch according to which
    /// sub-panel was last active. That switch rewires confirm, refreshes its state and sets the
    /// random price label.
    /// </summary>
    void ActivateTeamsPanel()
	{
        teamSkinsPanel.SetActive(true);
        ballSkinsPanel.SetActive(false);
		fieldsPanel.SetActive(false);

		teamsBTN.GetComponent<Image>().color = whiteColor;
		teamsBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

		ballsBTN.GetComponent<Image>().color = tintColor;
		ballsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		fieldsBTN.GetComponent<Image>().color = tintColor;
		fieldsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

        // The sub-panel state survives tab switches, so returning to teams reopens the list last
        // shown.
        if (worldCupPanel.activeSelf)
        {
            SwitchToWorldCupteams();
        } else
        {
            SwitchToCrazyTeams();
        }
		
	}

    /// <summary>
    /// Shows the balls tab, points confirm at ConfirmBallChoice and rebuilds the confirm and price
    /// UI for currentBallIndex.
    /// </summary>
    void ActivateBallsPanel()
    {
        teamsBTN.GetComponent<Image>().color = tintColor;
		teamsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		ballsBTN.GetComponent<Image>().color = whiteColor;
		ballsBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

		fieldsBTN.GetComponent<Image>().color = tintColor;
		fieldsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		ballSkinsPanel.SetActive(true);
		teamSkinsPanel.SetActive(false);
		fieldsPanel.SetActive(false);

		// Clearing first matters; without it, a confirm click would also run the previous
		// category's handler.
		confirmChoiceBTN.onClick.RemoveAllListeners();
		confirmChoiceBTN.onClick.AddListener(ConfirmBallChoice);

		// Repeats the ownership and priceType refresh of OnBallScrollValueChanged, so the buttons
		// match the focused ball as soon as the tab opens.
		if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
		{
			string currentBall = MainRoot.Instance.userConfig.currentBall;

			if (ServiceXML.Instance.balls[currentBallIndex].id == currentBall)
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
			}
			else
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
			}
			buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
		{
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);
        }

        ballNameTXT.text = ServiceXML.Instance.balls[currentBallIndex].name;
        // Shows the random draw price for balls (500).
        randomBTN.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["ball"].ToString();
    }

    /// <summary>
    /// Shows the fields tab, points confirm at ConfirmFieldChoice and rebuilds the confirm and
    /// price UI for currentFieldIndex.
    /// </summary>
    void ActivateFieldsPanel()
    {
        teamsBTN.GetComponent<Image>().color = tintColor;
		teamsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		ballsBTN.GetComponent<Image>().color = tintColor;
		ballsBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		fieldsBTN.GetComponent<Image>().color = whiteColor;
		fieldsBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

		ballSkinsPanel.SetActive(false);
		teamSkinsPanel.SetActive(false);
		fieldsPanel.SetActive(true);

		confirmChoiceBTN.onClick.RemoveAllListeners();
		confirmChoiceBTN.onClick.AddListener(ConfirmFieldChoice);

		// Repeats the field scroll handler's refresh, so the buttons match the focused field on
		// arrival.
		if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
		{
			string currentField = MainRoot.Instance.userConfig.currentField;

			if (ServiceXML.Instance.fields[currentFieldIndex].id == currentField)
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
			}
			else
			{
				confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
			}
			buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
		else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
		{
			confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);
        }
        fieldNameTXT.text = ServiceXML.Instance.fields[currentFieldIndex].name;
        // Shows the random draw price for fields (1500).
        randomBTN.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["field"].ToString();
    }

    /// <summary>
    /// Activates the World Cup sub-tab and its panel, rewires confirm to ConfirmTeamChoice and
    /// refreshes the buttons, name and random price for currentTeamIndex.
    /// </summary>
    void SwitchToWorldCupteams()
    {
        this.worldCupBTN.GetComponent<Image>().color = whiteColor;
        this.worldCupBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

        this.crazyBTN.GetComponent<Image>().color = tintColor;
        this.crazyBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

        this.worldCupPanel.SetActive(true);
        this.crazyPanel.SetActive(false);

        confirmChoiceBTN.onClick.RemoveAllListeners();
        confirmChoiceBTN.onClick.AddListener(ConfirmTeamChoice);

        // Repeats the World Cup scroll handler's refresh for the focused team.
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
        {
            string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

            if (ServiceXML.Instance.teams[currentTeamIndex].id == currentTeam)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
            }
            else
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            }
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);

        } else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);

        }

        teamNameTXT.text = ServiceXML.Instance.teams[currentTeamIndex].name;
        // Shows the random draw price for World Cup teams (200).
        randomBTN.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["WCteam"].ToString();
    }

    /// <summary>
    /// Activates the crazy sub-tab and its panel, rewires confirm to ConfirmCrazyTeamChoice and
    /// refreshes the buttons, name and random price for currentCrazyTeamIndex.
    /// </summary>
    void SwitchToCrazyTeams()
    {
        this.worldCupBTN.GetComponent<Image>().color = tintColor;
        this.worldCupBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

        this.crazyBTN.GetComponent<Image>().color = whiteColor;
        this.crazyBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

        this.worldCupPanel.SetActive(false);
        this.crazyPanel.SetActive(true);

        confirmChoiceBTN.onClick.RemoveAllListeners();
        confirmChoiceBTN.onClick.AddListener(ConfirmCrazyTeamChoice);

        // Repeats the crazy scroll handler's refresh for the focused team.
        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            string currentTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

            if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id == currentTeam)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;
            }
            else
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            }
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(true);
            buttonForDaily.SetActive(false);

        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForDaily.SetActive(true);

        }

        teamNameTXT.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].name;
        // Shows the random draw price for crazy teams (500).
        randomBTN.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["crazyteam"].ToString();
    }
    
	/// <summary>
	/// Acts on the focused World Cup team by ownership and priceType. Owned teams are equipped, and
	/// coin teams are bought and equipped. Ad teams are unlocked once enough ads are watched;
	/// otherwise an ad is offered. Money teams open the pack panel, and daily teams raise
	/// dailyClicked.
	/// </summary>
	void ConfirmTeamChoice()
	{

		if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.teams[currentTeamIndex].id))
		{
			SwitchTeamChoice(ServiceXML.Instance.teams[currentTeamIndex].id);

            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
            Crashlytics.Log("confirm_team_choice");
        }
		else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "coins")
		{
			// The balance may reach exactly zero: 200 coins and a price of 200 pass the check and
			// leave 0.
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.teams[currentTeamIndex].price)
			{
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.teams[currentTeamIndex].price;
				AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                // SwitchTeamChoice a few lines below replaces this purchased sprite with the
                // selected sprite.
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);

                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.teams[currentTeamIndex].id);
				// Recolors the bought team's preview, which is found by its id name.
				teamWCPreviewScroll.Find(ServiceXML.Instance.teams[currentTeamIndex].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.teams[currentTeamIndex].id);

                SwitchTeamChoice(ServiceXML.Instance.teams[currentTeamIndex].id);

                // Each team bought counts once toward all three team achievements.
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);

                Crashlytics.Log("bought_team_" + ServiceXML.Instance.teams[currentTeamIndex].id);
            }
			else
			{
				// A short balance changes nothing except the localized popup.
				ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
			}
		}
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "add")
        {
            // Ad-priced items compare the shared ad counter with the price. This method never
            // subtracts from the counter, so watched ads keep counting toward every other
            // ad-priced item.
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.teams[currentTeamIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);

                // Unlike the coin branch, this only unlocks the team. It is not equipped, and the
                // confirm button stays in the purchased state.
                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.teams[currentTeamIndex].id);
                teamWCPreviewScroll.Find(ServiceXML.Instance.teams[currentTeamIndex].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.teams[currentTeamIndex].id);

                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_3", 1);
                // The ad unlock is logged through the soft-currency spend events, with the ad
                // count as the amount.
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_" + ServiceXML.Instance.teams[currentTeamIndex].id, ServiceXML.Instance.teams[currentTeamIndex].price);

                Crashlytics.Log("bought_team_" + ServiceXML.Instance.teams[currentTeamIndex].id);
            }
            else
            {
                // With too few ads, offers a rewarded video. Its callback adds one to the counter
                // and calls this method again once the price is reached.
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "money")
        {
            // Money-priced teams are sold only through the pack, so confirming opens the pack
            // offer.
            packPanel.SetActive(true);
        }
        else if (ServiceXML.Instance.teams[currentTeamIndex].priceType == "dailyreward")
        {
            // Daily reward teams are not unlocked here; the event goes to whoever listens to
            // dailyClicked.
            if (dailyClicked != null)
                dailyClicked();
        }
        // Plays in every branch, including when a purchase fails.
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Same flow as ConfirmTeamChoice, applied to the crazy list. The equipped id is still stored
    /// in currentPlayerTeam, so World Cup and crazy teams share one selection.
    /// </summary>
    void ConfirmCrazyTeamChoice()
    {

        if (MainRoot.Instance.userConfig.purchasedTeams.Contains(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id))
        {
            SwitchTeamChoice(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);

            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
            Crashlytics.Log("confirm_crazy_team_choice");
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
            {
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);

                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                // Recolors in the crazy scroll only, since a crazy team's preview lives there.
                teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);

                SwitchTeamChoice(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_3", 1);
                // Crazy purchases are logged with a crazy_team_ prefix, which keeps them apart
                // from World Cup teams.
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);

                Crashlytics.Log("bought_crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
            }
            else
            {
                ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);

                MainRoot.Instance.userConfig.purchasedTeams.Add(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
                teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);

                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);

                Crashlytics.Log("bought_crazy_team_" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id);
            }
            else
            {
                // Offers an ad toward the crazy team's ad price; the callback re-enters this
                // method once the price is reached.
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        else if (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].priceType == "dailyreward")
        {
            if (dailyClicked != null)
                dailyClicked();
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Ball version of the confirm flow; the equipped ball is tracked in currentBall.
    /// </summary>
    void ConfirmBallChoice()
    {
        if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            SwitchBallChoice(ServiceXML.Instance.balls[currentBallIndex].id);

            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
            Crashlytics.Log("confirm_ball_choice");
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.balls[currentBallIndex].price)
            {
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.balls[currentBallIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);

                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);
                // Recolors the bought ball's preview, found by its id name.
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.balls[currentBallIndex].id);
                // Coin purchases equip the ball at once, which also sets the confirm button to
                // selected.
                SwitchBallChoice(ServiceXML.Instance.balls[currentBallIndex].id);

                // A coin-bought ball unlocks BALL_1 outright; the other two ball achievements
                // count up by one.
                ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_BALL_1");
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);

                Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);

                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);

                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);
                // The ad branch recolors the ball without equipping it.
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.balls[currentBallIndex].id);

                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);
                Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
        {
            if (dailyClicked != null)
                dailyClicked();
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }
	
	/// <summary>
	/// Field version of the confirm flow. After equipping, SetBackgroundImage redraws the menu
	/// background for the new current field.
	/// </summary>
	void ConfirmFieldChoice()
	{
		if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
		{
			SwitchFieldChoice(ServiceXML.Instance.fields[currentFieldIndex].id);

            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
            Crashlytics.Log("confirm_field_choice");
            // SetBackgroundImage must run after SwitchFieldChoice, because it reads currentField,
            // which that call updates.
            SetBackgroundImage();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
		{
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.fields[currentFieldIndex].price)
			{
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.fields[currentFieldIndex].price;
				AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForCoins.SetActive(false);

                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);
				// Recolors the bought field's preview, found by its id name.
				fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);

                SwitchFieldChoice(ServiceXML.Instance.fields[currentFieldIndex].id);

                // The newly bought and equipped field also becomes the menu background.
                SetBackgroundImage();

				ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_FIELD_1");
				ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_2", 1);
				ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);

                Crashlytics.Log("bought_field_" + ServiceXML.Instance.fields[currentFieldIndex].id);
            }
            else
			{
				ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
			}
		}
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields[currentFieldIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", this.gameObject);
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
                buttonForAdd.SetActive(false);

                // An ad unlock does not equip the field, so the background stays unchanged.
                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);
                fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);
                
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_1", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_2", 1);
                ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_3", 1);
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);


                Crashlytics.Log("bought_field_" + ServiceXML.Instance.fields[currentFieldIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            packPanel.SetActive(true);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
        {
            if (dailyClicked != null)
                dailyClicked();
        }
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }
	
	/// <summary>
	/// Moves the equipped marker from the old team to newTeam in both team scrolls, then stores
	/// newTeam, so the old id must be read before the store. If newTeam is already equipped, the
	/// hide and then the show hit the same preview, and the marker ends up visible.
	/// </summary>
	void SwitchTeamChoice(string newTeam)
	{
		string oldTeam = MainRoot.Instance.userConfig.currentPlayerTeam;

		for(int i = 0; i < teamWCPreviewScroll.childCount; i++)
		{
			if (teamWCPreviewScroll.GetChild(i).name == oldTeam)
			{
				teamWCPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(false);
			}
			if (teamWCPreviewScroll.GetChild(i).name == newTeam)
			{
				teamWCPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(true);
			}
		}
        // Both scrolls are walked because the equipped team can come from either list.
        for (int i = 0; i < teamCrazyPreviewScroll.childCount; i++)
        {
            if (teamCrazyPreviewScroll.GetChild(i).name == oldTeam)
            {
                teamCrazyPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            if (teamCrazyPreviewScroll.GetChild(i).name == newTeam)
            {
                teamCrazyPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }

        // The focused item is now the equipped one, so confirm shows the selected state.
        confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;

		MainRoot.Instance.userConfig.currentPlayerTeam = newTeam;
	}

    /// <summary>
    /// Ball version of the marker move. It reads currentBall before overwriting it.
    /// </summary>
    void SwitchBallChoice(string newBall)
    {
        string oldBall = MainRoot.Instance.userConfig.currentBall;

        for (int i = 0; i < ballPreviewScroll.childCount; i++)
        {
            if (ballPreviewScroll.GetChild(i).name == oldBall)
            {
                ballPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
            if (ballPreviewScroll.GetChild(i).name == newBall)
            {
                ballPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }

        confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;

        MainRoot.Instance.userConfig.currentBall = newBall;
    }
	
	/// <summary>
	/// Field version of the marker move. It does not touch the background; callers run
	/// SetBackgroundImage themselves.
	/// </summary>
	void SwitchFieldChoice(string newField)
	{
		string oldField = MainRoot.Instance.userConfig.currentField;

		for(int i = 0; i < fieldPreviewScroll.childCount; i++)
		{
			if (fieldPreviewScroll.GetChild(i).name == oldField)
			{
				fieldPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(false);
			}
			if (fieldPreviewScroll.GetChild(i).name == newField)
			{
				fieldPreviewScroll.GetChild(i).GetChild(0).gameObject.SetActive(true);
			}
		}

		confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnSelectedState;

		MainRoot.Instance.userConfig.currentField = newField;
    }

    /// <summary>
    /// Charges the section's random price, grants a random unowned coin-priced item of the shown
    /// category, then runs the reveal animation. The prize is added to the owned list right away
    /// but is not equipped.
    /// </summary>
    void BuyRandom()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        List<string> purchasedList;
        List<string> candidates;
        List<Sprite> candidateSprites;
        Sprite prizeSprite;

        List<Sprite> BWList;
        List<Sprite> coloredList;
        string section;

        // The section is chosen by which panels are active: teams first (World Cup or crazy by
        // worldCupPanel), then balls, otherwise fields.
        if (teamSkinsPanel.activeSelf)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedTeams;

            if (worldCupPanel.activeSelf)
            {
                // Candidates are ids of unowned items priced in coins; ad, money and daily items
                // are never drawn.
                candidates = ServiceXML.Instance.teams.FindAll((Team q) => { return (!purchasedList.Contains(q.id) && q.priceType == "coins"); }).Select(q => q.id).ToList();

                BWList = teamBWPreviewList;
                coloredList = teamColoredPreviewList;
                section = "WCteam";
            }
            else
            {
                candidates = ServiceXML.Instance.crazyTeams.FindAll((CrazyTeam q) => { return (!purchasedList.Contains(q.id) && q.priceType == "coins"); }).Select(q => q.id).ToList();
                // Mascot is dropped because it has no preview until owned.
                if (candidates.Contains("Mascot"))
                    candidates.Remove("Mascot");

                BWList = teamCrazyBWPreviewList;
                coloredList = teamCrazyColoredPreviewList;
                section = "crazyteam";
            }
        }
        else if (ballSkinsPanel.activeSelf)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedBalls;

            candidates = ServiceXML.Instance.balls.FindAll((Ball q) => { return (!purchasedList.Contains(q.id) && q.priceType == "coins"); }).Select(q => q.id).ToList();
            // RedCupBall is dropped because it has no preview until owned.
            if (candidates.Contains("RedCupBall"))
                candidates.Remove("RedCupBall");

            BWList = ballBWPreviewList;
            coloredList = ballColoredPreviewList;
            section = "ball";
        }
        else
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedFields;

            candidates = ServiceXML.Instance.fields.FindAll((Field q) => { return (!purchasedList.Contains(q.id) && q.priceType == "coins"); }).Select(q => q.id).ToList();
            // SnowField is dropped because it has no preview until owned.
            if (candidates.Contains("SnowField"))
                candidates.Remove("SnowField");

            BWList = fieldBWPreviewList;
            coloredList = fieldColoredPreviewList;
            section = "field";
        }

        // Checked before the balance, so a player with nothing left to win sees NoRandomPurchase
        // rather than NoMoney.
        if (candidates.Count == 0)
        {
            ShowPopUp(LeanLocalization.GetTranslationText("NoRandomPurchase"));
            return;
        }

        // A balance equal to the price is enough; for example, 500 coins buy a ball draw and leave
        // 0.
        if (MainRoot.Instance.userConfig.softCurrency < RandomPurchasePrice[section])
        {
            ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            return;
        }

        MainRoot.Instance.userConfig.softCurrency -= RandomPurchasePrice[section];
        AkSoundEngine.PostEvent("CoinSpend", this.gameObject);

        // The spinning slots show the BW sprites of every candidate, in the BW list's order. Only
        // the final slot gets the prize's colored sprite.
        candidateSprites = BWList.FindAll((Sprite q) => { return candidates.Contains(q.name); });

        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1.
        // For example, 4 candidates give 0 to 3, each equally likely.
        string prizeId = candidates[Random.Range(0,candidates.Count)];
        prizeSprite = coloredList.Find((Sprite q) => q.name == prizeId);

        // Ownership is recorded before the animation starts. If the object is disabled
        // mid-animation, Unity stops the coroutine, but the prize stays owned.
        purchasedList.Add(prizeId);

        StartCoroutine(RandomPurchaseCoroutine(prizeSprite, candidateSprites, section, prizeId));

        // Achievement increments and random-purchase analytics follow the section, using the same
        // achievement ids as a direct coin purchase.
        if (section == "WCteam" || section == "crazyteam")
        {
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_1", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_2", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_TEAM_3", 1);
            if (section == "WCteam")
            {
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("team_random", RandomPurchasePrice[section]);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("team_random", RandomPurchasePrice[section]);

                Crashlytics.Log("bought_team_random");
            }
            else
            {
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("crazy_team_random", RandomPurchasePrice[section]);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("crazy_team_random", RandomPurchasePrice[section]);

                Crashlytics.Log("bought_crazy_team_random");
            }
        } else if (section == "ball")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_BALL_1");
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_2", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_BALL_3", 1);
            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[section]);
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[section]);

            Crashlytics.Log("bought_ball_random");
        } else if (section == "field")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("ACHIEVEMENT_ID_FIELD_1");
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_2", 1);
            ServiceGooglePlay.Instance.IncrementAchievement("ACHIEVEMENT_ID_FIELD_3", 1);
            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[section]);
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[section]);

            Crashlytics.Log("bought_field_random");
        }
    }

    /// <summary>
    /// Plays the draw: 20 slides of candidate previews that slow down, then the prize slides to the
    /// center. randomBTN is disabled for the whole run, so a second draw cannot start during the
    /// first.
    /// </summary>
    IEnumerator RandomPurchaseCoroutine(Sprite prizeSprite, List<Sprite> candidateSprites, string section, string prizeId)
    {
        int number;
        randomBTN.enabled = false;
        randomPurchasePanel.SetActive(true);

        // Step timing grows linearly. d = (0.1 - 0.005) / 9.5 = 0.01, so the waits run 0.005,
        // 0.015 … 0.195 seconds and sum to 2.0 seconds over 20 steps. Each slide lasts twice its
        // step's wait, so several slots are moving at once.
        float t0 = 0.005f;
        float d = (0.1f - t0) / 9.5f;
        
        RectTransform[] previews = new RectTransform[randomScrollParent.childCount];
        for (int i = 0; i < previews.Length; i++)
        {
            previews[i] = randomScrollParent.GetChild(i).GetComponent<RectTransform>();
            // Every slot starts parked to the right at x 510. A slot counts as free while its x is
            // above 500.
            previews[i].anchoredPosition = 510f * Vector2.right;
        }

        for (int i = 0; i < 20; i++)
        {
            int previewIndex = 0;
            // Picks the first parked slot. If none is parked yet, slot 0 is reused.
            for (int j = 0; j < previews.Length; j++)
            {
                if (previews[j].anchoredPosition.x > 500f)
                {
                    previewIndex = j;
                    break;
                }

            }

            // Cycles through the candidates. With 3 candidates, steps 0-2 use sprites 0-2, step 3
            // uses 0 and step 7 uses 1; a single candidate is used at every step.
            int spriteIndex = 0;
            if (i <= candidateSprites.Count - 1)
            {
                spriteIndex = i;
            } else if (candidateSprites.Count > 1)
            {
                spriteIndex = i % candidateSprites.Count;
            }

            previews[previewIndex].GetComponent<Image>().sprite = candidateSprites[spriteIndex];

            // Slides the slot to x -500 and parks it again at 510 when done. previewIndex is
            // declared inside the loop, so each callback resets its own slot.
            previews[previewIndex].DOAnchorPosX(-500f, 2*( t0 + d * i)).OnComplete(() => { previews[previewIndex].anchoredPosition = 510f * Vector2.right; });

            if (section == "WCteam")
            {
                // Slot scale and the name label depend on the section. The label tracks the sprite
                // just placed, looked up by the sprite's name.
                previews[previewIndex].localScale = 0.673f * Vector3.one;
                teamNameTXT.text = ServiceXML.Instance.teams.Find((Team q) => q.id == candidateSprites[spriteIndex].name).name;
            }
            else if (section == "crazyteam")
            {
                previews[previewIndex].localScale = 0.673f * Vector3.one;
                teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == candidateSprites[spriteIndex].name).name;
            }
            else if (section == "ball")
            {
                previews[previewIndex].localScale = 0.8f * Vector3.one;
                ballNameTXT.text = ServiceXML.Instance.balls.Find((Ball q) => q.id == candidateSprites[spriteIndex].name).name;
            }
            else
            {
                previews[previewIndex].localScale = 1.6f * Vector3.one;
                fieldNameTXT.text = ServiceXML.Instance.fields.Find((Field q) => q.id == candidateSprites[spriteIndex].name).name;
            }

            // Each step waits a little longer than the last, which makes the spin slow down.
            yield return new WaitForSeconds(t0 + d * i);
        }

        // After the spin, the first parked slot (or slot 0 if none is parked) carries the prize.
        int coloredPreviewIndex = 0;

        for (int i = 0; i < previews.Length; i++)
        {
            if (previews[i].anchoredPosition.x > 500f)
            {
                coloredPreviewIndex = i;
                break;
            }
        }

        int currentIndex;
        RectTransform newScroll;

        // number is the prize's catalog index. The matching preview in the main scroll is
        // recolored, and currentIndex keeps the focused index for the check below.
        if (section == "WCteam")
        {
            teamNameTXT.text = ServiceXML.Instance.teams.Find((Team q) => q.id == prizeId).name;
            number = ServiceXML.Instance.teams.FindIndex((Team q) => q.id == prizeId);
            currentIndex = currentTeamIndex;
            newScroll = teamWCPreviewScroll.GetComponent<RectTransform>();

            teamWCPreviewScroll.Find(ServiceXML.Instance.teams[number].id).GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.teams[number].id);
        } else if (section == "crazyteam")
        {
            teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find((CrazyTeam q) => q.id == prizeId).name;
            number = ServiceXML.Instance.crazyTeams.FindIndex((CrazyTeam q) => q.id == prizeId);
            currentIndex = currentCrazyTeamIndex;
            newScroll = teamCrazyPreviewScroll.GetComponent<RectTransform>();

            teamCrazyPreviewScroll.Find(ServiceXML.Instance.crazyTeams[number].id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.crazyTeams[number].id);
        }
        else if (section == "ball")
        {
            ballNameTXT.text = ServiceXML.Instance.balls.Find((Ball q) => q.id == prizeId).name;
            number = ServiceXML.Instance.balls.FindIndex((Ball q) => q.id == prizeId);
            currentIndex = currentBallIndex;
            newScroll = ballPreviewScroll.GetComponent<RectTransform>();

			ballPreviewScroll.Find(ServiceXML.Instance.balls[number].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.balls[number].id);
		}
        else
        {
            fieldNameTXT.text = ServiceXML.Instance.fields.Find((Field q) => q.id == prizeId).name;
            number = ServiceXML.Instance.fields.FindIndex((Field q) => q.id == prizeId);
            currentIndex = currentFieldIndex;
            newScroll = fieldPreviewScroll.GetComponent<RectTransform>();

			fieldPreviewScroll.Find(ServiceXML.Instance.fields[number].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == ServiceXML.Instance.fields[number].id);
		}

        // Estimates the width of one preview as the scroll's width over its child count, rounded
        // to a multiple of 10. For example, a width of 1200 with 8 children gives 10 * round(15) =
        // 150.
        float valueperitem = 10f * Mathf.Round(newScroll.rect.width / (10f * newScroll.transform.childCount));

        // The prize's catalog index times that width sets the scroll's anchored x; for example,
        // index 3 with a width of 150 gives -450.
        CSRectTransform.SetAnchoredX(newScroll, -1f * number * valueperitem);

		previews[coloredPreviewIndex].GetComponent<Image>().sprite = prizeSprite;

        // The prize slides to the center over 0.005 + 0.01 * 20 = 0.205 seconds and plays ItemPick
        // on arrival.
        previews[coloredPreviewIndex].DOAnchorPosX(0f, t0 + d * 20).OnComplete(() => {
            AkSoundEngine.PostEvent("ItemPick", this.gameObject);
        }); 

        // If the prize is the focused item, confirm switches to purchased and the price buttons
        // are hidden.
        if (number == currentIndex)
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForMoney.SetActive(false);
            buttonForMoney.SetActive(false);
        }
        // The result stays on screen for 2 seconds before the overlay closes and the random button
        // is re-enabled.
        yield return new WaitForSeconds(2f);

        randomPurchasePanel.SetActive(false);
        randomBTN.enabled = true;
    }

    /// <summary>
    /// Picks the background pair for currentField. The k-th case uses fieldSprites 2k and 2k+1; for
    /// example, MoonField uses 2 and 3. An id missing from the switch leaves the images as they
    /// are, and any exception falls back to the DefaultField pair.
    /// </summary>
    void SetBackgroundImage()
    {
        try
        {
            // A null currentField matches no case, so the switch does nothing.
            switch(MainRoot.Instance.userConfig.currentField)
            {
                case "DefaultField":
                    backgroundImages[0].sprite = fieldSprites[0];
                    backgroundImages[1].sprite = fieldSprites[1];
                    
                    backgroundImages[2].sprite = fieldSprites[0];
                    backgroundImages[3].sprite = fieldSprites[1];
                    break;
                case "MoonField":
                    backgroundImages[0].sprite = fieldSprites[2];
                    backgroundImages[1].sprite = fieldSprites[3];

                    backgroundImages[2].sprite = fieldSprites[2];
                    backgroundImages[3].sprite = fieldSprites[3];
                    break;
                case "OrcField":
                    backgroundImages[0].sprite = fieldSprites[4];
                    backgroundImages[1].sprite = fieldSprites[5];

                    backgroundImages[2].sprite = fieldSprites[4];
                    backgroundImages[3].sprite = fieldSprites[5];
                    break;
                case "SakuraField":
                    backgroundImages[0].sprite = fieldSprites[6];
                    backgroundImages[1].sprite = fieldSprites[7];

                    backgroundImages[2].sprite = fieldSprites[6];
                    backgroundImages[3].sprite = fieldSprites[7];
                    break;
                case "ZombieField":
                    backgroundImages[0].sprite = fieldSprites[8];
                    backgroundImages[1].sprite = fieldSprites[9];

                    backgroundImages[2].sprite = fieldSprites[8];
                    backgroundImages[3].sprite = fieldSprites[9];
                    break;
                case "PirateShipField":
                    backgroundImages[0].sprite = fieldSprites[10];
                    backgroundImages[1].sprite = fieldSprites[11];

                    backgroundImages[2].sprite = fieldSprites[10];
                    backgroundImages[3].sprite = fieldSprites[11];
                    break;
                case "BeachField":
                    backgroundImages[0].sprite = fieldSprites[12];
                    backgroundImages[1].sprite = fieldSprites[13];

                    backgroundImages[2].sprite = fieldSprites[12];
                    backgroundImages[3].sprite = fieldSprites[13];
                    break;
                case "ElfForestField":
                    backgroundImages[0].sprite = fieldSprites[14];
                    backgroundImages[1].sprite = fieldSprites[15];

                    backgroundImages[2].sprite = fieldSprites[14];
                    backgroundImages[3].sprite = fieldSprites[15];
                    break;
                case "SnowField":
                    backgroundImages[0].sprite = fieldSprites[16];
                    backgroundImages[1].sprite = fieldSprites[17];

                    backgroundImages[2].sprite = fieldSprites[16];
                    backgroundImages[3].sprite = fieldSprites[17];
                    break;
                case "SpaceShipField":
                    backgroundImages[0].sprite = fieldSprites[18];
                    backgroundImages[1].sprite = fieldSprites[19];

                    backgroundImages[2].sprite = fieldSprites[18];
                    backgroundImages[3].sprite = fieldSprites[19];
                    break;
                case "TokyoStreetField":
                    backgroundImages[0].sprite = fieldSprites[20];
                    backgroundImages[1].sprite = fieldSprites[21];

                    backgroundImages[2].sprite = fieldSprites[20];
                    backgroundImages[3].sprite = fieldSprites[21];
                    break;
            }
        }
        catch(System.Exception e)
        {
            // Fallback: shows the DefaultField pair, sprites 0 and 1, on both image pairs.
            backgroundImages[0].sprite = fieldSprites[0];
            backgroundImages[1].sprite = fieldSprites[1];

            backgroundImages[2].sprite = fieldSprites[0];
            backgroundImages[3].sprite = fieldSprites[1];
        }
    }

    void CloseCustomizationPanel()
	{
		// Deactivating the panel is the whole close; the state of the scrolls is kept for the next
		// opening.
		customizationPanel.SetActive(false);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("MainMenu", "Menu");
        Crashlytics.Log("panel_customize_close");
    }
    
    void ShowPopUp(string text)
    {
        // Every message in this class goes through the shared popup with already translated text.
        popUp.Open(text);
    }

    void ShowSettings()
    {
        // The settings panel opens on top without closing this screen.
        settingsPanel.SetActive(true);
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

    /// <summary>
    /// Asks the ad service to show a rewarded video with WatchAdCallback. A false return means
    /// nothing could be shown, so the No Ads text pops up instead.
    /// </summary>
    void WatchAd()
	{
        if(!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));            
        }
		AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
    }

	/// <summary>
	/// Switches both ad buttons to their available state. The null checks skip references that are
	/// unassigned or already destroyed, which Unity's == null comparison treats alike.
	/// </summary>
	void AdLoadedCallback()
	{
		if(adBTN != null)
		{
			adBTN.gameObject.SetActive(true);
		}
		if(adLoading != null)
		{
			adLoading.SetActive(false);
		}
        if(buttonForAddAvailable != null)
        {
            buttonForAddAvailable.SetActive(true);
        }
        if(buttonForAddLoading != null)
        {
            buttonForAddLoading.SetActive(false);
        }
	}

	/// <summary>
	/// Switches both ad buttons to their loading state, with the same null guards as
	/// AdLoadedCallback.
	/// </summary>
	void AdLoading()
	{
		if(adBTN != null)
		{
			adBTN.gameObject.SetActive(false);
		}
		if(adLoading != null)
		{
			adLoading.SetActive(true);
		}
        if (buttonForAddAvailable != null)
        {
            buttonForAddAvailable.SetActive(false);
        }
        if (buttonForAddLoading != null)
        {
            buttonForAddLoading.SetActive(true);
        }
    }

    void WatchAdCallback(bool success)
    {
        if (success)
        {
            // Pays 150 coins for a completed ad; a false result grants nothing. The change reaches
            // the coin label through OnSoftCurrencyAmountChanged.
            MainRoot.Instance.userConfig.softCurrency += 150;
            AkSoundEngine.PostEvent("Coin", this.gameObject);
            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
            Crashlytics.Log("rewarded_ads_watched_customize");
        }
	}
    /// <summary>
    /// Shows a rewarded video toward ad-priced skins. If none can be shown, the No Ads popup
    /// appears and the counter is not touched.
    /// </summary>
    void WatchAdForSkin()
    {
        if(!ServiceIronSource.Instance.CallShowRewardedVideo(WathchAdForSkinCallback))
        {
            ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
        }
    }
    /// <summary>
    /// Counts the watched ad. For the focused item in the shown category, it either completes the
    /// unlock through that category's confirm method or updates the watched/needed label.
    /// CheckAndBuyAdSkins then unlocks every other ad-priced item the new count reaches.
    /// </summary>
    void WathchAdForSkinCallback(bool success)
    {
        if(success)
        {
            // The counter is shared by every ad-priced item, so one ad advances all of them.
            MainRoot.Instance.userConfig.customizationAdsWatched++;
            if (teamSkinsPanel.activeSelf)
            {
                if(worldCupPanel.activeSelf)
                {
                    if(MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.teams[currentTeamIndex].price)
                    {
                        // Price reached: confirm now takes its ad branch and unlocks the team.
                        ConfirmTeamChoice();
                    } else
                    {
                        // Price not reached yet: the label is updated, for example from "1/3" to
                        // "2/3".
                        buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.teams[currentTeamIndex].price.ToString();
                    }
                } else if(crazyPanel.activeSelf)
                {
                    if(MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price)
                    {
                        ConfirmCrazyTeamChoice();
                    } else
                    {
                        buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price.ToString();
                    }
                }
            } else if(ballSkinsPanel.activeSelf)
            {
                if(MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
                {
                    ConfirmBallChoice();
                } else
                {
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
                }
            } else if(fieldsPanel.activeSelf)
            {
                if(MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields[currentFieldIndex].price)
                {
                    ConfirmFieldChoice();
                } else
                {
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
                }
            }

            // Runs after the focused item's confirm, which has already added that item, so the
            // Contains checks skip it.
            CheckAndBuyAdSkins();
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
            Crashlytics.Log("rewarded_ads_watched_customize");
        }
    }
    /// <summary>
    /// Unlocks, without equipping, every ad-priced team, crazy team, ball and field whose price is
    /// at or below the shared ad counter and that is not yet owned. For example, with 3 ads watched
    /// a ball priced 3 is added and recolored, while a field priced 5 keeps waiting.
    /// </summary>
    void CheckAndBuyAdSkins()
    {
        foreach(Team t in ServiceXML.Instance.teams)
        {
            if(t.priceType == "add")
            {
                if(t.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains(t.id))
                {
                    MainRoot.Instance.userConfig.purchasedTeams.Add(t.id);
                    teamWCPreviewScroll.Find(t.id).GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == t.id);
                }
            }
        }
        // Crazy teams go into the same purchasedTeams list as World Cup teams, but are recolored
        // in the crazy scroll.
        foreach(CrazyTeam ct in ServiceXML.Instance.crazyTeams)
        {
            if(ct.priceType == "add")
            {
                if(ct.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains(ct.id))
                {
                    MainRoot.Instance.userConfig.purchasedTeams.Add(ct.id);
                    teamCrazyPreviewScroll.Find(ct.id).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == ct.id);
                }
            }
        }
        foreach(Ball b in ServiceXML.Instance.balls)
        {
            if(b.priceType == "add")
            {
                if(b.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedBalls.Contains(b.id))
                {
                    MainRoot.Instance.userConfig.purchasedBalls.Add(b.id);
                    ballPreviewScroll.Find(b.id).GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == b.id);
                }
            }
        }
        foreach(Field f in ServiceXML.Instance.fields)
        {
            if(f.priceType == "add")
            {
                if(f.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedFields.Contains(f.id))
                {
                    MainRoot.Instance.userConfig.purchasedFields.Add(f.id);
                    fieldPreviewScroll.Find(f.id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == f.id);
                }
            }
        }
    }

    /// <summary>
    /// Writes the current balance from userConfig, so it can be called at any time to resync the
    /// label.
    /// </summary>
    void RenderSoftCurrency()
	{
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Starts the capture-and-share coroutine and grants 500 coins right away. It also writes the
    /// "shared" key and hides the share button; the reward does not wait for the share to finish.
    /// </summary>
    public void ShareScreenshotWithText()
    {
        StartCoroutine(TakeSSAndShare());

        ServiceFirebaseAnalytics.Instance.LogShareScore();
        ServiceGameAnalytics.Instance.LogShareScore();

        Crashlytics.Log("shared_game");
        MainRoot.Instance.userConfig.softCurrency += 500;
        ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);
        ServiceGameAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);

        // Start reads this key to keep the share button hidden on later sessions.
        PlayerPrefs.SetInt("shared", 1);

        this.shareBTN.gameObject.SetActive(false);
    }

    /// <summary>
    /// Captures the full screen into screenshot at the end of the frame. ReadPixels must run after
    /// rendering has finished, which is why it waits for WaitForEndOfFrame.
    /// </summary>
    IEnumerator TakeSS()
    {
        yield return new WaitForEndOfFrame();
        screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
    }

    /// <summary>
    /// Captures the screen only if screenshot is empty, writes it as a PNG to the temporary cache
    /// and hands the file to NativeShare with a fixed subject and the localized ShareDefault text.
    /// </summary>
    IEnumerator TakeSSAndShare()
    {
        // Waiting for the end of the frame lets the capture read a fully rendered frame.
        yield return new WaitForEndOfFrame();

        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
        }

        // The fixed file name means each share overwrites the previous image.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        new NativeShare().AddFile(filePath)
            .SetSubject("Scroll Soccer").SetText(LeanLocalization.GetTranslationText("ShareDefault"))
            .Share();
    }

    /// <summary>
    /// Shows the pack offer only if at least one team of the first pack is not owned. In that case
    /// the price label is filled once the store is ready, and both buy buttons call BuyPack. When
    /// every team is owned, the pack button keeps its scene state.
    /// </summary>
    void InitPacks()
    {
        if (ServiceXML.Instance.packs[0] != null)
        {
            bool isPackOwned = true;

            // The first missing team is enough to mark the pack as not owned; the loop still
            // checks the rest.
            foreach (string item in ServiceXML.Instance.packs[0].items)
            {
                if(!MainRoot.Instance.userConfig.purchasedTeams.Contains(item))
                {
                    isPackOwned = false;
                }
            }


            if(!isPackOwned)
            {
                packBTN.gameObject.SetActive(true);
                StartCoroutine(SetPriceView());
                this.packBTN.onClick.AddListener(BuyPack);
                this.packPanelBuyBTN.onClick.AddListener(BuyPack);
            }
        }
    }

    /// <summary>
    /// Checks each frame until IAPManager reports ready, then shows the price as the localized
    /// price plus the ISO code, for example "0.99 USD", on both buy buttons.
    /// </summary>
    IEnumerator SetPriceView()
    {
        yield return new WaitWhile(() => !IAPManager.CheckIfReady());
        ProductMetadata meta = IAPManager.Instance.GetProductMetaData(IAPManager.PRODUCT_NINJA_PACK);

        string priceText = meta.localizedPrice + " " + meta.isoCurrencyCode;

        packPanelBuyBtnTXT.text = priceText;
        packBtnTXT.text = priceText;
    }

    /// <summary>
    /// Starts the store purchase. Success comes back through IAPManager.NinjaPackPurch into
    /// PackPurchaised.
    /// </summary>
    void BuyPack()
    {
        IAPManager.Instance.BuyNinjaPack();
    }

    /// <summary>
    /// Runs when IAPManager reports the pack bought. It hides the offer, forces the crazy sub-panel
    /// so ActivateTeamsPanel switches to crazy teams, recolors the pack's teams, equips the first
    /// one and scrolls to it.
    /// </summary>
    void PackPurchaised()
    {
        packBTN.gameObject.SetActive(false);
        packPanel.SetActive(false);
        // worldCupPanel must be off before ActivateTeamsPanel, since that call picks the sub-panel
        // from its activeSelf.
        worldCupPanel.SetActive(false);
        crazyPanel.SetActive(true);
        ActivateTeamsPanel();

        // This looks up the pack by its "ninja_pack" id, while InitPacks checked packs[0].
        Pack pack = ServiceXML.Instance.packs.Find((Pack p) => p.id == "ninja_pack");

        if (pack != null)
        {
            foreach (string teamId in pack.items)
            {
                // Pack teams are looked up in the crazy scroll only, so each pack item is expected
                // to be a crazy team preview.
                teamCrazyPreviewScroll.Find(teamId).GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == teamId);
            }

            // Equips the first pack team and sets confirm to selected.
            SwitchTeamChoice(pack.items[0]);

            StartCoroutine(ScrollAfterDelay(pack));
        }
    }

    /// <summary>
    /// Waits one frame, then sets the crazy scroll's local x to minus the first pack team's local
    /// x, which puts that team at the scroll's origin. For example, a child at x 600 puts the
    /// scroll at -600; the y position is kept.
    /// </summary>
    IEnumerator ScrollAfterDelay(Pack pack)
    {
        yield return null;

        teamCrazyPreviewScroll.localPosition = new Vector3(-teamCrazyPreviewScroll.Find(pack.items[0]).localPosition.x, teamCrazyPreviewScroll.localPosition.y);
    }

    /// <summary>
    /// Handles a claimed daily reward by id. It looks for a preview with that name in the World
    /// Cup, crazy, ball and field scrolls, in that order, and recolors the first match. If that
    /// category is shown and the item is focused, confirm switches to purchased.
    /// </summary>
    void RefreshScorlls(string id)
    {
        Transform t = null;
        int index = 0;
        // Only the first scroll holding the id is handled, so an id present in two scrolls updates
        // the World Cup one.
        if (teamWCPreviewScroll.Find(id) != null) //team
        {
            t = teamWCPreviewScroll.Find(id);
            t.GetComponent<Image>().sprite = teamColoredPreviewList.Find((Sprite q) => q.name == id);
            if(teamSkinsPanel.activeSelf && worldCupPanel.activeSelf)
            {
                // The catalog index is compared with the focused index; the button changes only
                // when they are equal.
                index = ServiceXML.Instance.teams.FindIndex((Team q) => q.id == id);
                if (index == currentTeamIndex)
                {

                    PurchaisedButton();

                }
            }

        } else if (teamCrazyPreviewScroll.Find(id) != null) //team
        {
            t = teamCrazyPreviewScroll.Find(id);
            t.GetComponent<Image>().sprite = teamCrazyColoredPreviewList.Find((Sprite q) => q.name == id);
            if (teamSkinsPanel.activeSelf && crazyPanel.activeSelf)
            {
                index = ServiceXML.Instance.crazyTeams.FindIndex((CrazyTeam q) => q.id == id);
                if (index == currentCrazyTeamIndex)
                {

                    PurchaisedButton();

                }
            }

        } else if (ballPreviewScroll.Find(id) != null) //ball
        {
            t = ballPreviewScroll.Find(id);
            t.GetComponent<Image>().sprite = ballColoredPreviewList.Find((Sprite q) => q.name == id);
            if (ballSkinsPanel.activeSelf)
            {
                index = ServiceXML.Instance.balls.FindIndex((Ball q) => q.id == id);
                if (index == currentBallIndex)
                {

                    PurchaisedButton();

                }
            }
        } else if (fieldPreviewScroll.Find(id) != null) //field
        {
            t = fieldPreviewScroll.Find(id);
            t.GetComponent<Image>().sprite = fieldColoredPreviewList.Find((Sprite q) => q.name == id);
            if(fieldsPanel.activeSelf)
            {
                index = ServiceXML.Instance.fields.FindIndex((Field q) => q.id == id);
                if (index == currentFieldIndex)
                {

                    PurchaisedButton();

                }
            }
        }

    }

    /// <summary>
    /// Marks confirm as purchased and hides the daily button after a daily reward unlocks the
    /// focused item. The other price buttons are not touched.
    /// </summary>
    void PurchaisedButton()
    {
        confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;
        buttonForDaily.SetActive(false);
    }
}
