/*
 * Runs the selection screen where the player picks a team and, depending on the mode, a ball and a
 * field. InitChoose fills each preview strip once, builds the ordered page list for choosenMode
 * and shows the first page. ChangePage and the Switch methods point the one confirm button at the
 * handler for what is on screen. Scroll callbacks turn a strip's position into an index and redraw
 * the price badges. Confirm handlers spend coins, count ads or open other offers; for owned items
 * they call Confirm, which stores the pick in userConfig and steps to the next page until Choose
 * loads the mode's scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Facebook.Unity;
using System.Linq;
using System.IO;
using Firebase.Analytics;
using UnityEngine.Purchasing;

/// <summary>
/// Preview strip children are renamed to their item id in the Fill methods. Every later lookup
/// depends on that naming, including purchases, daily rewards, random draws and the ScrollTo
/// methods, so ids must be unique within a strip. Each strip's child order also matches its
/// ServiceXML list order, so a child index doubles as a list index.
/// </summary>
public class ChooseTeam : MonoBehaviour {
	[SerializeField]
	private GameObject panel;
	[SerializeField]
	private PopUpUI popUp;
	[SerializeField]
	private TextMeshProUGUI teamNameTXT;
	[SerializeField]
	private Button worldCupBTN;
	[SerializeField]
	private Button crazyBTN;
	[SerializeField]
	private GameObject worldCupPanel;
	[SerializeField]
	private GameObject crazyPanel;
	[SerializeField]
	private GameObject eplPanel;

	[Header("Team page")]
	[SerializeField]
	private GameObject teamPage;
	[SerializeField]
	private Transform teamWCPreviewScroll;
	[SerializeField]
	private Transform teamCrazyPreviewScroll;
	[SerializeField]
	private Transform eplPreviewScroll;
	[SerializeField]
	private GameObject teamPreviewPrefab;
	[SerializeField]
	private GameObject eplPreviewPrefab;

	[Header("Ball page")]
	[SerializeField]
	private GameObject ballPage;
	[SerializeField]
	private Transform ballPreviewScroll;
	[SerializeField]
	private GameObject ballPreviewPrefab;
	[SerializeField]
	private TextMeshProUGUI ballNameTXT;

	[Header("Field page")]
	[SerializeField]
	private GameObject fieldPage;
	[SerializeField]
	private Transform fieldPreviewScroll;
	[SerializeField]
	private GameObject fieldPreviewPrefab;
	[SerializeField]
	private TextMeshProUGUI fieldNameTXT;

	[Header("Random Purchase Panel")]
	[SerializeField]
	private GameObject randomPurchasePanel;
	[SerializeField]
	private Transform randomScrollParent;

	[Header("Bottom buttons")]
	[SerializeField]
	private Button editChoiseBTN;
	[SerializeField]
	private Button confirmChoiceBTN;
	[SerializeField]
	private Button adBtn;
	[SerializeField]
	private GameObject adLoading;
	[SerializeField]
	private Button randomBtn;
	[SerializeField]
	private Button backBtn;
	[SerializeField]
	private Button shareBtn;
	/// <summary>
	/// Used as-is when assigned in the inspector. Otherwise TakeSSAndShare captures the screen into
	/// it on the first share and reuses that capture on later shares.
	/// </summary>
	[SerializeField]
	private Texture2D screenshot;

	[Space]
	[SerializeField]
	private Sprite confirmBtnPurchasedState;
	[SerializeField]
	private Sprite confirmBtnNotPurchasedState;
	[SerializeField]
	private Sprite confirmBigBtnSPR;
	/// <summary>
	/// The six buttonFor* objects form one group of price badges. Each branch of the price-state
	/// chains in the scroll callbacks and Switch methods sets all six, so one badge (or none, for
	/// owned items) stays visible.
	/// </summary>
	[SerializeField]
	private GameObject buttonForCoins;
	[SerializeField]
	private TextMeshProUGUI buttonForCoinsTxt;
	[SerializeField]
	private GameObject buttonForAdd;
	[SerializeField]
	private TextMeshProUGUI buttonForAddTxt;
	/// <summary>
	/// Shown while a rewarded video is ready. AdLoadedCallback and AdLoading swap it with
	/// buttonForAddLoading.
	/// </summary>
	[SerializeField]
	private GameObject buttonForAddAvailable;
	[SerializeField]
	private GameObject buttonForAddLoading;
	[SerializeField]
	private GameObject buttonForDaily;

	[SerializeField]
	private GameObject buttonForMoney;
	[SerializeField]
	private GameObject buttonForFree;
	[SerializeField]
	private GameObject buttonForReward;

	[Header("Other UI elements")]
	[SerializeField]
	private Button settingsBtn;
	[SerializeField]
	private GameObject settingsPanel;
	[SerializeField]
	private TextMeshProUGUI softCurrencyTxt;

	[Header("Scroll transforms to move when banner is active")]
	[SerializeField]
	private Transform wCTeamsTransform;
	[SerializeField]
	private Transform crazyTeamsTransform;
	[SerializeField]
	private Transform ballsTransform;
	[SerializeField]
	private Transform fieldsTransform;

	[Header("Packs")]
	[SerializeField]
	private Button packBTN;
	[SerializeField]
	private GameObject packPanel;
	[SerializeField]
	private TextMeshProUGUI packBtnTXT;
	[SerializeField]
	private Button packPanelBuyBTN;
	[SerializeField]
	private TextMeshProUGUI packPanelBuyBtnTXT;
	[SerializeField]
	private Button packPanelCancelBTN;

	[Header("Materials")]
	[SerializeField]
	private Material bwMaterial;

	/// <summary>
	/// The page on screen. Confirm, Back, BuyRandom and the ad callback all branch on it. It must
	/// be an element of pages for IndexOf to find its position.
	/// </summary>
	private ChooseTeamPage currentPage;
	/// <summary>
	/// Ordered pages for the current mode, rebuilt by InitChoose. CrazyCup has only the team page,
	/// Endless and Zombie add the ball page, and WorldCup and EPL add ball and field. Confirm walks
	/// forward through it and Back walks backward.
	/// </summary>
	private List<ChooseTeamPage> pages;

	/// <summary>
	/// Colored and black-and-white previews of the same items, matched to an item by sprite name
	/// equal to the item id. Owned items get the colored sprite and others the BW one; a purchase
	/// swaps the BW sprite for the colored one.
	/// </summary>
	private List<Sprite> teamColoredPreviewList;
	private List<Sprite> teamBWPreviewList;

	private List<Sprite> teamCrazyColoredPreviewList;
	private List<Sprite> teamCrazyBWPreviewList;

	private List<Sprite> ballColoredPreviewList;
	private List<Sprite> ballBWPreviewList;

	private List<Sprite> fieldColoredPreviewList;
	private List<Sprite> fieldBWPreviewList;

	/// <summary>
	/// The single EPL logo list, used for both owned and unowned states. Ownership shows through a
	/// per-image material copy with _GrayscaleAmount at 0, not through a second sprite list.
	/// </summary>
	private List<Sprite> eplPreviewList;

	/// <summary>
	/// Index of the centered item in each strip. The scroll callbacks keep it in step with the
	/// scroll, and Confirm and the purchase handlers use it as an index into the matching
	/// ServiceXML list.
	/// </summary>
	private int currentTeamIndex;
	private int currentCrazyTeamIndex;
	private int currentBallIndex;
	private int currentFieldIndex;
	private int currentEPLTeamIndex;
	/// <summary>
	/// Share of the 0..1 scroll range taken by one item, set to 1 / item count when a strip is
	/// filled. With 8 balls, each ball covers 0.125 of the range.
	/// </summary>
	private float scrollValuePerTeam;
	private float scrollValuePerCrazyTeam;
	private float scrollValuePerBall;
	private float scrollValuePerField;
	private float scrollValuePerEPLTeam;
	/// <summary>
	/// Guards that make each Fill method build its strip only once for this component's lifetime.
	/// CheckAndBuyAdSkins also reads them so it only recolors strips that have been built.
	/// </summary>
	private bool isWCFilled;
	private bool isCrazyFilled;
	private bool isBallFilled;
	private bool isFieldFilled;
	private bool isEPLFilled;


	/// <summary>
	/// Half-transparent white for the unselected WorldCup/Crazy tab button and its label; the
	/// selected tab gets whiteColor.
	/// </summary>
	private Color tintColor = new Color (1, 1, 1, 0.5f);
	private Color whiteColor = Color.white;
	private Vector3 oneVector = Vector3.one;
	private Vector3 bannerUpVector100 = Vector3.up * 100f;
	private Vector3 bannerUpVector50 = Vector3.up * 50f;

	/// <summary>
	/// True while the player still has to take the free WorldCup or EPL team. ChangePage then
	/// leaves the navigation buttons hidden, and Back refuses to close the panel. Only InitChoose
	/// sets it.
	/// </summary>
	private bool isFirstTimeInMode;

	/// <summary>
	/// Coin cost of a random unlock per section key, e.g. 500 coins for a random ball. BuyRandom
	/// charges it, and the page setup writes it on the random button.
	/// </summary>
	private readonly Dictionary<string, int> RandomPurchasePrice =
		new Dictionary<string, int>{{"WCteam",200}, {"crazyteam",500}, {"ball",500}, {"field",1500}, {"EPLteam",500}};

	public delegate void ChoisesDone();
	/// <summary>
	/// Raised by Choose after the panel is hidden and before the scene load is requested.
	/// </summary>
	public ChoisesDone ChoisesDoneCallback;
	public delegate void DailyClick();
	/// <summary>
	/// Static event raised when the player confirms an unowned item whose price type is
	/// dailyreward. Nothing happens if no listener is attached.
	/// </summary>
	public static DailyClick dailyClicked;

	/// <summary>
	/// Must be set before TooglePanel(true) or InitChoose. It decides which strips are filled,
	/// which pages exist and which userConfig fields are read and written.
	/// </summary>
	public Mode choosenMode;

	/// <summary>
	/// Each listener added here is removed in OnDisable. The confirm, pack and pack-buy buttons get
	/// their listeners later, from ChangePage, the Switch methods and InitPacks, and OnDisable
	/// clears those as well.
	/// </summary>
	private void OnEnable(){
		settingsBtn.onClick.AddListener (OpenSettings);
		UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

		backBtn.onClick.AddListener (Back);
		adBtn.onClick.AddListener (WatchAd);
		randomBtn.onClick.AddListener (BuyRandom);
		shareBtn.onClick.AddListener (ShareScreenshotWithText);

		worldCupBTN.onClick.AddListener (SwitchToWorldCupTeams);
		crazyBTN.onClick.AddListener (SwitchToCrazyTeams);
		// Jumps straight back to the first page from whatever page is showing.
		editChoiseBTN.onClick.AddListener (() => {
			currentPage = pages[0];
			ChangePage();
		});

		// The ad service calls these when a rewarded video finishes loading or starts loading
		// again. They flip the ad buttons between their ready and loading looks.
		ServiceIronSource.Instance.AddRewardedVideoLoadedCallback (AdLoadedCallback);
		ServiceIronSource.Instance.AddRewardedVideoLoadingCallback (AdLoading);

		IAPManager.NinjaPackPurch += PackPurchaised;
		packPanelCancelBTN.onClick.AddListener (() => {
			packPanel.SetActive(false);
			AkSoundEngine.PostEvent("ButtonUI", gameObject);
		});

		// A claimed daily reward passes the item id. RefreshScorlls recolors that item if it sits
		// in any built strip.
		DailyRewardManager.rewardClaimed += RefreshScorlls;
	}

	/// <summary>
	/// RemoveAllListeners clears only listeners added at runtime, so disabling and re-enabling the
	/// object does not stack duplicate handlers on the buttons.
	/// </summary>
	private void OnDisable(){
		settingsBtn.onClick.RemoveAllListeners ();
		UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

		backBtn.onClick.RemoveAllListeners ();
		adBtn.onClick.RemoveAllListeners ();
		randomBtn.onClick.RemoveAllListeners ();
		shareBtn.onClick.RemoveAllListeners ();
		confirmChoiceBTN.onClick.RemoveAllListeners ();
		worldCupBTN.onClick.RemoveAllListeners ();
		crazyBTN.onClick.RemoveAllListeners ();
		editChoiseBTN.onClick.RemoveAllListeners ();

		ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback (AdLoadedCallback);
		ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback (AdLoading);

		packBTN.onClick.RemoveAllListeners ();
		IAPManager.NinjaPackPurch -= PackPurchaised;
		packPanelCancelBTN.onClick.RemoveAllListeners ();
		packPanelBuyBTN.onClick.RemoveAllListeners ();

		DailyRewardManager.rewardClaimed -= RefreshScorlls;
	}

	/// <summary>
	/// Runs once, after the first OnEnable. The share button stays hidden once the shared key
	/// exists in PlayerPrefs, which ShareScreenshotWithText writes. EPL skips the pack offer here
	/// and in ChangePage.
	/// </summary>
	void Start () {
		RenderSoftCurrency ();
		if(ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1) ServiceIronSource.Instance.CallDisplayBanner();
		shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
		if (choosenMode != Mode.EPL) {
			InitPacks ();
		}
	}
	
	/// <summary>
	/// Sets up the screen for choosenMode: fills the strips the mode needs, picks the starting team
	/// panel, builds pages, then shows the first page. TooglePanel(true) calls it each time the
	/// panel opens, and the Fill methods skip strips that are already built.
	/// </summary>
	public void InitChoose(){
		isFirstTimeInMode = false;
		if (choosenMode == Mode.WorldCup) {
			FillWorldCupTeamsScroll ();
			FillCrazyTeamsScroll ();

			worldCupBTN.gameObject.SetActive(true);
			crazyBTN.gameObject.SetActive(true);
			// The saved team decides the starting tab. If its id is in the normal team list, the
			// WorldCup strip opens; otherwise the crazy strip opens. The crazy strip also opens
			// when nothing is saved, since Contains(null) finds nothing.
			if (ServiceXML.Instance.teams.Select(l => l.id).ToList().Contains (MainRoot.Instance.userConfig.wcPlayerTeamId)) {
				worldCupPanel.SetActive (true);
				crazyPanel.SetActive (false);
				eplPanel.SetActive (false);
			} else {
				worldCupPanel.SetActive (false);
				crazyPanel.SetActive (true);
				eplPanel.SetActive (false);
			}

			pages = new List<ChooseTeamPage> { ChooseTeamPage.team };

			// WorldCup has all three pages, so both the ball and field strips are built here too.
			FillBallScroll ();

			FillFieldScroll ();

			pages.Add (ChooseTeamPage.ball);
			pages.Add (ChooseTeamPage.field);
		} else if (choosenMode == Mode.CrazyCup) {
			FillWorldCupTeamsScroll();
			FillCrazyTeamsScroll();

			worldCupBTN.gameObject.SetActive(true);
			crazyBTN.gameObject.SetActive(true);
			if (ServiceXML.Instance.teams.Select(l => l.id).ToList().Contains (MainRoot.Instance.userConfig.ccPlayerTeamId)) {
				worldCupPanel.SetActive (true);
				crazyPanel.SetActive (false);
				eplPanel.SetActive (false);
			} else {
				worldCupPanel.SetActive (false);
				crazyPanel.SetActive (true);
				eplPanel.SetActive (false);
			}

			// CrazyCup offers only the team page, so confirming an owned team ends the flow at
			// once.
			pages = new List<ChooseTeamPage> { ChooseTeamPage.team };

		} else if (choosenMode == Mode.Endless) {
			FillWorldCupTeamsScroll();
			FillCrazyTeamsScroll ();
			FillBallScroll ();
			worldCupBTN.gameObject.SetActive(true);
			crazyBTN.gameObject.SetActive(true);
			if (ServiceXML.Instance.teams.Select(l => l.id).ToList().Contains (MainRoot.Instance.userConfig.nePlayerTeamId)) {
				worldCupPanel.SetActive (true);
				crazyPanel.SetActive (false);
				eplPanel.SetActive (false);
			} else {
				worldCupPanel.SetActive (false);
				crazyPanel.SetActive (true);
				eplPanel.SetActive (false);
			}

			pages = new List<ChooseTeamPage> { ChooseTeamPage.team, ChooseTeamPage.ball };
		} else if (choosenMode == Mode.Zombie) {
			FillWorldCupTeamsScroll();
			FillCrazyTeamsScroll ();
			FillBallScroll ();
			worldCupBTN.gameObject.SetActive(true);
			crazyBTN.gameObject.SetActive(true);
			if(ServiceXML.Instance.teams.Select(l => l.id).ToList().Contains (MainRoot.Instance.userConfig.zPlayerTeamId)){
				worldCupPanel.SetActive(true);
				crazyPanel.SetActive(false);
				eplPanel.SetActive(false);
			}else{
				worldCupPanel.SetActive(false);
				crazyPanel.SetActive(true);
				eplPanel.SetActive(false);
			}

			pages = new List<ChooseTeamPage> { ChooseTeamPage.team, ChooseTeamPage.ball };
		} else if (choosenMode == Mode.EPL) {
			// EPL uses its own strip, hides the WorldCup/Crazy tabs and leaves only the EPL panel
			// active, so ChangePage will pick SwitchToEPLTeams.
			FillEPLTeamsScroll ();

			FillBallScroll ();
			FillFieldScroll ();

			worldCupPanel.SetActive(false);
			crazyPanel.SetActive(false);
			eplPanel.SetActive(true);
			worldCupBTN.gameObject.SetActive(false);
			crazyBTN.gameObject.SetActive(false);

			pages = new List<ChooseTeamPage> { ChooseTeamPage.team, ChooseTeamPage.ball, ChooseTeamPage.field };
		}

		// ChangePage runs while isFirstTimeInMode is still false (it was reset at the top), so it
		// first shows the navigation buttons. The check below then hides them again for a first
		// visit. Swapping the two steps would leave the buttons visible.
		currentPage = pages[0];
		ChangePage ();

		// If no rewarded video is ready yet, the ad buttons start in their loading look until
		// AdLoadedCallback fires.
		if(!ServiceIronSource.Instance.CheckRewardBasedVideo()) AdLoading();

		// && binds tighter than ||, so this reads (WorldCup and free WC team not yet claimed) or
		// (EPL and free EPL team not yet claimed). Claiming the free team later does not clear the
		// flag during this visit, because only InitChoose computes it.
		if (choosenMode == Mode.WorldCup && !MainRoot.Instance.userConfig.wcFreeTeamClaimed || choosenMode == Mode.EPL && !MainRoot.Instance.userConfig.eplFreeTeamClaimed) {
			backBtn.gameObject.SetActive (false);
			randomBtn.gameObject.SetActive (false);
			shareBtn.gameObject.SetActive (false);
			adBtn.gameObject.SetActive (false);
			settingsBtn.gameObject.SetActive (false);
			packBTN.gameObject.SetActive (false);

			isFirstTimeInMode = true;
		}else{
			isFirstTimeInMode = false;
		}
	}

	/// <summary>
	/// Shows the page in currentPage, hides the other two and points confirmChoiceBTN at that
	/// page's handler. On the team page, the Switch method for the active team panel does the
	/// binding. Navigation buttons are re-shown only outside a first visit.
	/// </summary>
	private void ChangePage(){
		if (currentPage == ChooseTeamPage.team) {
			teamPage.SetActive (true);
			ballPage.SetActive (false);
			fieldPage.SetActive (false);
			if (isFirstTimeInMode == false) {
				backBtn.gameObject.SetActive (true);
				randomBtn.gameObject.SetActive (true);
				adBtn.gameObject.SetActive (true);
				shareBtn.gameObject.SetActive (!PlayerPrefs.HasKey ("shared"));
				editChoiseBTN.gameObject.SetActive (false);
			}
			// Pack ownership is re-checked on each team-page visit, so the pack button disappears
			// once all its teams are owned.
			if (choosenMode != Mode.EPL) {
				InitPacks ();
			}

			// The panel left active by InitChoose, a tab button or PackPurchaised decides which
			// team list and confirm handler the team page uses.
			if(worldCupPanel.activeSelf) SwitchToWorldCupTeams();
			else if(crazyPanel.activeSelf) SwitchToCrazyTeams();
			else if(eplPanel.activeSelf) SwitchToEPLTeams();
		} else if (currentPage == ChooseTeamPage.ball) {
			teamPage.SetActive (false);
			ballPage.SetActive (true);
			fieldPage.SetActive (false);
			// The label is filled from the index kept from the last visit, before ToBallCor moves
			// the strip to the saved ball.
			ballNameTXT.text = ServiceXML.Instance.balls [currentBallIndex].name;
			randomBtn.GetComponentInChildren<TextMeshProUGUI> ().text = RandomPurchasePrice ["ball"].ToString ();
			if (isFirstTimeInMode == false) {
				backBtn.gameObject.SetActive (true);
				randomBtn.gameObject.SetActive (true);
				adBtn.gameObject.SetActive (true);
				packBTN.gameObject.SetActive (false);
				shareBtn.gameObject.SetActive (!PlayerPrefs.HasKey ("shared"));
				editChoiseBTN.gameObject.SetActive (false);
			}
			// Listeners are cleared before one is added, so the confirm button carries a single
			// handler from this class however often the pages switch.
			confirmChoiceBTN.onClick.RemoveAllListeners ();
			confirmChoiceBTN.onClick.AddListener (ConfirmBallChoice);

			StartCoroutine (ToBallCor ());
		} else if (currentPage == ChooseTeamPage.field) {
			teamPage.SetActive (false);
			ballPage.SetActive (false);
			fieldPage.SetActive (true);
			fieldNameTXT.text = ServiceXML.Instance.fields [currentFieldIndex].name;
			randomBtn.GetComponentInChildren<TextMeshProUGUI> ().text = RandomPurchasePrice ["field"].ToString ();
			if (isFirstTimeInMode == false) {
				backBtn.gameObject.SetActive (true);
				randomBtn.gameObject.SetActive (true);
				adBtn.gameObject.SetActive (true);
				shareBtn.gameObject.SetActive (!PlayerPrefs.HasKey ("shared"));
				packBTN.gameObject.SetActive (false);
				editChoiseBTN.gameObject.SetActive (false);
			}
			confirmChoiceBTN.onClick.RemoveAllListeners ();
			confirmChoiceBTN.onClick.AddListener (ConfirmFieldChoice);

			StartCoroutine (ToFieldCor ());
		}

		// Re-checks ad readiness on every page change, so ad buttons shown above drop back to
		// their loading look when no video is ready.
		if(!ServiceIronSource.Instance.CheckRewardBasedVideo()) AdLoading();
	}

	/// <summary>
	/// Three frame yields put the strip move in a later frame than the one where ChangePage
	/// activated the ball page, so BallScrollTo reads child positions from that later frame. A mode
	/// with no saved ball falls back to a fixed default id. CrazyCup has no branch because it has
	/// no ball page.
	/// </summary>
	IEnumerator ToBallCor(){
		yield return null;
		yield return null;
		yield return null;
		if (choosenMode == Mode.WorldCup) {
			if (MainRoot.Instance.userConfig.currentBallWC != null) {
				BallScrollTo (MainRoot.Instance.userConfig.currentBallWC);
			}else{
				BallScrollTo ("DefaultBall");
			}
		} else if (choosenMode == Mode.Endless) {
			if (MainRoot.Instance.userConfig.neBallId != null) {
				BallScrollTo (MainRoot.Instance.userConfig.neBallId);
			}else{
				BallScrollTo ("DefaultBall");
			}
		}else if (choosenMode == Mode.Zombie) {
			if (MainRoot.Instance.userConfig.zBallId != null) {
				BallScrollTo (MainRoot.Instance.userConfig.zBallId);
			}else{
				BallScrollTo ("DefaultBall");
			}
		} else if (choosenMode == Mode.EPL) {
			if (MainRoot.Instance.userConfig.eplBallId != null) {
				BallScrollTo (MainRoot.Instance.userConfig.eplBallId);
			}else{
				BallScrollTo ("DefaultBall");
			}
		}
	}

	/// <summary>
	/// Same delayed scroll as ToBallCor, for fields. Only WorldCup and EPL have a field page, so
	/// only they are handled.
	/// </summary>
	IEnumerator ToFieldCor(){
		yield return null;
		yield return null;
		yield return null;
		if (choosenMode == Mode.WorldCup) {
			if (MainRoot.Instance.userConfig.currentFieldWC != null) {
				FieldScrollTo (MainRoot.Instance.userConfig.currentFieldWC);
			}else{
				FieldScrollTo ("DefaultField");
			}
		}else if (choosenMode == Mode.EPL) {
			if (MainRoot.Instance.userConfig.eplFieldId != null) {
				FieldScrollTo (MainRoot.Instance.userConfig.eplFieldId);
			}else{
				FieldScrollTo ("DefaultField");
			}
		}
	}

	/// <summary>
	/// Ends the flow: hides the panel, notifies ChoisesDoneCallback, then asks the preloader for
	/// the mode's scene. For WorldCup it also clears startedChooseWCTeam, which TooglePanel sets;
	/// because the panel is hidden directly here and not through TooglePanel, the flag stays
	/// cleared.
	/// </summary>
	private void Choose(){
		panel.SetActive (false);
		if(ChoisesDoneCallback!=null) ChoisesDoneCallback();
		if (choosenMode == Mode.WorldCup) {
			Preloader.Instance.LoadNewScene ("Table", 2);
			MainRoot.Instance.userConfig.startedChooseWCTeam = false;
		} else if (choosenMode == Mode.CrazyCup) {
			Preloader.Instance.LoadNewScene ("CrazyCupMenu", 0);
		} else if (choosenMode == Mode.Endless) {
			Preloader.Instance.LoadNewScene ("NewEndless", 1);
		} else if (choosenMode == Mode.Zombie) {
			Preloader.Instance.LoadNewScene ("Zombie", 3);
		}else if (choosenMode == Mode.EPL) {
			Preloader.Instance.LoadNewScene ("EPLTable", 2);
		}
	}

	/// <summary>
	/// Reached only for owned items. Writes the centered item's id into the userConfig slot for the
	/// current mode and page, then advances. In WorldCup the same wcPlayerTeamId holds either a
	/// normal or a crazy team id, depending on which panel was active, and InitChoose later uses
	/// that id to choose the starting tab.
	/// </summary>
	private void Confirm(){
		if (choosenMode == Mode.WorldCup) {
			if (teamPage.activeSelf) {
				if (worldCupPanel.activeSelf) {
					MainRoot.Instance.userConfig.wcPlayerTeamId = ServiceXML.Instance.teams [currentTeamIndex].id;
				} else if (crazyPanel.activeSelf) {
					MainRoot.Instance.userConfig.wcPlayerTeamId = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id;
				}
			} else if (ballPage.activeSelf) {
				MainRoot.Instance.userConfig.currentBallWC = ServiceXML.Instance.balls [currentBallIndex].id;
			} else if (fieldPage.activeSelf) {
				MainRoot.Instance.userConfig.currentFieldWC = ServiceXML.Instance.fields [currentFieldIndex].id;
			}
		} else if (choosenMode == Mode.CrazyCup) {
			// CrazyCup has no other pages, so this branch skips the page check.
			if (worldCupPanel.activeSelf) {
				MainRoot.Instance.userConfig.ccPlayerTeamId = ServiceXML.Instance.teams [currentTeamIndex].id;
			} else if (crazyPanel.activeSelf) {
				MainRoot.Instance.userConfig.ccPlayerTeamId = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id;
			}
		} else if (choosenMode == Mode.Endless) {
			if (teamPage.activeSelf) {
				if (worldCupPanel.activeSelf) {
					MainRoot.Instance.userConfig.nePlayerTeamId = ServiceXML.Instance.teams [currentTeamIndex].id;
				} else if (crazyPanel.activeSelf) {
					MainRoot.Instance.userConfig.nePlayerTeamId = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id;
				}
			} else if (ballPage.activeSelf) {
				MainRoot.Instance.userConfig.neBallId = ServiceXML.Instance.balls [currentBallIndex].id;
			}
		} else if (choosenMode == Mode.Zombie) {
			if (teamPage.activeSelf) {
				if (worldCupPanel.activeSelf) {
					MainRoot.Instance.userConfig.zPlayerTeamId = ServiceXML.Instance.teams [currentTeamIndex].id;
				} else if (crazyPanel.activeSelf) {
					MainRoot.Instance.userConfig.zPlayerTeamId = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id;
				}
			} else if (ballPage.activeSelf) {
				MainRoot.Instance.userConfig.zBallId = ServiceXML.Instance.balls [currentBallIndex].id;
			}
		} else if (choosenMode == Mode.EPL) {
			if (teamPage.activeSelf) {
				MainRoot.Instance.userConfig.eplPlayerTeamId = ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id;
			} else if (ballPage.activeSelf) {
				MainRoot.Instance.userConfig.eplBallId = ServiceXML.Instance.balls [currentBallIndex].id;
			}else if(fieldPage.activeSelf){
				MainRoot.Instance.userConfig.eplFieldId = ServiceXML.Instance.fields [currentFieldIndex].id;
			}
		}


		// Worked example for WorldCup, with pages [team, ball, field]. Confirming on ball gives
		// next = 2, and the field page opens. Confirming on field gives next = 3, which is not
		// below Count 3, so Choose runs.
		int next = pages.IndexOf (currentPage) + 1;
		if (next < pages.Count) {
			currentPage = pages [next];
			ChangePage ();
		} else {
			Choose ();
		}
	}
		
	/// <summary>
	/// On the team page the panel closes only when the current scene is Menu and this is not a
	/// first visit. On any other page it steps one page back. That step cannot run for the team
	/// page, which is always pages[0], so the index never goes below 0.
	/// </summary>
	private void Back(){
		if (currentPage == ChooseTeamPage.team) {
			if (Preloader.Instance.GetCurrentScene () == "Menu" && !isFirstTimeInMode) {
				TooglePanel (false);
			}
		} else {
			currentPage = pages [pages.IndexOf (currentPage) - 1];
			ChangePage ();
		}
	}

	/// <summary>
	/// Opening runs InitChoose before the panel is activated, so strips and pages are set up first.
	/// For WorldCup, startedChooseWCTeam is set both when the panel opens and when it closes.
	/// </summary>
	public void TooglePanel(bool _state){
		if(_state){
			InitChoose();
			// EPL shows no pack offer, so the button is forced off even if an earlier mode left it
			// visible.
			if (choosenMode == Mode.EPL) {
				packBTN.gameObject.SetActive (false);
			}
		}
		panel.SetActive (_state);
		if (choosenMode == Mode.WorldCup) {
			MainRoot.Instance.userConfig.startedChooseWCTeam = true;
		}
	}

	public bool IsActive(){
		return panel.activeSelf;
	}


	private void ShowPopUp(string text){
		popUp.Open (text, null);
	}
		

	/// <summary>
	/// On Android the hardware back key arrives as KeyCode.Escape, so this handles the device back
	/// button as well as a keyboard Escape.
	/// </summary>
	void LateUpdate () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			HardWare ();
		}
	}

	/// <summary>
	/// Back is honored only in the Menu scene and while the panel is open. Back itself adds the
	/// first-visit rule.
	/// </summary>
	private void HardWare(){
		if (Preloader.Instance.GetCurrentScene () == "Menu" && IsActive()) {
			Back ();
		}
	}





	/// <summary>
	/// Builds one preview per normal team in ServiceXML order, so child i matches teams[i]; the
	/// scroll callbacks and Confirm rely on that match. Each child is renamed to the team id so
	/// Find(id) can locate it later, and the first child starts enlarged and selected.
	/// </summary>
	private void FillWorldCupTeamsScroll() {
		if (!isWCFilled) {
			teamColoredPreviewList = ServiceSprites.Instance.GetTeamColoredPreviews();
			teamBWPreviewList = ServiceSprites.Instance.GetTeamBWPreviews ();
			for (int i = 0; i < ServiceXML.Instance.teams.Count; i++) {
				GameObject obj = Instantiate(teamPreviewPrefab, teamWCPreviewScroll);
				// Owned teams show the colored sprite and others the BW one. A sprite is matched
				// by its name equalling the team id, and List.Find returns null when none matches.
				if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.teams [i].id)) {
					obj.GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == ServiceXML.Instance.teams [i].id);
				}else{
					obj.GetComponent<Image> ().sprite = teamBWPreviewList.Find (q => q.name == ServiceXML.Instance.teams [i].id);
				}
				obj.name = ServiceXML.Instance.teams [i].id;
			}

			teamWCPreviewScroll.GetChild (0).localScale = 1.3f * oneVector;
			currentTeamIndex = 0;
			// Each team covers 1/Count of the scroll range; for example, 32 teams give 0.03125 per
			// team.
			scrollValuePerTeam = 1f / ServiceXML.Instance.teams.Count;

			isWCFilled = true;
		}
	}

	/// <summary>
	/// Same build as the WorldCup strip, against the crazy team list and its own sprite lists.
	/// </summary>
	private void FillCrazyTeamsScroll() {
		if (!isCrazyFilled) {
			teamCrazyColoredPreviewList = ServiceSprites.Instance.GetCrazyTeamColoredPreviews();
			teamCrazyBWPreviewList = ServiceSprites.Instance.GetCrazyTeamBWPreviews ();
			for (int i = 0; i < ServiceXML.Instance.crazyTeams.Count; i++) {
				GameObject obj = Instantiate(teamPreviewPrefab, teamCrazyPreviewScroll);
				if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.crazyTeams [i].id)) {
					obj.GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == ServiceXML.Instance.crazyTeams [i].id);
				}else{
					obj.GetComponent<Image> ().sprite = teamCrazyBWPreviewList.Find (q => q.name == ServiceXML.Instance.crazyTeams [i].id);
				}
				obj.name = ServiceXML.Instance.crazyTeams [i].id;
			}

			teamCrazyPreviewScroll.GetChild (0).localScale = 1.3f * oneVector;
			currentCrazyTeamIndex = 0;
			scrollValuePerCrazyTeam = 1f / ServiceXML.Instance.crazyTeams.Count;
			isCrazyFilled = true;
		}
	}

	/// <summary>
	/// Same pattern for balls; ownership comes from purchasedBalls, not purchasedTeams.
	/// </summary>
	private void FillBallScroll() {
		if (!isBallFilled) {
			ballColoredPreviewList = ServiceSprites.Instance.GetBallColoredPreviews();
			ballBWPreviewList = ServiceSprites.Instance.GetBallBWPreviews ();
			for (int i = 0; i < ServiceXML.Instance.balls.Count; i++) {
				GameObject obj = Instantiate(ballPreviewPrefab, ballPreviewScroll);
				if (MainRoot.Instance.userConfig.purchasedBalls.Contains (ServiceXML.Instance.balls [i].id)) {
					obj.GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == ServiceXML.Instance.balls [i].id);
				}else{
					obj.GetComponent<Image> ().sprite = ballBWPreviewList.Find (q => q.name == ServiceXML.Instance.balls [i].id);
				}
				obj.name = ServiceXML.Instance.balls [i].id;
			}
				
			ballPreviewScroll.GetChild (0).localScale = 1.3f * oneVector;
			currentBallIndex = 0;
			scrollValuePerBall = 1f / ServiceXML.Instance.balls.Count;
			isBallFilled = true;
		}
	}

	/// <summary>
	/// Same pattern for fields, with ownership from purchasedFields.
	/// </summary>
	private void FillFieldScroll() {
		if (!isFieldFilled) {
			fieldColoredPreviewList = ServiceSprites.Instance.GetFieldColoredPreviews();
			fieldBWPreviewList = ServiceSprites.Instance.GetFieldBWPreviews ();
			for (int i = 0; i < ServiceXML.Instance.fields.Count; i++) {
				GameObject obj = Instantiate (fieldPreviewPrefab, fieldPreviewScroll);
				if (MainRoot.Instance.userConfig.purchasedFields.Contains (ServiceXML.Instance.fields [i].id)) {
					obj.GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == ServiceXML.Instance.fields [i].id);
				}else{
					obj.GetComponent<Image> ().sprite = fieldBWPreviewList.Find (q => q.name == ServiceXML.Instance.fields [i].id);
				}
				obj.name = ServiceXML.Instance.fields [i].id;
			}
				
			fieldPreviewScroll.GetChild (0).localScale = 1.3f * oneVector;
			currentFieldIndex = 0;
			scrollValuePerField = 1f / ServiceXML.Instance.fields.Count;
			isFieldFilled = true;
		}
	}

	/// <summary>
	/// EPL logos come from one sprite list. An owned team gets its own material copy with
	/// _GrayscaleAmount set to 0; copying first means the change affects only this image and not
	/// the material shared by the other previews. Unowned logos keep the prefab's material.
	/// </summary>
	private void FillEPLTeamsScroll() {
		if (!isEPLFilled) {
			eplPreviewList = ServiceSprites.Instance.GetEPLLogos ();
			for (int i = 0; i < ServiceXML.Instance.eplTeams.Count; i++) {
				GameObject obj = Instantiate (eplPreviewPrefab, eplPreviewScroll);
				if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.eplTeams [i].id)) {
					Image img = obj.GetComponent<Image> ();
					img.sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [i].id);
					img.material = new Material (img.material);
					img.material.SetFloat ("_GrayscaleAmount", 0f);
				} else {
					obj.GetComponent<Image> ().sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [i].id);
				}
				obj.name = ServiceXML.Instance.eplTeams [i].id;
			}

			eplPreviewScroll.GetChild (0).localScale = 1.3f * oneVector;
			currentTeamIndex = 0;
			scrollValuePerEPLTeam = 1f / ServiceXML.Instance.eplTeams.Count;
			isEPLFilled = true;
		}
	}

	/// <summary>
	/// Receives the strip's scroll position. Dividing x by the per-team share and flooring gives
	/// the centered team. With 10 teams (0.1 each), x = 0.37 gives 3, and x = 1.0 gives 10, which
	/// is clamped to 9. Overscroll below 0 is clamped to 0.
	/// </summary>
	public void OnNormalTeamScrollValueChanged(Vector2 value) {
		int index = Mathf.FloorToInt(value.x / scrollValuePerTeam);

		if (index < 0) {
			index = 0;
		}
		if (index > ServiceXML.Instance.teams.Count - 1) {
			index = ServiceXML.Instance.teams.Count - 1;
		}

		// The old centered child drops back to normal size before the index changes, so only the
		// new index stays enlarged.
		teamWCPreviewScroll.GetChild (currentTeamIndex).localScale = oneVector;
		currentTeamIndex = index;
		teamWCPreviewScroll.GetChild (currentTeamIndex).localScale = 1.3f * oneVector;
		teamNameTXT.text = ServiceXML.Instance.teams [index].name;

		// Badges follow a fixed priority: owned first, then the unclaimed free WorldCup team (any
		// unowned team counts as free in that state), then the item's priceType. An unrecognized
		// priceType matches no branch and leaves the badges as they were.
		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.teams [currentTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (choosenMode == Mode.WorldCup && !MainRoot.Instance.userConfig.wcFreeTeamClaimed) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (true);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.teams [currentTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			// Ad-priced items show progress as watched/needed. After two of five required ads the
			// badge reads "2/5". The count is shared across all ad-priced items.
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.teams [currentTeamIndex].price);
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}
	}

	/// <summary>
	/// Same index mapping as the normal team strip. Crazy teams have no free-team branch, so an
	/// unowned crazy team goes straight to its priceType badge.
	/// </summary>
	public void OnCrazyTeamScrollValueChanged(Vector2 value) {
		int index = Mathf.FloorToInt(value.x / scrollValuePerCrazyTeam);

		if (index < 0) {
			index = 0;
		}
		if (index > ServiceXML.Instance.crazyTeams.Count - 1) {
			index = ServiceXML.Instance.crazyTeams.Count - 1;
		}

		teamCrazyPreviewScroll.GetChild (currentCrazyTeamIndex).localScale = oneVector;
		currentCrazyTeamIndex = index;
		teamCrazyPreviewScroll.GetChild (currentCrazyTeamIndex).localScale = 1.3f * oneVector;
		teamNameTXT.text = ServiceXML.Instance.crazyTeams[index].name;

		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}
	}

	/// <summary>
	/// EPL version of the index mapping; its free-team branch checks eplFreeTeamClaimed.
	/// </summary>
	public void OnEPLTeamScrollValueChanged(Vector2 value) {
		int index = Mathf.FloorToInt(value.x / scrollValuePerEPLTeam);

		if (index < 0) {
			index = 0;
		}
		if (index > ServiceXML.Instance.eplTeams.Count - 1) {
			index = ServiceXML.Instance.eplTeams.Count - 1;
		}

		eplPreviewScroll.GetChild (currentEPLTeamIndex).localScale = oneVector;
		currentEPLTeamIndex = index;
		eplPreviewScroll.GetChild (currentEPLTeamIndex).localScale = 1.3f * oneVector;
		teamNameTXT.text = ServiceXML.Instance.eplTeams[index].name;

		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (choosenMode == Mode.EPL && !MainRoot.Instance.userConfig.eplFreeTeamClaimed) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (true);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}
	}

	/// <summary>
	/// Ball version: ownership comes from purchasedBalls, and there is no free branch.
	/// </summary>
	public void OnBallScrollValueChanged(Vector2 value) {
		int index = Mathf.FloorToInt(value.x / scrollValuePerBall);

		if (index < 0) {
			index = 0;
		}
		if (index > ServiceXML.Instance.balls.Count - 1) {
			index = ServiceXML.Instance.balls.Count - 1;
		}

		ballPreviewScroll.GetChild (currentBallIndex).localScale = oneVector;
		currentBallIndex = index;
		ballPreviewScroll.GetChild (currentBallIndex).localScale = 1.3f * oneVector;
		ballNameTXT.text = ServiceXML.Instance.balls [index].name;

		if (MainRoot.Instance.userConfig.purchasedBalls.Contains (ServiceXML.Instance.balls [currentBallIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.balls [currentBallIndex].price.ToString ();
		} else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.balls[currentBallIndex].price);
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}
	}

	/// <summary>
	/// Field version, checking purchasedFields, with no free branch.
	/// </summary>
	public void OnFieldScrollValueChanged(Vector2 value) {
		int index = Mathf.FloorToInt(value.x / scrollValuePerField);

		if (index < 0) {
			index = 0;
		}
		if (index > ServiceXML.Instance.fields.Count - 1) {
			index = ServiceXML.Instance.fields.Count - 1;
		}

		fieldPreviewScroll.GetChild (currentFieldIndex).localScale = oneVector;
		currentFieldIndex = index;
		fieldPreviewScroll.GetChild (currentFieldIndex).localScale = 1.3f * oneVector;
		fieldNameTXT.text = ServiceXML.Instance.fields[index].name;

		if (MainRoot.Instance.userConfig.purchasedFields.Contains (ServiceXML.Instance.fields [currentFieldIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.fields [currentFieldIndex].price.ToString ();
		} else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.fields[currentFieldIndex].price);
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}
	}




	/// <summary>
	/// Called by the WorldCup tab and by ChangePage. Highlights the WorldCup tab, shows its strip,
	/// binds confirm to ConfirmTeamChoice and redraws the badges for the team at currentTeamIndex.
	/// Then the delayed scroll to the saved team runs.
	/// </summary>
	private void SwitchToWorldCupTeams(){
		worldCupBTN.GetComponent<Image>().color = whiteColor;
		worldCupBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;
		crazyBTN.GetComponent<Image>().color = tintColor;
		crazyBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

		worldCupPanel.SetActive(true);
		crazyPanel.SetActive(false);
		eplPanel.SetActive(false);

		confirmChoiceBTN.onClick.RemoveAllListeners ();
		confirmChoiceBTN.onClick.AddListener (ConfirmTeamChoice);

		// Same badge priority as OnNormalTeamScrollValueChanged. It is repeated here so the badges
		// match this strip right after the switch, without waiting for a scroll change.
		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.teams [currentTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (choosenMode == Mode.WorldCup && !MainRoot.Instance.userConfig.wcFreeTeamClaimed) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (true);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.teams [currentTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.teams [currentTeamIndex].price);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}

		teamNameTXT.text = ServiceXML.Instance.teams [currentTeamIndex].name;
		// The random button's label switches to the random price for this list.
		randomBtn.GetComponentInChildren<TextMeshProUGUI> ().text = RandomPurchasePrice ["WCteam"].ToString ();
		StartCoroutine (ToWCCor ());
	}

	/// <summary>
	/// After three frames, centers the strip on the mode's saved team, or on a fixed default id
	/// when nothing is saved. WCScrollTo does nothing if the id is not a child of the WorldCup
	/// strip, which happens when the saved team is a crazy team. The EPL branch targets the EPL
	/// strip instead.
	/// </summary>
	private IEnumerator ToWCCor(){
		yield return null;
		yield return null;
		yield return null;
		if (choosenMode == Mode.WorldCup) {
			if (MainRoot.Instance.userConfig.wcPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.wcPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.CrazyCup) {
			if (MainRoot.Instance.userConfig.ccPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.ccPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.EPL) {
			if (MainRoot.Instance.userConfig.eplPlayerTeamId != null) {
				EPLScrollTo (MainRoot.Instance.userConfig.eplPlayerTeamId);
			} else {
				EPLScrollTo ("Liverpool");
			}
		} else if (choosenMode == Mode.Endless) {
			if (MainRoot.Instance.userConfig.nePlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.nePlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.Zombie) {
			if (MainRoot.Instance.userConfig.zPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.zPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		}
	}

	/// <summary>
	/// Mirror of SwitchToWorldCupTeams for the crazy list, with ConfirmCrazyTeamChoice as the
	/// confirm handler and no free-team branch.
	/// </summary>
	private void SwitchToCrazyTeams(){
		worldCupBTN.GetComponent<Image>().color = tintColor;
		worldCupBTN.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;
		crazyBTN.GetComponent<Image>().color = whiteColor;
		crazyBTN.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

		worldCupPanel.SetActive(false);
		crazyPanel.SetActive(true);
		eplPanel.SetActive(false);

		confirmChoiceBTN.onClick.RemoveAllListeners ();
		confirmChoiceBTN.onClick.AddListener (ConfirmCrazyTeamChoice);

		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].price);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}

		teamNameTXT.text = ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].name;
		randomBtn.GetComponentInChildren<TextMeshProUGUI> ().text = RandomPurchasePrice ["crazyteam"].ToString ();
		StartCoroutine (ToCCCor ());
	}

	/// <summary>
	/// Like ToWCCor, but against the crazy strip with its own default id. A saved id from the
	/// WorldCup list is not found there and leaves the strip where it is.
	/// </summary>
	private IEnumerator ToCCCor(){
		yield return null;
		yield return null;
		yield return null;
		if (choosenMode == Mode.WorldCup) {
			if (MainRoot.Instance.userConfig.wcPlayerTeamId != null) {
				CCScrollTo (MainRoot.Instance.userConfig.wcPlayerTeamId);
			} else {
				CCScrollTo ("Astronaut");
			}
		} else if (choosenMode == Mode.CrazyCup) {
			if (MainRoot.Instance.userConfig.ccPlayerTeamId != null) {
				CCScrollTo (MainRoot.Instance.userConfig.ccPlayerTeamId);
			} else {
				CCScrollTo ("Astronaut");
			}
		} else if (choosenMode == Mode.EPL) {
			if (MainRoot.Instance.userConfig.eplPlayerTeamId != null) {
				EPLScrollTo (MainRoot.Instance.userConfig.eplPlayerTeamId);
			} else {
				EPLScrollTo ("Liverpool");
			}
		} else if (choosenMode == Mode.Endless) {
			if (MainRoot.Instance.userConfig.nePlayerTeamId != null) {
				CCScrollTo (MainRoot.Instance.userConfig.nePlayerTeamId);
			} else {
				CCScrollTo ("Astronaut");
			}
		} else if (choosenMode == Mode.Zombie) {
			if (MainRoot.Instance.userConfig.zPlayerTeamId != null) {
				CCScrollTo (MainRoot.Instance.userConfig.zPlayerTeamId);
			} else {
				CCScrollTo ("Astronaut");
			}
		}
	}

	/// <summary>
	/// EPL counterpart. No tab colors change because InitChoose hides the tabs in EPL mode.
	/// </summary>
	private void SwitchToEPLTeams(){

		worldCupPanel.SetActive(false);
		crazyPanel.SetActive(false);
		eplPanel.SetActive(true);

		confirmChoiceBTN.onClick.RemoveAllListeners ();
		confirmChoiceBTN.onClick.AddListener (ConfirmEPLTeamChoice);

		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id)) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		} else if (choosenMode == Mode.EPL && !MainRoot.Instance.userConfig.eplFreeTeamClaimed) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (true);
			buttonForReward.SetActive (false);
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "coins") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (true);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForCoinsTxt.text = ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price.ToString ();
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "add") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (true);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
			buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "money") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (true);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "dailyreward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (true);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (false);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "reward") {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnNotPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
			buttonForFree.SetActive (false);
			buttonForReward.SetActive (true);
		}

		teamNameTXT.text = ServiceXML.Instance.eplTeams[currentEPLTeamIndex].name;
		randomBtn.GetComponentInChildren<TextMeshProUGUI> ().text = RandomPurchasePrice ["EPLteam"].ToString ();
		StartCoroutine (ToEPLCor ());
	}

	/// <summary>
	/// In EPL mode this centers the EPL strip on the saved team or a fixed default id; the other
	/// branches use the WorldCup strip.
	/// </summary>
	private IEnumerator ToEPLCor(){
		yield return null;
		yield return null;
		yield return null;
		if (choosenMode == Mode.WorldCup) {
			if (MainRoot.Instance.userConfig.wcPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.wcPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.CrazyCup) {
			if (MainRoot.Instance.userConfig.ccPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.ccPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.EPL) {
			if (MainRoot.Instance.userConfig.eplPlayerTeamId != null) {
				EPLScrollTo (MainRoot.Instance.userConfig.eplPlayerTeamId);
			} else {
				EPLScrollTo ("Liverpool");
			}
		} else if (choosenMode == Mode.Endless) {
			if (MainRoot.Instance.userConfig.nePlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.nePlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		} else if (choosenMode == Mode.Zombie) {
			if (MainRoot.Instance.userConfig.zPlayerTeamId != null) {
				WCScrollTo (MainRoot.Instance.userConfig.zPlayerTeamId);
			} else {
				WCScrollTo ("Russia");
			}
		}
	}




	/// <summary>
	/// Confirm handler for the WorldCup strip. An owned team is confirmed and the flow advances.
	/// Otherwise the branch for the team's price state runs and the page stays, so the player
	/// presses confirm again once the team is owned. The ButtonUI sound plays after every branch.
	/// </summary>
	void ConfirmTeamChoice(){
		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.teams [currentTeamIndex].id)) {
			Confirm ();
		} else if (choosenMode == Mode.WorldCup && !MainRoot.Instance.userConfig.wcFreeTeamClaimed) {
			MainRoot.Instance.userConfig.wcFreeTeamClaimed = true;
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForFree.SetActive (false);
			MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.teams [currentTeamIndex].id);
			teamWCPreviewScroll.Find (ServiceXML.Instance.teams [currentTeamIndex].id).GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == ServiceXML.Instance.teams [currentTeamIndex].id);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
			ServiceFirebaseAnalytics.Instance.LogFirstTeamWC (ServiceXML.Instance.teams [currentTeamIndex].id);
			ServiceGameAnalytics.Instance.LogFreeTeamWC (ServiceXML.Instance.teams [currentTeamIndex].id);
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "coins") {
			// Coins are checked before spending. With 250 coins and a price of 300, only the
			// NoMoney pop-up appears and nothing is added. On success the balance drops by the
			// price and the team joins purchasedTeams.
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.teams [currentTeamIndex].price) {
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.teams [currentTeamIndex].price;
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForCoins.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.teams [currentTeamIndex].id);
				teamWCPreviewScroll.Find (ServiceXML.Instance.teams [currentTeamIndex].id).GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == ServiceXML.Instance.teams [currentTeamIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.teams [currentTeamIndex].id, ServiceXML.Instance.teams [currentTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.teams [currentTeamIndex].id, ServiceXML.Instance.teams [currentTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_team_" + ServiceXML.Instance.teams [currentTeamIndex].id);
			} else {
				ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			}
		} else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "add") {
			// Ad-priced items compare the cumulative customizationAdsWatched count with the price
			// and subtract nothing. One run of watched ads can therefore unlock every ad item
			// priced at or below the count. Below the count, another rewarded video is offered.
			if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.teams [currentTeamIndex].price) {
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForAdd.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.teams [currentTeamIndex].id);
				teamWCPreviewScroll.Find (ServiceXML.Instance.teams [currentTeamIndex].id).GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == ServiceXML.Instance.teams [currentTeamIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.teams [currentTeamIndex].id, ServiceXML.Instance.teams [currentTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.teams [currentTeamIndex].id, ServiceXML.Instance.teams [currentTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_team_" + ServiceXML.Instance.teams [currentTeamIndex].id);
			} else {
				WatchAdForSkin ();
			}
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "money") {
			// Money-priced items are not sold one by one; confirming opens the pack panel.
			packPanel.SetActive (true);
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "dailyreward") {
			// Daily-reward items are handed to listeners of the static dailyClicked event.
			if (dailyClicked != null)
				dailyClicked ();
		}else if (ServiceXML.Instance.teams [currentTeamIndex].priceType == "reward") {
			// Reward items cannot be bought here; RewardMessage's pop-up says where they come
			// from.
			RewardMessage (ServiceXML.Instance.teams [currentTeamIndex].id);
		}

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// Crazy-team version of the handler. There is no free claim, and a purchase recolors the
	/// preview in the crazy strip.
	/// </summary>
	void ConfirmCrazyTeamChoice(){
		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id)) {
			Confirm ();
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "coins") {
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price) {
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price;
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForCoins.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
				teamCrazyPreviewScroll.Find (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
			} else {
				ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			}
		} else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "add") {
			if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price) {
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForAdd.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
				teamCrazyPreviewScroll.Find (ServiceXML.Instance.crazyTeams[currentCrazyTeamIndex].id).GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id, ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_crazy_team_" + ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
			} else {
				WatchAdForSkin ();
			}
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "money") {
			packPanel.SetActive (true);
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "dailyreward") {
			if (dailyClicked != null)
				dailyClicked ();
		}else if (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].priceType == "reward") {
			RewardMessage (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].id);
		}

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// EPL version. An unlock recolors the logo by copying its material and setting
	/// _GrayscaleAmount to 0, as FillEPLTeamsScroll does for owned teams.
	/// </summary>
	void ConfirmEPLTeamChoice(){
		if (MainRoot.Instance.userConfig.purchasedTeams.Contains (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id)) {
			Confirm ();
		} else if (choosenMode == Mode.EPL && !MainRoot.Instance.userConfig.eplFreeTeamClaimed) {
			MainRoot.Instance.userConfig.eplFreeTeamClaimed = true;
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForFree.SetActive (false);
			MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
			Image img = eplPreviewScroll.Find (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id).GetComponent<Image> ();
			img.sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
			img.material = new Material (img.material);
			img.material.SetFloat ("_GrayscaleAmount", 0f);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
			ServiceFirebaseAnalytics.Instance.LogFirstTeamEPL (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
			ServiceGameAnalytics.Instance.LogFreeTeamEPL (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
		} else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "coins") {
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price) {
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price;
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForCoins.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
				Image img = eplPreviewScroll.Find (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id).GetComponent<Image> ();
				img.sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
				img.material = new Material (img.material);
				img.material.SetFloat ("_GrayscaleAmount", 0f);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
			} else {
				ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			}
		}  else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "add") {
			if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price) {
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForAdd.SetActive (false);
				MainRoot.Instance.userConfig.purchasedTeams.Add (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
				Image img = eplPreviewScroll.Find (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id).GetComponent<Image> ();
				img.sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
				img.material = new Material (img.material);
				img.material.SetFloat ("_GrayscaleAmount", 0f);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_team_" + ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
			} else {
				WatchAdForSkin ();
			}
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "money") {
			packPanel.SetActive (true);
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "dailyreward") {
			if (dailyClicked != null)
				dailyClicked ();
		}else if (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].priceType == "reward") {
			RewardMessage (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].id);
		}

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// Ball version, writing to purchasedBalls and recoloring in the ball strip.
	/// </summary>
	void ConfirmBallChoice(){
		if (MainRoot.Instance.userConfig.purchasedBalls.Contains (ServiceXML.Instance.balls [currentBallIndex].id)) {
			Confirm ();
		} else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "coins") {
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.balls [currentBallIndex].price) {
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.balls [currentBallIndex].price;
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForCoins.SetActive (false);
				MainRoot.Instance.userConfig.purchasedBalls.Add (ServiceXML.Instance.balls [currentBallIndex].id);
				ballPreviewScroll.Find (ServiceXML.Instance.balls [currentBallIndex].id).GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == ServiceXML.Instance.balls [currentBallIndex].id);
				// In the ball handler, the coin branch unlocks the first listed achievement
				// outright, while the ad branch increments it by one.
				ServiceGooglePlay.Instance.UnlockAchievement ("CgkIq-LZ2fwaEAIQCA");
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCQ", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCg", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("ball_" + ServiceXML.Instance.balls [currentBallIndex].id, ServiceXML.Instance.balls [currentBallIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("ball_" + ServiceXML.Instance.balls [currentBallIndex].id, ServiceXML.Instance.balls [currentBallIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_ball_" + ServiceXML.Instance.balls [currentBallIndex].id);
			} else {
				ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			}
		} else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "add") {
			if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls [currentBallIndex].price) {
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForAdd.SetActive (false);
				MainRoot.Instance.userConfig.purchasedBalls.Add (ServiceXML.Instance.balls [currentBallIndex].id);
				ballPreviewScroll.Find (ServiceXML.Instance.balls [currentBallIndex].id).GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == ServiceXML.Instance.balls [currentBallIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCA", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCQ", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCg", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("ball_" + ServiceXML.Instance.balls [currentBallIndex].id, ServiceXML.Instance.balls [currentBallIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("ball_" + ServiceXML.Instance.balls [currentBallIndex].id, ServiceXML.Instance.balls [currentBallIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_ball_" + ServiceXML.Instance.balls [currentBallIndex].id);
			} else {
				WatchAdForSkin ();
			}
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "money") {
			packPanel.SetActive (true);
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "dailyreward") {
			if (dailyClicked != null)
				dailyClicked ();
		}else if (ServiceXML.Instance.balls [currentBallIndex].priceType == "reward") {
			RewardMessage (ServiceXML.Instance.balls [currentBallIndex].id);
		}
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// Field version, writing to purchasedFields and recoloring in the field strip.
	/// </summary>
	void ConfirmFieldChoice(){
		if (MainRoot.Instance.userConfig.purchasedFields.Contains (ServiceXML.Instance.fields [currentFieldIndex].id)) {
			Confirm ();
		} else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "coins") {
			if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.fields [currentFieldIndex].price) {
				MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.fields [currentFieldIndex].price;
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForCoins.SetActive (false);
				MainRoot.Instance.userConfig.purchasedFields.Add (ServiceXML.Instance.fields [currentFieldIndex].id);
				fieldPreviewScroll.Find (ServiceXML.Instance.fields [currentFieldIndex].id).GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == ServiceXML.Instance.fields [currentFieldIndex].id);
				ServiceGooglePlay.Instance.UnlockAchievement ("CgkIq-LZ2fwaEAIQDg");
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQEA", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("field_" + ServiceXML.Instance.fields [currentFieldIndex].id, ServiceXML.Instance.fields [currentFieldIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("field_" + ServiceXML.Instance.fields [currentFieldIndex].id, ServiceXML.Instance.fields [currentFieldIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_field_" + ServiceXML.Instance.fields [currentFieldIndex].id);
			} else {
				ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			}
		} else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "add") {
			if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields [currentFieldIndex].price) {
				AkSoundEngine.PostEvent ("CoinSpend", gameObject);
				confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
				buttonForAdd.SetActive (false);
				MainRoot.Instance.userConfig.purchasedFields.Add (ServiceXML.Instance.fields [currentFieldIndex].id);
				fieldPreviewScroll.Find (ServiceXML.Instance.fields [currentFieldIndex].id).GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == ServiceXML.Instance.fields [currentFieldIndex].id);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDg", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDw", 1);
				ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQEA", 1);
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("field_" + ServiceXML.Instance.fields [currentFieldIndex].id, ServiceXML.Instance.fields [currentFieldIndex].price);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("field_" + ServiceXML.Instance.fields [currentFieldIndex].id, ServiceXML.Instance.fields [currentFieldIndex].price);
				Fabric.Crashlytics.Crashlytics.Log ("bought_field_" + ServiceXML.Instance.fields [currentFieldIndex].id);
			} else {
				WatchAdForSkin ();
			}
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "money") {
			packPanel.SetActive (true);
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "dailyreward") {
			if (dailyClicked != null)
				dailyClicked ();
		}else if (ServiceXML.Instance.fields [currentFieldIndex].priceType == "reward") {
			RewardMessage (ServiceXML.Instance.fields [currentFieldIndex].id);
		}

		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// A plain rewarded ad that pays coins. If the ad service cannot show a video, the call returns
	/// false and a No Ads pop-up appears instead.
	/// </summary>
	void WatchAd(){
		if(!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback)) ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
	}

	/// <summary>
	/// AdLoadedCallback and AdLoading mirror each other: one shows the ad buttons and hides both
	/// loading indicators, the other does the reverse. The ad service calls them as well as this
	/// class, and each reference is checked before use.
	/// </summary>
	void AdLoadedCallback(){
		if (adBtn != null) {
			adBtn.gameObject.SetActive (true);
		}
		if (adLoading != null) {
			adLoading.SetActive (false);
		}
		if (buttonForAddAvailable != null) {
			buttonForAddAvailable.SetActive (true);
		}
		if (buttonForAddLoading != null) {
			buttonForAddLoading.SetActive (false);
		}
	}

	void AdLoading(){
		if (adBtn != null) {
			adBtn.gameObject.SetActive (false);
		}
		if (adLoading != null) {
			adLoading.SetActive (true);
		}
		if (buttonForAddAvailable != null) {
			buttonForAddAvailable.SetActive (false);
		}
		if (buttonForAddLoading != null) {
			buttonForAddLoading.SetActive (true);
		}
	}

	/// <summary>
	/// A successful video adds 150 coins and logs the earning; a false success changes nothing.
	/// </summary>
	void WatchAdCallback(bool success){
		if (success) {
			MainRoot.Instance.userConfig.softCurrency += 150;
			AkSoundEngine.PostEvent("Coin", gameObject);
			ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
			ServiceGameAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
			ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
			ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
			Fabric.Crashlytics.Crashlytics.Log ("rewarded_ads_watched_customize");
		}
	}

	/// <summary>
	/// Unlike WatchAd, this ad counts toward ad-priced items instead of paying coins.
	/// </summary>
	void WatchAdForSkin(){
		if(!ServiceIronSource.Instance.CallShowRewardedVideo(WathchAdForSkinCallback)) ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
	}

	/// <summary>
	/// On success the shared ad counter rises by one. Then the current item is either unlocked
	/// through its confirm handler, which now takes the ad branch, or its badge shows the new
	/// count. Example: price 3 with the counter going from 2 to 3 means ConfirmBallChoice unlocks
	/// the ball; at price 5 the badge reads "3/5".
	/// </summary>
	void WathchAdForSkinCallback(bool success){
		if (success) {
			MainRoot.Instance.userConfig.customizationAdsWatched++;

			// The current page and active panel decide which item this ad counts toward. The
			// comparison reads the counter after the increment.
			if (currentPage == ChooseTeamPage.team) {
				if (worldCupPanel.activeSelf) {
					if (MainRoot.Instance.userConfig.customizationAdsWatched >= (ServiceXML.Instance.teams [currentTeamIndex].price)) {
						ConfirmTeamChoice ();
					} else {
						buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.teams [currentTeamIndex].price);
					}
				} else if (crazyPanel.activeSelf) {
					if (MainRoot.Instance.userConfig.customizationAdsWatched >= (ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price)) {
						ConfirmCrazyTeamChoice ();
					} else {
						buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.crazyTeams [currentCrazyTeamIndex].price);
					}
				}else if (eplPanel.activeSelf) {
					if (MainRoot.Instance.userConfig.customizationAdsWatched >= (ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price)) {
						ConfirmEPLTeamChoice ();
					} else {
						buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.eplTeams [currentEPLTeamIndex].price);
					}
				}
			} else if (currentPage == ChooseTeamPage.ball) {
				if (MainRoot.Instance.userConfig.customizationAdsWatched >= (ServiceXML.Instance.balls [currentBallIndex].price)) {
					ConfirmBallChoice ();
				} else {
					buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.balls [currentBallIndex].price);
				}
			} else if (currentPage == ChooseTeamPage.field) {
				if (MainRoot.Instance.userConfig.customizationAdsWatched >= (ServiceXML.Instance.fields [currentFieldIndex].price)) {
					ConfirmFieldChoice ();
				} else {
					buttonForAddTxt.text = string.Format ("{0}/{1}", MainRoot.Instance.userConfig.customizationAdsWatched, ServiceXML.Instance.fields [currentFieldIndex].price);
				}
			}

			// Also unlocks every other ad-priced item, on any list, that the new count now covers.
			CheckAndBuyAdSkins ();
			ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
			ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");
			Fabric.Crashlytics.Crashlytics.Log ("rewarded_ads_watched_customize");
		}
	}

	/// <summary>
	/// Scans every list and adds each ad-priced item that is not already owned and whose price is
	/// at or below customizationAdsWatched. The Contains check keeps ids from being added twice.
	/// Previews are recolored only in strips that have been built.
	/// </summary>
	void CheckAndBuyAdSkins(){
		foreach (Team t in ServiceXML.Instance.teams) {
			if (t.priceType == "add") {
				if (t.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains (t.id)) {
					MainRoot.Instance.userConfig.purchasedTeams.Add (t.id);
					if (isWCFilled) {
						teamWCPreviewScroll.Find (t.id).GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == t.id);
					}
				}
			}
		}
		foreach (CrazyTeam ct in ServiceXML.Instance.crazyTeams) {
			if (ct.priceType == "add") {
				if (ct.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains (ct.id)) {
					MainRoot.Instance.userConfig.purchasedTeams.Add (ct.id);
					if (isCrazyFilled) {
						teamCrazyPreviewScroll.Find (ct.id).GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == ct.id);
					}
				}
			}
		}
		foreach (EPLTeamXML et in ServiceXML.Instance.eplTeams) {
			if (et.priceType == "add") {
				if (et.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedTeams.Contains (et.id)) {
					MainRoot.Instance.userConfig.purchasedTeams.Add (et.id);
					if (isEPLFilled) {
						eplPreviewScroll.Find (et.id).GetComponent<Image> ().sprite = eplPreviewList.Find (q => q.name == et.id);
						Image img = eplPreviewScroll.Find (et.id).GetComponent<Image> ();
						img.material = new Material (img.material);
						img.material.SetFloat ("_GrayscaleAmount", 0f);
					}
				}
			}
		}
		foreach (Ball b in ServiceXML.Instance.balls) {
			if (b.priceType == "add") {
				if (b.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedBalls.Contains (b.id)) {
					MainRoot.Instance.userConfig.purchasedBalls.Add (b.id);
					if (isBallFilled) {
						ballPreviewScroll.Find (b.id).GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == b.id);
					}
				}
			}
		}
		foreach (Field f in ServiceXML.Instance.fields) {
			if (f.priceType == "add") {
				if (f.price <= MainRoot.Instance.userConfig.customizationAdsWatched && !MainRoot.Instance.userConfig.purchasedFields.Contains (f.id)) {
					MainRoot.Instance.userConfig.purchasedFields.Add (f.id);
					if (isFieldFilled) {
						fieldPreviewScroll.Find (f.id).GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == f.id);
					}
				}
			}
		}
	}




	/// <summary>
	/// Buys a random unowned coin-priced item from the list on screen for the flat section price.
	/// Only coin-priced items are candidates, so ad, money, reward and daily items never come up.
	/// The prize joins the owned list and coins are charged before the animation starts, so the
	/// purchase is already recorded while the reel spins.
	/// </summary>
	void BuyRandom(){
		AkSoundEngine.PostEvent("ButtonUI", gameObject);

		List<Sprite> allSprites;
		Sprite prizeSprite;
		List<Sprite> bwList = null, coloredList = null;
		List<string> purchasedList = null, candidates = null;

		string section = null;

		if (currentPage == ChooseTeamPage.team) {
			purchasedList = MainRoot.Instance.userConfig.purchasedTeams;
			if (worldCupPanel.activeSelf) {
				candidates = ServiceXML.Instance.teams.FindAll (q => !purchasedList.Contains (q.id) && q.priceType == "coins").Select (q => q.id).ToList ();
				bwList = teamBWPreviewList;
				coloredList = teamColoredPreviewList;
				section = "WCteam";
			} else if (crazyPanel.activeSelf) {
				candidates = ServiceXML.Instance.crazyTeams.FindAll (q => !purchasedList.Contains (q.id) && q.priceType == "coins").Select (q => q.id).ToList ();
				bwList = teamCrazyBWPreviewList;
				coloredList = teamCrazyColoredPreviewList;
				section = "crazyteam";
			}else if (eplPanel.activeSelf) {
				candidates = ServiceXML.Instance.eplTeams.FindAll (q => !purchasedList.Contains (q.id) && q.priceType == "coins").Select (q => q.id).ToList ();
				// EPL has one logo list, so it serves as both the BW and the colored source; the
				// reel sets the grey look through bwMaterial.
				bwList = eplPreviewList;
				coloredList = eplPreviewList;
				section = "EPLteam";
			}
		} else if (currentPage == ChooseTeamPage.ball) {
			purchasedList = MainRoot.Instance.userConfig.purchasedBalls;
			candidates = ServiceXML.Instance.balls.FindAll (q => !purchasedList.Contains (q.id) && q.priceType == "coins").Select (q => q.id).ToList ();
			bwList = ballBWPreviewList;
			coloredList = ballColoredPreviewList;
			section = "ball";
		} else if (currentPage == ChooseTeamPage.field) {
			purchasedList = MainRoot.Instance.userConfig.purchasedFields;
			candidates = ServiceXML.Instance.fields.FindAll (q => !purchasedList.Contains (q.id) && q.priceType == "coins").Select (q => q.id).ToList ();
			bwList = fieldBWPreviewList;
			coloredList = fieldColoredPreviewList;
			section = "field";
		}

		// No candidates means every coin-priced item here is owned. The player is told, and
		// nothing is charged.
		if (candidates.Count == 0) {
			ShowPopUp (LeanLocalization.GetTranslationText ("NoRandomPurchase"));
			return;
		}

		// Insufficient coins, for example 300 coins against 500 for a random ball, shows NoMoney
		// and charges nothing.
		if (MainRoot.Instance.userConfig.softCurrency < RandomPurchasePrice [section]) {
			ShowPopUp (LeanLocalization.GetTranslationText ("NoMoney"));
			return;
		}

		MainRoot.Instance.userConfig.softCurrency -= RandomPurchasePrice [section];
		AkSoundEngine.PostEvent ("CoinSpend", gameObject);

		// The reel cycles through the BW sprites of all candidates, in the order of the sprite
		// list.
		allSprites = bwList.FindAll (q => candidates.Contains (q.name));

		// Random.Range with int arguments excludes the upper bound, so the pick is any index from
		// 0 to Count - 1.
		string prizeId = candidates [Random.Range (0, candidates.Count)];

		prizeSprite = coloredList.Find (q => q.name == prizeId);
		// The prize is recorded as owned here, before the reel plays. Its strip preview is
		// recolored only near the end of the coroutine.
		purchasedList.Add (prizeId);

		StartCoroutine (RandomPurchaseCoroutine (prizeSprite, allSprites, section, prizeId));
		// Achievements and analytics follow the same per-section split as the single-item purchase
		// handlers, with a random-specific tag in the spend log.
		if (section == "WCteam" || section == "crazyteam" || section == "EPLteam") {
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCw", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDA", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDQ", 1);
			if (section == "WCteam") {
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("team_random", RandomPurchasePrice [section]);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("team_random", RandomPurchasePrice [section]);
				Fabric.Crashlytics.Crashlytics.Log ("bought_team_random");
			}else if (section == "crazyteam") {
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_random", RandomPurchasePrice [section]);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("crazy_team_random", RandomPurchasePrice [section]);
				Fabric.Crashlytics.Crashlytics.Log ("bought_crazy_team_random");
			} else if (section == "EPLteam") {
				ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("epl_team_random", RandomPurchasePrice [section]);
				ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("epl_team_random", RandomPurchasePrice [section]);
				Fabric.Crashlytics.Crashlytics.Log ("bought_epl_team_random");
			}
		} else if (section == "ball") {
			ServiceGooglePlay.Instance.UnlockAchievement ("CgkIq-LZ2fwaEAIQCA");
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCQ", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQCg", 1);
			ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("ball_random", RandomPurchasePrice [section]);
			ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("ball_random", RandomPurchasePrice [section]);
			Fabric.Crashlytics.Crashlytics.Log ("bought_ball_random");
		} else if (section == "field") {
			ServiceGooglePlay.Instance.UnlockAchievement ("CgkIq-LZ2fwaEAIQDg");
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQDw", 1);
			ServiceGooglePlay.Instance.IncrementAchievement ("CgkIq-LZ2fwaEAIQEA", 1);
			ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency ("field_random", RandomPurchasePrice [section]);
			ServiceGameAnalytics.Instance.LogSpendSoftCurrency ("field_random", RandomPurchasePrice [section]);
			Fabric.Crashlytics.Crashlytics.Log ("bought_field_random");
		}
	}

	/// <summary>
	/// Plays the random-draw reel, then reveals the prize. With t0 = 0.005 and d = 0.095 / 9.5 =
	/// 0.01, step i waits 0.005 + 0.01 * i seconds, from 0.005 s up to 0.195 s, so the reel slows
	/// down and its 20 steps take 2.0 s in total. The random button is disabled meanwhile, so its
	/// clicks are ignored.
	/// </summary>
	private IEnumerator RandomPurchaseCoroutine(Sprite prizeSprite, List<Sprite> candidateSprites, string section, string prizeId){
		float t0 = 0.005f;
		float d = (0.1f-t0)/9.5f;
		randomBtn.enabled = false;
		randomPurchasePanel.SetActive (true);
		RectTransform[] previews = new RectTransform[randomScrollParent.childCount];
		for (int i = 0; i < previews.Length; i++) {
			previews [i] = randomScrollParent.GetChild (i).GetComponent<RectTransform> ();
			// x = 510 is the parking spot to the right. Any preview with x > 500 counts as free to
			// launch.
			previews [i].anchoredPosition = 510f * Vector2.right;
		}
		for (int i = 0; i < 20; i++) {
			int previewIndex = 0;
			// Takes the first parked preview; if none is parked, preview 0 is reused.
			for (int j = 0; j < previews.Length; j++) {
				if (previews [j].anchoredPosition.x > 500) {
					previewIndex = j;
					break;
				}
			}
			// Cycles through the candidates. With 3 candidates, steps 0..5 show sprites 0, 1, 2,
			// 0, 1, 2; with a single candidate, every step shows it.
			int spriteIndex = 0;
			if (i <= candidateSprites.Count - 1) {
				spriteIndex = i;
			} else if (candidateSprites.Count > 1) {
				spriteIndex = i % candidateSprites.Count;
			}
			previews [previewIndex].GetComponent<Image> ().sprite = candidateSprites [spriteIndex];
			// EPL reel previews get bwMaterial because the EPL sprite is the same for owned and
			// unowned logos.
			if (section == "EPLteam") {
				Image img = previews [previewIndex].GetComponent<Image> ();
				img.material = bwMaterial;
			}
			// Each tween lasts twice the wait before the next step, so about two previews are
			// moving at once. previewIndex is declared inside the loop, so each OnComplete lambda
			// captures its own index and re-parks the preview it moved.
			previews [previewIndex].DOAnchorPosX (-500f, 2f * (t0 + d * i), false).OnComplete (() => {
				previews [previewIndex].anchoredPosition = 510f * Vector2.right;
			});
			if (section == "WCteam") {
				// Preview scale and the name label differ per section. The label shows the sprite
				// on screen by looking up the item whose id equals the sprite name.
				previews [previewIndex].localScale = 0.673f * Vector3.one;
				teamNameTXT.text = ServiceXML.Instance.teams.Find (q => q.id == candidateSprites[spriteIndex].name).name;
			} else if (section == "crazyteam") {
				previews [previewIndex].localScale = 0.673f * Vector3.one;
				teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find (q => q.id == candidateSprites[spriteIndex].name).name;
			} else if (section == "EPLteam") {
				previews [previewIndex].localScale = 0.673f * Vector3.one;
				teamNameTXT.text = ServiceXML.Instance.eplTeams.Find (q => q.id == candidateSprites[spriteIndex].name).name;
			} else if (section == "ball") {
				previews [previewIndex].localScale = 0.8f * Vector3.one;
				ballNameTXT.text = ServiceXML.Instance.balls.Find (q => q.id == candidateSprites[spriteIndex].name).name;
			} else if (section == "field") {
				previews [previewIndex].localScale =  1.6f * Vector3.one;
				fieldNameTXT.text = ServiceXML.Instance.fields.Find (q => q.id == candidateSprites[spriteIndex].name).name;
			}
			yield return new WaitForSeconds (t0 + d * i);
		}

		// A parked preview is chosen to carry the prize, again falling back to preview 0.
		int coloredPreviewIndex = 0;
		for (int j = 0; j < previews.Length; j++) {
			if (previews [j].anchoredPosition.x > 500f) {
				coloredPreviewIndex = j;
				break;
			}
		}

		// For the prize's list, the name label shows the prize, and prizeIndex is its position in
		// the ServiceXML list, which matches the strip's child order. Its strip preview turns
		// colored. The final else covers the EPL section.
		int prizeIndex;
		RectTransform rect;
		int currentIndex;
		if (section == "WCteam") {
			teamNameTXT.text = ServiceXML.Instance.teams.Find (q => q.id == prizeId).name;
			prizeIndex = ServiceXML.Instance.teams.FindIndex (q => q.id == prizeId);
			rect = teamWCPreviewScroll.GetComponent<RectTransform>();
			currentIndex = currentTeamIndex;
			// The strip preview is found by name, relying on the Fill methods having named each
			// child by its id.
			teamWCPreviewScroll.Find (ServiceXML.Instance.teams [prizeIndex].id).GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == ServiceXML.Instance.teams [prizeIndex].id);
		} else if (section == "crazyteam") {
			teamNameTXT.text = ServiceXML.Instance.crazyTeams.Find (q => q.id == prizeId).name;
			prizeIndex = ServiceXML.Instance.crazyTeams.FindIndex (q => q.id == prizeId);
			rect = teamCrazyPreviewScroll.GetComponent<RectTransform>();
			currentIndex = currentCrazyTeamIndex;
			teamCrazyPreviewScroll.Find (ServiceXML.Instance.crazyTeams[prizeIndex].id).GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == ServiceXML.Instance.crazyTeams [prizeIndex].id);
		} else if (section == "ball") {
			ballNameTXT.text = ServiceXML.Instance.balls.Find (q => q.id == prizeId).name;
			prizeIndex = ServiceXML.Instance.balls.FindIndex (q => q.id == prizeId);
			rect = ballPreviewScroll.GetComponent<RectTransform>();
			currentIndex = currentBallIndex;
			ballPreviewScroll.Find (ServiceXML.Instance.balls [prizeIndex].id).GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == ServiceXML.Instance.balls [prizeIndex].id);
		} else if (section == "field") {
			fieldNameTXT.text = ServiceXML.Instance.fields.Find (q => q.id == prizeId).name;
			prizeIndex = ServiceXML.Instance.fields.FindIndex (q => q.id == prizeId);
			rect = fieldPreviewScroll.GetComponent<RectTransform>();
			currentIndex = currentFieldIndex;
			fieldPreviewScroll.Find (ServiceXML.Instance.fields [prizeIndex].id).GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == ServiceXML.Instance.fields [prizeIndex].id);
		} else {
			teamNameTXT.text = ServiceXML.Instance.eplTeams.Find (q => q.id == prizeId).name;
			prizeIndex = ServiceXML.Instance.eplTeams.FindIndex (q => q.id == prizeId);
			rect = eplPreviewScroll.GetComponent<RectTransform>();
			currentIndex = currentEPLTeamIndex;
			Image img = eplPreviewScroll.Find (ServiceXML.Instance.eplTeams [prizeIndex].id).GetComponent<Image> ();
			img.sprite = eplPreviewList.Find (q => q.name == ServiceXML.Instance.eplTeams [prizeIndex].id);
			img.material = new Material (img.material);
			img.material.SetFloat ("_GrayscaleAmount", 0f);
		}
		// Item width is the strip's width divided by its child count, rounded to the nearest 10. A
		// width of 2400 over 12 children gives 200, so prize index 3 sets the strip's anchored x
		// to -600.
		float valueperitem = 10f*Mathf.Round(rect.rect.width / (10f*rect.transform.childCount));

		rect.SetAnchoredX (-1* prizeIndex * valueperitem);
		
		// The prize preview gets the colored sprite and its own material copy with grey turned
		// off. It then slides to x = 0 in t0 + 20d = 0.205 s and plays the pick sound when it
		// arrives.
		Image priceImage = previews [coloredPreviewIndex].GetComponent<Image> ();
		priceImage.sprite = prizeSprite;
		priceImage.material = new Material (priceImage.material);
		priceImage.material.SetFloat ("_GrayscaleAmount", 0f);
		previews [coloredPreviewIndex].DOAnchorPosX (0f, (t0 + d * 20), false).OnComplete (() => {
			AkSoundEngine.PostEvent("ItemPick", gameObject);
		});
		// When the prize is the item already centered in the strip, the confirm button switches to
		// its owned look at once.
		if (prizeIndex == currentIndex) {
			confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
			buttonForAdd.SetActive (false);
			buttonForCoins.SetActive (false);
			buttonForMoney.SetActive (false);
			buttonForDaily.SetActive (false);
		}
		// After 2 s the reel closes, the random button works again, and the material copy made for
		// the prize preview is destroyed.
		yield return new WaitForSeconds (2f);
		randomBtn.enabled = true;
		randomPurchasePanel.SetActive (false);
		Destroy (priceImage.material);
	}




	/// <summary>
	/// The 500-coin reward and the shared flag are granted when the share is started, not when it
	/// completes. From then on the flag keeps the share button hidden here, in Start and in
	/// ChangePage.
	/// </summary>
	public void ShareScreenshotWithText() {
		StartCoroutine(TakeSSAndShare());

		ServiceFirebaseAnalytics.Instance.LogShareScore ();
		ServiceGameAnalytics.Instance.LogShareScore ();
		Fabric.Crashlytics.Crashlytics.Log ("shared_game");

		MainRoot.Instance.userConfig.softCurrency += 500;
		ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);
		ServiceGameAnalytics.Instance.LogEarnSoftCurrency("shared_game", 500);
		PlayerPrefs.SetInt ("shared", 1);

		shareBtn.gameObject.SetActive (false);
	}

	private IEnumerator TakeSSAndShare()
	{
		// ReadPixels reads the current render target, so the capture waits until the end of the
		// frame, after rendering.
		yield return new WaitForEndOfFrame();

		// Captures only when no texture exists yet, so later shares reuse the first capture or the
		// texture assigned in the inspector.
		if (screenshot == null) {
			screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenshot.Apply();
		}

		// The PNG is written to the temporary cache path under a fixed name, overwriting any
		// earlier share image. That file goes to the native share sheet with a localized message.
		string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
		File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

		new NativeShare()
			.AddFile(filePath)
			.SetSubject("Scroll Soccer")
			.SetText(LeanLocalization.GetTranslationText("ShareDefault"))
			.Share();
	}

	/// <summary>
	/// Opens the settings panel and reports it as the current analytics screen, tagged with the
	/// current scene name.
	/// </summary>
	private void OpenSettings(){
		AkSoundEngine.PostEvent("ButtonUI", gameObject);
		settingsPanel.SetActive(true);
		FirebaseAnalytics.SetCurrentScreen ("Settings", Preloader.Instance.GetCurrentScene());
		Fabric.Crashlytics.Crashlytics.Log ("panel_settings_open");
	}

	/// <summary>
	/// Subscribed to UserConfig.OnSoftCurrencyAmountChanged in OnEnable, so each balance change
	/// redraws the label. Start also calls it once for the initial value.
	/// </summary>
	private void RenderSoftCurrency(){
		softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString ();
	}

	/// <summary>
	/// Looks only at the first pack in ServiceXML, which counts as owned when all its items are in
	/// purchasedTeams. If any item is missing, the pack button is shown, its price is loaded, and
	/// both pack buttons are bound to BuyPack. Clearing before adding keeps a single handler across
	/// repeated calls from Start and ChangePage.
	/// </summary>
	private void InitPacks(){
		if (ServiceXML.Instance.packs [0] != null) {
			bool isPackOwned = true;
			foreach (string item in ServiceXML.Instance.packs [0].items) {
				if (!MainRoot.Instance.userConfig.purchasedTeams.Contains (item)) {
					isPackOwned = false;
				}
			}
			if (!isPackOwned) {
				packBTN.gameObject.SetActive (true);
				StartCoroutine (SetPriceView ());

				packBTN.onClick.RemoveAllListeners ();
				packBTN.onClick.AddListener (() => {
					BuyPack ();
				});
				packPanelBuyBTN.onClick.RemoveAllListeners ();
				packPanelBuyBTN.onClick.AddListener (() => {
					BuyPack ();
				});
			}
		}
	}

	/// <summary>
	/// WaitWhile polls each frame until the store reports ready. Then both pack buttons show the
	/// localized price followed by the currency code, e.g. "1.99 EUR".
	/// </summary>
	private IEnumerator SetPriceView() {
		yield return new WaitWhile (() => !IAPManager.CheckIfReady());

		ProductMetadata meta = IAPManager.Instance.GetProductMetaData(IAPManager.PRODUCT_NINJA_PACK);
		string priceText = meta.localizedPrice + " " + meta.isoCurrencyCode;

		packPanelBuyBtnTXT.text = priceText;
		packBtnTXT.text = priceText;
	}

	/// <summary>
	/// Only starts the purchase. Success arrives later through IAPManager.NinjaPackPurch, which
	/// PackPurchaised handles.
	/// </summary>
	private void BuyPack(){
		IAPManager.Instance.BuyNinjaPack ();
	}

	/// <summary>
	/// After a pack purchase the offer is hidden, the crazy strip becomes the active panel, and
	/// ChangePage reapplies the page; on the team page that lands in SwitchToCrazyTeams. Each pack
	/// item in the crazy strip turns colored, and one frame later the strip moves so its first item
	/// is centered.
	/// </summary>
	private void PackPurchaised(){
		packBTN.gameObject.SetActive (false);
		packPanel.SetActive (false);

		worldCupPanel.SetActive (false);
		crazyPanel.SetActive (true);
		ChangePage ();

		Pack pack = ServiceXML.Instance.packs.Find (p => p.id == "ninja_pack");
		if (pack != null) {
			foreach (string t in pack.items) {
				teamCrazyPreviewScroll.Find (t).GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == t);
			}
			StartCoroutine (ScrollAfterDelay (pack));
		}
	}

	/// <summary>
	/// Waits one frame, then offsets the strip by the first pack item's local x, the same centering
	/// rule the ScrollTo methods use.
	/// </summary>
	private IEnumerator ScrollAfterDelay(Pack pack){
		yield return null;
		teamCrazyPreviewScroll.localPosition = new Vector3 (-teamCrazyPreviewScroll.Find (pack.items [0]).localPosition.x, teamCrazyPreviewScroll.localPosition.y);
	}

	/// <summary>
	/// Handles a claimed daily reward. It finds the strip holding a child named id, checking
	/// WorldCup, crazy, EPL, ball and field in that order, and recolors that preview. If that item
	/// is centered on the visible page, the confirm button takes its owned look. The owned lists
	/// are not changed in this method.
	/// </summary>
	void RefreshScorlls(string id){
		Transform item = null;
		int index = 0;
		if (teamWCPreviewScroll.Find (id) != null) {
			item = teamWCPreviewScroll.Find (id);
			item.GetComponent<Image> ().sprite = teamColoredPreviewList.Find (q => q.name == id);
			if (currentPage == ChooseTeamPage.team && worldCupPanel.activeSelf) {
				index = ServiceXML.Instance.teams.FindIndex (q => q.id == id);
				if(index == currentTeamIndex) PurchaisedButton();
			}
		} else if (teamCrazyPreviewScroll.Find (id) != null) {
			item = teamCrazyPreviewScroll.Find (id);
			item.GetComponent<Image> ().sprite = teamCrazyColoredPreviewList.Find (q => q.name == id);
			if (currentPage == ChooseTeamPage.team && crazyPanel.activeSelf) {
				index = ServiceXML.Instance.crazyTeams.FindIndex (q => q.id == id);
				if(index == currentCrazyTeamIndex) PurchaisedButton();
			}
		} else if (eplPreviewScroll.Find (id) != null) {
			item = eplPreviewScroll.Find (id);
			Image img = item.GetComponent<Image> ();
			img.sprite = eplPreviewList.Find (q => q.name == id);
			img.material = new Material (img.material);
			img.material.SetFloat ("_GrayscaleAmount", 0f);
			if (currentPage == ChooseTeamPage.team && eplPanel.activeSelf) {
				index = ServiceXML.Instance.eplTeams.FindIndex (q => q.id == id);
				if(index == currentEPLTeamIndex) PurchaisedButton();
			}
		} else if (ballPreviewScroll.Find (id) != null) {
			item = ballPreviewScroll.Find (id);
			item.GetComponent<Image> ().sprite = ballColoredPreviewList.Find (q => q.name == id);
			if (currentPage == ChooseTeamPage.ball) {
				index = ServiceXML.Instance.balls.FindIndex (q => q.id == id);
				if(index == currentBallIndex) PurchaisedButton();
			}
		} else if (fieldPreviewScroll.Find (id) != null) {
			item = fieldPreviewScroll.Find (id);
			item.GetComponent<Image> ().sprite = fieldColoredPreviewList.Find (q => q.name == id);
			if (currentPage == ChooseTeamPage.field) {
				index = ServiceXML.Instance.fields.FindIndex (q => q.id == id);
				if(index == currentFieldIndex) PurchaisedButton();
			}
		}
	}

	/// <summary>
	/// Only the confirm sprite and the daily badge change, since this follows a daily reward; the
	/// other badges keep their state.
	/// </summary>
	void PurchaisedButton()
	{
		confirmChoiceBTN.transform.GetComponent<Image> ().sprite = confirmBtnPurchasedState;
		buttonForDaily.SetActive (false);
	}

	/// <summary>
	/// Moves the strip content so the item's local x lands at 0; an item at x = 600 puts the
	/// content at -600. Control then passes to the strip's ScrollSnapHelper as if a drag had just
	/// ended. Ids not found in this strip are ignored.
	/// </summary>
	void WCScrollTo(string id){
		Transform item = teamWCPreviewScroll.Find (id);
		if (item != null) {
			teamWCPreviewScroll.localPosition = new Vector3 (-item.localPosition.x, teamWCPreviewScroll.localPosition.y);
			teamWCPreviewScroll.GetComponent<ScrollSnapHelper> ().OnEndDrag (null);
		}
	}

	/// <summary>
	/// Crazy-strip version; ids not in the crazy strip leave it unchanged.
	/// </summary>
	void CCScrollTo(string id){
		Transform item = teamCrazyPreviewScroll.Find (id);
		if (item != null) {
			teamCrazyPreviewScroll.localPosition = new Vector3 (-item.localPosition.x, teamCrazyPreviewScroll.localPosition.y);
			teamCrazyPreviewScroll.GetComponent<ScrollSnapHelper> ().OnEndDrag (null);
		}
	}

	/// <summary>
	/// EPL-strip version, with the same handling of unknown ids.
	/// </summary>
	void EPLScrollTo(string id){
		Transform item = eplPreviewScroll.Find (id);
		if (item != null) {
			eplPreviewScroll.localPosition = new Vector3 (-item.localPosition.x, eplPreviewScroll.localPosition.y);
			eplPreviewScroll.GetComponent<ScrollSnapHelper> ().OnEndDrag (null);
		}
	}

	/// <summary>
	/// Ball version. Precondition: id names a child of the ball strip, since item is used directly.
	/// </summary>
	void BallScrollTo(string id){
		Transform item = ballPreviewScroll.Find (id);
		ballPreviewScroll.localPosition = new Vector3 (-item.localPosition.x, ballPreviewScroll.localPosition.y);
		ballPreviewScroll.GetComponent<ScrollSnapHelper> ().OnEndDrag (null);
	}

	/// <summary>
	/// Field version, with the same precondition on id.
	/// </summary>
	void FieldScrollTo(string id){
		Transform item = fieldPreviewScroll.Find (id);
		fieldPreviewScroll.localPosition = new Vector3 (-item.localPosition.x, fieldPreviewScroll.localPosition.y);
		fieldPreviewScroll.GetComponent<ScrollSnapHelper> ().OnEndDrag (null);
	}

	/// <summary>
	/// Picks the pop-up text for reward-only items. A few fixed ids get messages naming the event
	/// that grants them, and all other ids get the general reward message.
	/// </summary>
	void RewardMessage(string _id){
		string message = LeanLocalization.GetTranslationText ("Available as Reward");
		if (_id.Equals ("Mascot") || _id.Equals ("RedCupBall")) {
			message = LeanLocalization.GetTranslationText ("Available as World Cup reward");
		} else if (_id.Equals ("EPL-01Field") || _id.Equals ("EPL-02Field") || _id.Equals ("EPL-03Field") || _id.Equals ("LeagueBall") || _id.Equals ("YellowLeagueBall")) {
			message = LeanLocalization.GetTranslationText ("Available as English League reward");
		} else if (_id.Equals ("SnowField")) {
			message = LeanLocalization.GetTranslationText ("Available as World Cup and Crazy Cup reward");
		}
		ShowPopUp (message);
	}
}
