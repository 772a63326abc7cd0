/*
 * Runs the customization screen where the player browses ball and field previews in two horizontal
 * scrolls, sees how each item can be obtained, and buys or equips it. TooglePanel(true) calls
 * InitChoose, which builds both scrolls once from ServiceXML's lists and ServiceSprites' colored
 * and black-and-white sprites. ChangePage then shows one page, rebinds the shared confirm button
 * and sets the price badges for the centered item. The scroll callbacks keep currentBallIndex and
 * currentFieldIndex in step with the centered preview. The confirm, ad, random-purchase and share
 * handlers read those indices and write ownership, selection and currency into
 * MainRoot.Instance.userConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Firebase.Analytics;

using DG.Tweening;

using Fabric.Crashlytics;

using Lean.Localization;

/// <summary>
/// Preview children of ballPreviewScroll and fieldPreviewScroll are created in the same order as
/// ServiceXML's balls and fields and are named by id. A list index therefore doubles as a child
/// index, and Transform.Find(id) reaches a preview. The scroll handlers, purchases and recoloring
/// all rely on both of these.
/// </summary>
public class EPLCustomize : MonoBehaviour
{
    public delegate void ChoisesDone();
    public ChoisesDone ChoisesDoneCallback;

    public delegate void DailyClick();
    /// <summary>
    /// Raised by the confirm button when the centered item's priceType is "dailyreward". It is
    /// static, so a listener can subscribe without holding a reference to this component, and the
    /// call is skipped when nothing has subscribed.
    /// </summary>
    public static DailyClick dailyClicked;

    /// <summary>
    /// Root object shown and hidden by TooglePanel.
    /// </summary>
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private PopUpUI popUp;

    /// <summary>
    /// Tab buttons for the two pages; ChangePage paints the active tab and its label white and the
    /// other one with the half-transparent tintColor.
    /// </summary>
    [SerializeField]
    private Button ballsBtn;
    [SerializeField]
    private Button fieldsBtn;

    [Header("Ball page")]
    [SerializeField]
    private GameObject ballPage;
    /// <summary>
    /// Content transform of the ball scroll. Its children are the instantiated previews, and
    /// BallScrollTo moves its localPosition directly.
    /// </summary>
    [SerializeField]
    private Transform ballPreviewScroll;
    [SerializeField]
    private GameObject ballPreviewPrefab;
    /// <summary>
    /// Shows the name of the centered ball; during a random purchase it cycles through candidate
    /// names before settling on the prize.
    /// </summary>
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
    /// If left empty, TakeSSAndShare captures the screen into it on the first share, and later
    /// shares reuse that texture.
    /// </summary>
    [SerializeField]
    private Texture2D screenshot;

    [Space]
    [SerializeField]
    private Sprite confirmBtnPurchasedState;
    [SerializeField]
    private Sprite confirmBtnNotPurchasedState;
    [SerializeField]
    private Sprite selectedBtnSPR;

    /// <summary>
    /// Price badges under the confirm button. Each branch of the state chains turns on at most one
    /// of buttonForCoins, buttonForAdd, buttonForDaily and buttonForReward, chosen by the item's
    /// priceType.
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
    /// Inner parts of the ad badge; AdLoadedCallback and AdLoading toggle them to show whether a
    /// video is ready.
    /// </summary>
    [SerializeField]
    private GameObject buttonForAddAvailable;
    [SerializeField]
    private GameObject buttonForAddLoading;

    [SerializeField]
    private GameObject buttonForDaily;
    [SerializeField]
    private GameObject buttonForReward;

    [Header("Other UI elements")]
    [SerializeField]
    private Button settingsBtn;
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private TextMeshProUGUI softCurrencyTxt;

    /// <summary>
    /// Which page is showing. The ad-for-skin callback and BuyRandom read it to choose between ball
    /// and field data.
    /// </summary>
    private EPLChooseTeamPage currentPage;

    /// <summary>
    /// Built in InitChoose; only its first entry is read, to reset the view to the ball page.
    /// </summary>
    private List<EPLChooseTeamPage> pages;

    /// <summary>
    /// Sprite lists from ServiceSprites, matched to items by sprite name equal to item id. Colored
    /// sprites mark owned items and black-and-white ones mark the rest.
    /// </summary>
    private List<Sprite> ballColoredPreviewList;
    private List<Sprite> ballBWPreviewList;
    private List<Sprite> fieldColoredPreviewList;
    private List<Sprite> fieldBWPreviewList;

    /// <summary>
    /// Index into ServiceXML's balls or fields of the centered preview, which is also that
    /// preview's child index in its scroll.
    /// </summary>
    private int currentBallIndex;
    private int currentFieldIndex;

    /// <summary>
    /// Share of the normalized scroll range that one item takes, 1 / item count; used to turn a
    /// scroll position into an index.
    /// </summary>
    private float scrollValuePerBall;
    private float scrollValuePerField;

    /// <summary>
    /// Set once a scroll is built, so reopening the panel does not instantiate the previews again.
    /// CheckAndBuyAdSkins also checks them before touching any preview.
    /// </summary>
    private bool isBallFilled = false;
    private bool isFieldFilled = false;

    /// <summary>
    /// Cached tab colors and unit scale, set in the constructor.
    /// </summary>
    private Color tintColor;
    private Color whiteColor;
    private Vector3 oneVector;

    /// <summary>
    /// Copy of a slot image's material, made the first time a random prize is revealed and reused
    /// for later reveals.
    /// </summary>
    private Material prizeMaterial;

    /// <summary>
    /// Fixed coin cost of a random purchase, keyed by the section string set in BuyRandom, so the
    /// key must be "ball" or "field".
    /// </summary>
    private readonly Dictionary<string, int> RandomPurchasePrice = new Dictionary<string, int>()
    {
        {"ball", 500},
        {"field", 1500}
    };


    /// <summary>
    /// tintColor is white at half alpha, so the inactive tab and its label fade rather than change
    /// hue.
    /// </summary>
    public EPLCustomize()
    {
        tintColor = new Color(1f, 1f, 1f, 0.5f);
        whiteColor = Color.white;
        oneVector = Vector3.one;
    }

    /// <summary>
    /// Attaches every click handler and external callback. OnDisable removes each of them, so
    /// enabling the component again does not stack a second copy. The confirm button is wired later
    /// in ChangePage, not here.
    /// </summary>
    private void OnEnable()
    {
        ballsBtn.onClick.AddListener(() => 
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);

            // The page is set before ChangePage runs, because ChangePage reads currentPage to
            // decide what to show.
            currentPage = EPLChooseTeamPage.ball;

            ChangePage();
        });

        fieldsBtn.onClick.AddListener(() => 
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);

            currentPage = EPLChooseTeamPage.field;

            ChangePage();
        });

        settingsBtn.onClick.AddListener(OpenSettings);

        // Keeps the coin label current whenever UserConfig raises its change event.
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

        backBtn.onClick.AddListener(() => 
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);

            TooglePanel(false);
        });

        adBtn.onClick.AddListener(WatchAd);
        randomBtn.onClick.AddListener(BuyRandom);
        shareBtn.onClick.AddListener(ShareScreenshotWithText);

        // The service reports when a rewarded video becomes ready or starts loading; the two
        // handlers switch the ad buttons between their ready and loading looks.
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);

        // A claimed daily reward recolors the matching preview, and updates the confirm button
        // when that item is centered.
        DailyRewardManager.rewardClaimed += RefreshScorlls;
    }

    private void OnDisable()
    {
        // RemoveAllListeners drops every runtime listener on these buttons, including any added
        // from elsewhere, not only the ones added in OnEnable.
        ballsBtn.onClick.RemoveAllListeners();
        fieldsBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();

        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        backBtn.onClick.RemoveAllListeners();
        adBtn.onClick.RemoveAllListeners();
        randomBtn.onClick.RemoveAllListeners();
        shareBtn.onClick.RemoveAllListeners();
        // The confirm listener was added by ChangePage, so it is cleared here as well.
        confirmChoiceBTN.onClick.RemoveAllListeners();

        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);

        DailyRewardManager.rewardClaimed -= RefreshScorlls;
    }

    private void Start()
    {
        // Shows the starting balance; otherwise RenderSoftCurrency runs only when the change event
        // is raised.
        RenderSoftCurrency();

        // A banner is requested only when the analytics service's ads rate is above 1.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallDisplayBanner();
        }

        // The share button stays hidden once the "shared" key exists in PlayerPrefs;
        // ShareScreenshotWithText writes that key along with its one-time reward.
        shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));
    }

    /// <summary>
    /// Called each time the panel opens. The fill calls build the scrolls only the first time.
    /// Every call resets the view to the ball page, and if no rewarded video is ready the ad
    /// buttons start in their loading look.
    /// </summary>
    public void InitChoose()
    {
        FillBallScroll();
        FillFieldScroll();

        pages = new List<EPLChooseTeamPage>() { EPLChooseTeamPage.ball, EPLChooseTeamPage.field };
        currentPage = pages[0];

        ChangePage();

        if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Brings the UI in line with currentPage: tab colors, the visible page, the item name, the
    /// random-price label, the confirm listener and the price badges for the centered item. It also
    /// starts a coroutine that scrolls to the equipped item.
    /// </summary>
    private void ChangePage()
    {
        if(currentPage == EPLChooseTeamPage.ball)
        {
            ballsBtn.GetComponent<Image>().color = whiteColor;
            ballsBtn.transform.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

            fieldsBtn.GetComponent<Image>().color = tintColor;
            fieldsBtn.transform.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

            ballPage.SetActive(true);
            fieldPage.SetActive(false);

            // Reads currentBallIndex as FillBallScroll or the last scroll callback left it; the
            // coroutine started below moves the scroll only after three frames.
            ballNameTXT.text = ServiceXML.Instance.balls[currentBallIndex].name;
            randomBtn.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["ball"].ToString();

            backBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(true);
            adBtn.gameObject.SetActive(true);
            shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));

            // Clearing first keeps exactly one confirm handler. Without it, each page switch would
            // add another handler, and one click would run several purchases.
            confirmChoiceBTN.onClick.RemoveAllListeners();
            confirmChoiceBTN.onClick.AddListener(ConfirmBallChoice);

            StartCoroutine(ToBallCor());

            // The badge chain is checked in this order: equipped, then owned, then priceType. An
            // item that is both owned and equipped therefore shows selectedBtnSPR with every badge
            // off.
            if (MainRoot.Instance.userConfig.eplBallId == ServiceXML.Instance.balls[currentBallIndex].id)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = selectedBtnSPR;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
            {
                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(true);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);

                // The coin badge shows the item's price as ServiceXML gives it.
                buttonForCoinsTxt.text = ServiceXML.Instance.balls[currentBallIndex].price.ToString();

            }
            else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
            {

                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(true);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);

                // Ad-priced items show progress as ads watched over price, for example 2/5. The
                // counter is a single total shared by every ad-priced ball and field.
                buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
            }
            else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
            {
                // A "money" item gets only the not-purchased sprite and no badge;
                // ConfirmBallChoice has no branch for it.
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
            {
                // Shows the daily badge; confirming such an item raises dailyClicked.
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(true);
                buttonForReward.SetActive(false);
            }
            else if(ServiceXML.Instance.balls[currentBallIndex].priceType == "reward")
            {
                // Shows the reward badge; confirming such an item opens RewardMessage.
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(true);
            }
        }
        else if(currentPage == EPLChooseTeamPage.field)
        {
            // Same steps as the ball branch, using field data, ConfirmFieldChoice, ToFieldCor and
            // the field scroll.
            ballsBtn.GetComponent<Image>().color = tintColor;
            ballsBtn.transform.GetComponentInChildren<TextMeshProUGUI>().color = tintColor;

            fieldsBtn.GetComponent<Image>().color = whiteColor;
            fieldsBtn.transform.GetComponentInChildren<TextMeshProUGUI>().color = whiteColor;

            ballPage.SetActive(false);
            fieldPage.SetActive(true);

            fieldNameTXT.text = ServiceXML.Instance.fields[currentFieldIndex].name;
            randomBtn.transform.GetComponentInChildren<TextMeshProUGUI>().text = RandomPurchasePrice["field"].ToString();

            backBtn.gameObject.SetActive(true);
            randomBtn.gameObject.SetActive(true);
            adBtn.gameObject.SetActive(true);
            shareBtn.gameObject.SetActive(!PlayerPrefs.HasKey("shared"));

            confirmChoiceBTN.onClick.RemoveAllListeners();
            confirmChoiceBTN.onClick.AddListener(ConfirmFieldChoice);

            StartCoroutine(ToFieldCor());

            if (MainRoot.Instance.userConfig.eplFieldId == ServiceXML.Instance.fields[currentFieldIndex].id)
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = selectedBtnSPR;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
            {
                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(true);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);

                buttonForCoinsTxt.text = ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
            }
            else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(true);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);

                buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
            }
            else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(false);
            }
            else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(true);
                buttonForReward.SetActive(false);
            }
            else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "reward")
            {
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

                buttonForAdd.SetActive(false);
                buttonForCoins.SetActive(false);
                buttonForDaily.SetActive(false);
                buttonForReward.SetActive(true);
            }
        }

        // Runs on every page change, so the ad buttons show loading whenever no video is ready;
        // AdLoadedCallback switches them back once a video arrives.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Waits three frames, then centers the scroll on the equipped ball, or on the preview named
    /// "DefaultBall" when no id is stored. BallScrollTo reads that preview's localPosition, so the
    /// id must name a child created by FillBallScroll.
    /// </summary>
    private IEnumerator ToBallCor()
    {
        yield return null;

        yield return null;

        yield return null;

        if (MainRoot.Instance.userConfig.eplBallId != null)
        {
            BallScrollTo(MainRoot.Instance.userConfig.eplBallId);
        }
        else
        {
            BallScrollTo("DefaultBall");
        }
    }

    /// <summary>
    /// Field counterpart of ToBallCor, with "DefaultField" as the fallback id.
    /// </summary>
    private IEnumerator ToFieldCor()
    {
        yield return null;

        yield return null;

        yield return null;

        if (MainRoot.Instance.userConfig.eplFieldId != null)
        {
            FieldScrollTo(MainRoot.Instance.userConfig.eplFieldId);
        }
        else
        {
            FieldScrollTo("DefaultField");
        }

    }


    /// <summary>
    /// Equips the centered item of whichever page is active by storing its id in userConfig, then
    /// shows the selected sprite. It does not check ownership itself; both callers reach it only
    /// from their owned branch.
    /// </summary>
    private void Confirm()
    {
        if (ballPage.activeSelf)
        {
            MainRoot.Instance.userConfig.eplBallId = ServiceXML.Instance.balls[currentBallIndex].id;
        }
        else if (fieldPage.activeSelf)
        {
            MainRoot.Instance.userConfig.eplFieldId = ServiceXML.Instance.fields[currentFieldIndex].id;
        }

        confirmChoiceBTN.transform.GetComponent<Image>().sprite = selectedBtnSPR;

        buttonForAdd.SetActive(false);
        buttonForCoins.SetActive(false);
        buttonForDaily.SetActive(false);
    }

    /// <summary>
    /// InitChoose runs before the panel becomes visible, so the first frame shown already has the
    /// built scrolls and page state.
    /// </summary>
    public void TooglePanel(bool _state)
    {
        if (_state)
        {
            InitChoose();
        }
        panel.SetActive(_state);
    }

    private void ShowPopUp(string text)
    {
        popUp.Open(text, null);
    }

    /// <summary>
    /// Escape, which is also the Android back key, closes the panel. This check runs every frame,
    /// and closing a panel that is already hidden just sets it inactive again.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWare();
        }
    }

    private void HardWare()
    {
        TooglePanel(false);
    }

    /// <summary>
    /// Instantiates one preview per ServiceXML ball in list order, names it by id, and gives it the
    /// colored sprite if the ball is owned or the black-and-white one if not. Sprites are matched
    /// by name equal to the id, and List.Find yields null when nothing matches. isBallFilled limits
    /// the build to once per component.
    /// </summary>
    private void FillBallScroll()
    {
        if (!isBallFilled)
        {
            ballColoredPreviewList = ServiceSprites.Instance.GetBallColoredPreviews();
            ballBWPreviewList = ServiceSprites.Instance.GetBallBWPreviews();

            for (int i = 0; i < ServiceXML.Instance.balls.Count; i++)
            {
                GameObject preview = Instantiate(ballPreviewPrefab, ballPreviewScroll);

                if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[i].id))
                {
                    preview.GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[i].id);
                }
                else
                {
                    preview.GetComponent<Image>().sprite = ballBWPreviewList.Find(q => q.name == ServiceXML.Instance.balls[i].id);
                }

                // Naming the preview by id is what lets Transform.Find(id) reach it later for
                // recoloring and scrolling.
                preview.name = ServiceXML.Instance.balls[i].id;
            }

            // The first preview starts enlarged because the index starts at 0; from then on the
            // scroll handler moves the 1.3 scale.
            ballPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

            currentBallIndex = 0;

            // The float cast avoids integer division, which would give 0. Example: 5 balls give
            // 0.2, so a scroll x of 0.45 maps to index 2 in OnBallScrollValueChanged.
            scrollValuePerBall = 1 / (float)ServiceXML.Instance.balls.Count;

            isBallFilled = true;
        }
    }

    /// <summary>
    /// Same as FillBallScroll, over fields, guarded by isFieldFilled.
    /// </summary>
    private void FillFieldScroll()
    {
        if (!isFieldFilled)
        {
            fieldColoredPreviewList = ServiceSprites.Instance.GetFieldColoredPreviews();
            fieldBWPreviewList = ServiceSprites.Instance.GetFieldBWPreviews();

            for (int i = 0; i < ServiceXML.Instance.fields.Count; i++)
            {
                GameObject preview = Instantiate(fieldPreviewPrefab, fieldPreviewScroll);
                
                if(MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[i].id))
                {
                    preview.GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[i].id);
                }
                else
                {
                    preview.GetComponent<Image>().sprite = fieldBWPreviewList.Find(q => q.name == ServiceXML.Instance.fields[i].id);
                }

                preview.name = ServiceXML.Instance.fields[i].id;
                    
                    
            }

            fieldPreviewScroll.GetChild(0).localScale = 1.3f * oneVector;

            currentFieldIndex = 0;

            scrollValuePerField = 1 / (float)ServiceXML.Instance.fields.Count;

            isFieldFilled = true;
        }
    }

    /// <summary>
    /// Turns the scroll's normalized x into the centered ball index, moves the 1.3 highlight to
    /// that preview, and refreshes the name and badges with the same chain as ChangePage. Example
    /// with 4 balls (0.25 each): x 0.6 gives 2.4, so index 2. x 1.0 gives 4, which is clamped to 3.
    /// An overscroll of x -0.1 floors to -1, which is clamped to 0.
    /// </summary>
    public void OnBallScrollValueChanged(Vector2 value)
    {
       

        int targetIndex = Mathf.FloorToInt(value.x / scrollValuePerBall);

        if (targetIndex < 0)
        {
            targetIndex = 0;
        }

        if (targetIndex > ServiceXML.Instance.balls.Count - 1)
        {
            targetIndex = ServiceXML.Instance.balls.Count - 1;
        }

        // The old preview is shrunk before the index changes, because the index is what locates
        // it.
        ballPreviewScroll.GetChild(currentBallIndex).localScale = oneVector;

        currentBallIndex = targetIndex;

        ballPreviewScroll.GetChild(currentBallIndex).localScale = 1.3f * oneVector;

        ballNameTXT.text = ServiceXML.Instance.balls[targetIndex].name;

        if (MainRoot.Instance.userConfig.eplBallId == ServiceXML.Instance.balls[currentBallIndex].id)
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = selectedBtnSPR;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            // Set state to select
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);

            buttonForCoinsTxt.text = ServiceXML.Instance.balls[currentBallIndex].price.ToString();

        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);

            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price.ToString();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(true);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "reward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(true);
        }

    }

    /// <summary>
    /// Same mapping as OnBallScrollValueChanged, over fields and scrollValuePerField.
    /// </summary>
    public void OnFieldScrollValueChanged(Vector2 value)
    {
        int targetIndex = Mathf.FloorToInt(value.x / scrollValuePerField);

        if (targetIndex < 0)
        {
            targetIndex = 0;
        }

        if (targetIndex > ServiceXML.Instance.fields.Count - 1)
        {
            targetIndex = ServiceXML.Instance.fields.Count - 1;
        }

        fieldPreviewScroll.GetChild(currentFieldIndex).localScale = oneVector;

        currentFieldIndex = targetIndex;

        fieldPreviewScroll.GetChild(currentFieldIndex).localScale = 1.3f * oneVector;

        fieldNameTXT.text = ServiceXML.Instance.fields[targetIndex].name;

        if (MainRoot.Instance.userConfig.eplFieldId == ServiceXML.Instance.fields[currentFieldIndex].id)
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = selectedBtnSPR;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
        {
            // Set state to select
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(true);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);

            buttonForCoinsTxt.text = ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "add")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(true);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);

            buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price.ToString();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "money")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(true);
            buttonForReward.SetActive(false);
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "reward")
        {
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnNotPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
            buttonForReward.SetActive(true);
        }
    }

    /// <summary>
    /// Handles a confirm click on the ball page. Owned balls are equipped. Coin balls are bought if
    /// the balance covers the price. Ad balls are granted once the shared ad counter reaches the
    /// price, or else another video is offered. Daily and reward balls hand off to dailyClicked or
    /// a message. A purchase marks the ball owned but does not equip it; the button shows the owned
    /// sprite and a second click equips.
    /// </summary>
    private void ConfirmBallChoice()
    {
        // Ownership is checked before priceType, so an owned item never reaches the purchase
        // branches.
        if(MainRoot.Instance.userConfig.purchasedBalls.Contains(ServiceXML.Instance.balls[currentBallIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.balls[currentBallIndex].priceType == "coins")
        {
            // Check if enough money
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.balls[currentBallIndex].price)
            {
                // Extract money
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.balls[currentBallIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", gameObject);

                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForCoins.SetActive(false);

                // Adding the id makes the next click take the owned branch and equip the ball.
                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);

                //Change image
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[currentBallIndex].id);
                
                // A coin purchase unlocks one achievement and increments two others by 1, each by
                // its identifier.
                ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQCA");

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);

                // The spend is logged to both analytics services under "ball_" plus the id, with
                // the item's price.
                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);

                Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));
            }
        }
        else if(ServiceXML.Instance.balls[currentBallIndex].priceType == "add")
        {
            // The ad counter is compared, not spent, so it keeps growing across purchases. For
            // example, with 5 ads watched, every ad-priced ball costing 5 or less qualifies.
            if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", gameObject);

                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForAdd.SetActive(false);

                MainRoot.Instance.userConfig.purchasedBalls.Add(ServiceXML.Instance.balls[currentBallIndex].id);

                //Change image
                ballPreviewScroll.Find(ServiceXML.Instance.balls[currentBallIndex].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[currentBallIndex].id);


                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCA", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);

                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_" + ServiceXML.Instance.balls[currentBallIndex].id, ServiceXML.Instance.balls[currentBallIndex].price);

                Crashlytics.Log("bought_ball_" + ServiceXML.Instance.balls[currentBallIndex].id);
            }
            else
            {
                // Not enough ads yet, so another video is shown; its callback counts the view and
                // may call this method again.
                WatchAdForSkin();
            }

        }
        else if(ServiceXML.Instance.balls[currentBallIndex].priceType == "dailyreward")
        {
            // The null check skips the call when nothing is subscribed.
            if(dailyClicked != null)
            {
                dailyClicked();
            }
        }
        else if(ServiceXML.Instance.balls[currentBallIndex].priceType == "reward")
        {
            RewardMessage(ServiceXML.Instance.balls[currentBallIndex].id);
        }

        // The click sound plays on every branch, including "money" items, which do nothing else
        // here.
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    /// <summary>
    /// Field counterpart of ConfirmBallChoice, using purchasedFields, the field scroll, the field
    /// achievement identifiers and "field_" log names.
    /// </summary>
    private void ConfirmFieldChoice()
    {
        if(MainRoot.Instance.userConfig.purchasedFields.Contains(ServiceXML.Instance.fields[currentFieldIndex].id))
        {
            Confirm();
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "coins")
        {
            if (MainRoot.Instance.userConfig.softCurrency >= ServiceXML.Instance.fields[currentFieldIndex].price)
            {
                MainRoot.Instance.userConfig.softCurrency -= ServiceXML.Instance.fields[currentFieldIndex].price;
                AkSoundEngine.PostEvent("CoinSpend", gameObject);

                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForCoins.SetActive(false);

                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);

                //Change image
                fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);
               
                ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQDg");

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);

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
            if (MainRoot.Instance.userConfig.customizationAdsWatched  >= ServiceXML.Instance.fields[currentFieldIndex].price)
            {
                AkSoundEngine.PostEvent("CoinSpend", gameObject);

                // Set state to select
                confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

                buttonForAdd.SetActive(false);
                

                MainRoot.Instance.userConfig.purchasedFields.Add(ServiceXML.Instance.fields[currentFieldIndex].id);

                //Change image
                fieldPreviewScroll.Find(ServiceXML.Instance.fields[currentFieldIndex].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[currentFieldIndex].id);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDg", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);

                ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);

                ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);
                ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_" + ServiceXML.Instance.fields[currentFieldIndex].id, ServiceXML.Instance.fields[currentFieldIndex].price);

                Crashlytics.Log("bought_field_" + ServiceXML.Instance.fields[currentFieldIndex].id);
            }
            else
            {
                WatchAdForSkin();
            }
        }
        else if (ServiceXML.Instance.fields[currentFieldIndex].priceType == "dailyreward")
        {
            if(dailyClicked != null)
            {
                dailyClicked();
            }
        }
        else if(ServiceXML.Instance.fields[currentFieldIndex].priceType == "reward")
        {
            RewardMessage(ServiceXML.Instance.fields[currentFieldIndex].id);
        }
    
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    /// <summary>
    /// Picks a reward-source message for a fixed set of ids, defaulting to a generic text. The
    /// checks run in order and a later match overwrites an earlier one. These texts are plain
    /// English strings rather than LeanLocalization lookups like the other pop-ups.
    /// </summary>
    private void RewardMessage(string _id)
    {
        string msg = "Available as a reward";

        if(_id.Equals("Mascot") || _id.Equals("RedCupBall"))
        {
            msg = "Available as World Cup reward";
        }

        if(_id.Equals("EPL-01Field") || _id.Equals("EPL-02Field") || _id.Equals("EPL-03Field") || _id.Equals("LeagueBall") || _id.Equals("YellowLeagueBall"))
        {
            msg = "Available as EPL reward";
        }

        if (_id.Equals("SnowField"))
        {
            msg = "Available as World Cup and Crazy Cup reward";
        }


        ShowPopUp(msg);
    }

    /// <summary>
    /// Offers a rewarded video for coins. If the service reports it could not show one, a localized
    /// "No Ads" pop-up appears instead. The reward arrives later through WatchAdCallback.
    /// </summary>
    private void WatchAd()
    {
        if(!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
        }

        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    /// <summary>
    /// Runs when a video becomes ready. The null checks cover references that are unassigned or
    /// already destroyed, since a destroyed Unity object compares equal to null.
    /// </summary>
    private void AdLoadedCallback()
    {
        if(adBtn != null)
        {
            adBtn.gameObject.SetActive(true);
        }

        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }

        if(buttonForAddAvailable != null)
        {
            buttonForAddAvailable.SetActive(true);
        }

        if (buttonForAddLoading != null)
        {
            buttonForAddLoading.SetActive(false);
        }
    }

    /// <summary>
    /// Opposite of AdLoadedCallback: hides the ad button and ad-badge content and shows the loading
    /// indicators.
    /// </summary>
    private void AdLoading()
    {
        if (adBtn != null)
        {
            adBtn.gameObject.SetActive(false);
        }

        if (adLoading != null)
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

    /// <summary>
    /// A completed video grants a flat 150 coins and logs the earning and the view; a failed one
    /// changes nothing.
    /// </summary>
    private void WatchAdCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.softCurrency += 150;

            AkSoundEngine.PostEvent("Coin", gameObject);

            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("customize_ads", 150);

            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");

            Crashlytics.Log("rewarded_ads_watched_customize");
        }
    }

    /// <summary>
    /// Like WatchAd, but the view counts toward ad-priced skins. There is no click sound here
    /// because the confirm handler that calls it already posts one.
    /// </summary>
    private void WatchAdForSkin()
    {
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WathchAdForSkinCallback))
        {
            ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
        }
    }

    /// <summary>
    /// After a completed video, increments the shared counter and then checks the centered item on
    /// the current page. Example: a ball priced 3 with the counter going from 2 to 3 makes
    /// ConfirmBallChoice run and take its ad branch; going from 1 to 2 only updates the badge to
    /// 2/3. CheckAndBuyAdSkins then grants every other ad-priced ball and field the counter now
    /// covers.
    /// </summary>
    private void WathchAdForSkinCallback(bool success)
    {
        if (success)
        {
            MainRoot.Instance.userConfig.customizationAdsWatched++;

            if(currentPage == EPLChooseTeamPage.ball)
            {
                if(MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.balls[currentBallIndex].price)
                {
                    ConfirmBallChoice();
                }
                else
                {
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.balls[currentBallIndex].price;
                }
            }
            else if(currentPage == EPLChooseTeamPage.field)
            {
                if (MainRoot.Instance.userConfig.customizationAdsWatched >= ServiceXML.Instance.fields[currentFieldIndex].price)
                {
                    ConfirmFieldChoice();
                }
                else
                {
                    buttonForAddTxt.text = MainRoot.Instance.userConfig.customizationAdsWatched + "/" + ServiceXML.Instance.fields[currentFieldIndex].price;
                }
            }

      
            CheckAndBuyAdSkins();

            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("customize");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("customize");

            Crashlytics.Log("rewarded_ads_watched_customize");
        }
    }

    /// <summary>
    /// Grants every unowned "add" item whose price is at most the ad counter, across both lists,
    /// and recolors previews only in a scroll that has been built. The Contains check skips items
    /// already granted, including one that ConfirmBallChoice or ConfirmFieldChoice has just bought.
    /// </summary>
    private void CheckAndBuyAdSkins()
    {
        foreach(Ball b in ServiceXML.Instance.balls)
        {

            if(b.priceType == "add" && b.price <= MainRoot.Instance.userConfig.customizationAdsWatched)
            {
                if (!MainRoot.Instance.userConfig.purchasedBalls.Contains(b.id))
                {
                    MainRoot.Instance.userConfig.purchasedBalls.Add(b.id);

                    if (isBallFilled)
                    {
                        ballPreviewScroll.Find(b.id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == b.id);
                    }
                }
            }
        }

        foreach (Field f in ServiceXML.Instance.fields)
        {

            if (f.priceType == "add" && f.price <= MainRoot.Instance.userConfig.customizationAdsWatched)
            {
                if (!MainRoot.Instance.userConfig.purchasedFields.Contains(f.id))
                {
                    MainRoot.Instance.userConfig.purchasedFields.Add(f.id);

                    if (isFieldFilled)
                    {
                        fieldPreviewScroll.Find(f.id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == f.id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs a random purchase on the current page, drawing from the unowned coin-priced items. If
    /// none are left, or the player has fewer coins than the 500 ball or 1500 field price, a pop-up
    /// shows and nothing is spent. Otherwise the coins are taken, a prize is drawn and marked owned
    /// at once, the reveal animation starts, and achievements and logs follow.
    /// </summary>
    private void BuyRandom()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);

        List<Sprite> candidateSprites, colorSprites;
        Sprite priceSprite;

        List<Sprite> spritesBW = null, spritesColor = null;

        List<string> purchasedList = null, candidates = null;

        string section = null;

        if (currentPage == EPLChooseTeamPage.ball)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedBalls;

            // Only "coins" items are eligible, so ad, daily, reward and money items are never
            // drawn.
            candidates = ServiceXML.Instance.balls.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();

            spritesBW = ballBWPreviewList;

            spritesColor = ballColoredPreviewList;

            section = "ball";
        }
        else if (currentPage == EPLChooseTeamPage.field)
        {
            purchasedList = MainRoot.Instance.userConfig.purchasedFields;

            candidates = ServiceXML.Instance.fields.FindAll(q => !purchasedList.Contains(q.id) && q.priceType == "coins").Select(q => q.id).ToList();

            spritesBW = fieldBWPreviewList;

            spritesColor = fieldColoredPreviewList;

            section = "field";
        }

        // Checked before the price, so with nothing left to win the player sees that message
        // rather than a money message.
        if (candidates.Count == 0)
        {
            ShowPopUp(LeanLocalization.GetTranslationText("NoRandomPurchase"));

            return;
        }


        if (MainRoot.Instance.userConfig.softCurrency < RandomPurchasePrice[section])
        {
            ShowPopUp(LeanLocalization.GetTranslationText("NoMoney"));

            return;
        }
       
        MainRoot.Instance.userConfig.softCurrency -= RandomPurchasePrice[section];
        AkSoundEngine.PostEvent("CoinSpend", gameObject);

        // Black-and-white sprites of the candidates feed the spinning animation; they come back in
        // sprite-list order, not candidate order.
        candidateSprites = spritesBW.FindAll(q => candidates.Contains(q.name));

        // With int arguments, Random.Range excludes the upper bound, so each index from 0 to
        // Count-1 is equally likely; with 3 candidates it returns 0, 1 or 2.
        string prizeId = candidates[UnityEngine.Random.Range(0, candidates.Count)];

        priceSprite = spritesColor.Find(q => q.name == prizeId);

        // Ownership is recorded before the animation starts, so it does not depend on the
        // coroutine finishing.
        purchasedList.Add(prizeId);

        StartCoroutine(RandomPurchaseCoroutine(priceSprite, candidateSprites, section, prizeId));

        if (section == "ball")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQCA");

            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCQ", 1);

            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQCg", 1);

            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[section]);
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("ball_random", RandomPurchasePrice[section]);

            Crashlytics.Log("bought_ball_random");
        }
        else if (section == "field")
        {
            ServiceGooglePlay.Instance.UnlockAchievement("CgkIq-LZ2fwaEAIQDg");

            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQDw", 1);

            ServiceGooglePlay.Instance.IncrementAchievement("CgkIq-LZ2fwaEAIQEA", 1);

            ServiceFirebaseAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[section]);
            ServiceGameAnalytics.Instance.LogSpendSoftCurrency("field_random", RandomPurchasePrice[section]);

            Crashlytics.Log("bought_field_random");
        }
    }

    /// <summary>
    /// Slides candidate images through reusable slots with growing delays, then slides the colored
    /// prize into the center and recolors and scrolls to it in the main scroll. The random button
    /// is blocked for the whole run.
    /// </summary>
    private IEnumerator RandomPurchaseCoroutine(Sprite prizeSprite, List<Sprite> candidateSprites, string section, string prizeId)
    {
        int number;

        // Disabling the Button component blocks another random purchase until the coroutine ends.
        randomBtn.enabled = false;

        randomPurchasePanel.SetActive(true);

        float t0 = 0.005f;
        float tN = 0.1f;
        int count = 20;
        // With t0 0.005 and tN 0.1, d is 0.095 / 9.5 = 0.01. Step i waits t0 + d·i, so the waits
        // run 0.005 s, 0.015 s up to 0.195 s, and the 20 waits add up to 2 s.
        float d = (tN - t0) / 9.5f;

        RectTransform[] previews = new RectTransform[randomScrollParent.childCount];
        for (int i = 0; i < previews.Length; i++)
        {
            previews[i] = randomScrollParent.GetChild(i).GetComponent<RectTransform>();
            // Parks every slot at x 510, to the right of the view; a slot counts as free while its
            // x is above 500.
            previews[i].anchoredPosition = 2 * 255 * Vector2.right;
        }

        for (int i = 0; i < count; i++)
        {

            // Takes the first parked slot; if every slot is still moving, slot 0 is reused.
            int previewIndex = 0;
            for (int j = 0; j < previews.Length; j++)
            {
                if (previews[j].anchoredPosition.x > 500)
                {
                    previewIndex = j;
                    break;
                }
            }

            // Cycles through the candidates. With 3 candidates, steps 0 to 19 show sprites 0, 1,
            // 2, 0, 1 and so on; with one candidate every step shows it.
            int spriteIndex = 0;
            if (i <= candidateSprites.Count - 1)
            {
                spriteIndex = i;
            }
            else if (candidateSprites.Count > 1)
            {
                spriteIndex = i % candidateSprites.Count;
            }

            previews[previewIndex].GetComponent<Image>().sprite = candidateSprites[spriteIndex];

            if (section == "ball")
            {
                previews[previewIndex].localScale = 0.8f * Vector3.one;

                // The name label follows the sprite being shown, found by using the sprite's name
                // as the item id.
                ballNameTXT.text = ServiceXML.Instance.balls.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }
            else if (section == "field")
            {
                previews[previewIndex].localScale = 1.6f * Vector3.one;

                fieldNameTXT.text = ServiceXML.Instance.fields.Find(q => q.id == candidateSprites[spriteIndex].name).name;
            }

            // Each slide to x -500 lasts twice its step's wait, so consecutive slots overlap on
            // screen. On completion the slot is parked at 510 again for reuse.
            previews[previewIndex].DOAnchorPosX(-500, 2 * (t0 + d * i)).OnComplete(delegate ()
            {
                previews[previewIndex].anchoredPosition = 2 * 255 * Vector2.right;
            });

            yield return new WaitForSeconds(t0 + d * i);
        }

        // The final slot is the first parked one after the loop, or slot 0 if none is parked.
        int coloredPreviewIndex = 0;
        for (int i = 0; i < previews.Length; i++)
        {
            if (previews[i].anchoredPosition.x > 500)
            {
                coloredPreviewIndex = i;
                break;
            }
        }

        int currentIndex;

        if (section == "ball")
        {
            ballNameTXT.text = ServiceXML.Instance.balls.Find(q => q.id == prizeId).name;

            number = ServiceXML.Instance.balls.FindIndex(q => q.id == prizeId);

            RectTransform scrollRT;
            scrollRT = ballPreviewScroll.GetComponent<RectTransform>();

            currentIndex = currentBallIndex;

            // Recolors the prize's preview in the main scroll, found by id.
            ballPreviewScroll.Find(ServiceXML.Instance.balls[number].id).GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == ServiceXML.Instance.balls[number].id);

            // Per-item width is rounded to a multiple of 10. Example: a width of 2400 with 8
            // children gives 2400 / 80 = 30, times 10 = 300, so prize index 3 moves the content to
            // x -900.
            float valuePerItem = 10 * Mathf.Round(scrollRT.rect.width / (10 * scrollRT.transform.childCount));
            scrollRT.SetAnchoredX(-1 * number * valuePerItem);
        }
        else
        {
            fieldNameTXT.text = ServiceXML.Instance.fields.Find(q => q.id == prizeId).name;

            number = ServiceXML.Instance.fields.FindIndex(q => q.id == prizeId);

            RectTransform scrollRT;
            scrollRT = fieldPreviewScroll.GetComponent<RectTransform>();

            currentIndex = currentFieldIndex;

            fieldPreviewScroll.Find(ServiceXML.Instance.fields[number].id).GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == ServiceXML.Instance.fields[number].id);

            float valuePerItem = 10 * Mathf.Round(scrollRT.rect.width / (10 * scrollRT.transform.childCount));
            scrollRT.SetAnchoredX(-1 * number * valuePerItem);
        }

       

        // Reveals the prize in the final slot with its colored sprite.
        Image priceImage = previews[coloredPreviewIndex].GetComponent<Image>();
        priceImage.sprite = prizeSprite;
        // The copy is made once and kept in prizeMaterial. Because it is assigned only to this
        // image, setting _GrayscaleAmount to 0 changes this image and not the material it was
        // copied from.
        if (prizeMaterial == null)
        {
            prizeMaterial = new Material(priceImage.material);
        }
        priceImage.material = prizeMaterial;
        priceImage.material.SetFloat("_GrayscaleAmount", 0f);
        // Slides the prize to x 0 over t0 + d·20 = 0.205 s and plays the pick sound at the end.
        previews[coloredPreviewIndex].DOAnchorPosX(0, t0 + d * count).OnComplete(delegate ()
        {
            AkSoundEngine.PostEvent("ItemPick", gameObject);
        });

        // If the prize is the centered item, the confirm button switches to the owned state right
        // away.
        if(number == currentIndex)
        {
            // Set state to select
            confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

            buttonForAdd.SetActive(false);
            buttonForCoins.SetActive(false);
            buttonForDaily.SetActive(false);
        }

        // The overlay stays for 2 s, after which the random button works again.
        yield return new WaitForSeconds(2f);

        randomBtn.enabled = true;

        randomPurchasePanel.SetActive(false);
    }

    /// <summary>
    /// Starts the capture-and-share coroutine, then at once grants 500 coins, logs the share and
    /// earning, and writes the "shared" key. That key hides the share button here and in Start and
    /// ChangePage. The reward is given without waiting for the share dialog.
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

        PlayerPrefs.SetInt("shared", 1);
        shareBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the end of the frame, when ReadPixels can read the fully rendered screen. It then
    /// writes a PNG to the temporary cache and passes it to NativeShare with a localized text.
    /// </summary>
    private IEnumerator TakeSSAndShare()
    {
        yield return new WaitForEndOfFrame();
        // Captures only when no texture is held, so the first capture, or a texture assigned in
        // the inspector, is what gets shared.
        if (screenshot == null)
        {
            screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
        }

        // The file name is fixed, so each share overwrites the previous file.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        // Subject, text and file are set on one NativeShare builder, and Share() opens the system
        // share dialog.
        new NativeShare().AddFile(filePath)
            .SetSubject("Scroll Soccer").SetText(LeanLocalization.GetTranslationText("ShareDefault"))
            .Share();
    }

    /// <summary>
    /// Opens the settings panel and reports the screen to Firebase under the current scene name.
    /// </summary>
    private void OpenSettings()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);

        settingsPanel.SetActive(true);

        FirebaseAnalytics.SetCurrentScreen("Settings", Preloader.Instance.GetCurrentScene());

        Crashlytics.Log("panel_settings_open");
    }

    private void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// Handles a claimed daily reward id. It looks for a preview with that name in the ball scroll
    /// first, then in the field scroll, and gives it the colored sprite. If that item is centered
    /// on the visible page, the confirm button is set to owned. Ids that match neither scroll are
    /// ignored.
    /// </summary>
    private void RefreshScorlls(string id)
    {
        Transform spriteTransform = null;
        int index = 0;

        if(ballPreviewScroll.Find(id) != null)
        {
            spriteTransform = ballPreviewScroll.Find(id);
            spriteTransform.GetComponent<Image>().sprite = ballColoredPreviewList.Find(q => q.name == id);

            if(currentPage == EPLChooseTeamPage.ball)
            {
                index = ServiceXML.Instance.balls.FindIndex(q => q.id == id);

                if(index == currentBallIndex)
                {
                    PurchaisedButton();
                }
            }
        }
        else if(fieldPreviewScroll.Find(id) != null)
        {
            spriteTransform = fieldPreviewScroll.Find(id);
            spriteTransform.GetComponent<Image>().sprite = fieldColoredPreviewList.Find(q => q.name == id);

            if (currentPage == EPLChooseTeamPage.field)
            {
                index = ServiceXML.Instance.fields.FindIndex(q => q.id == id);

                if (index == currentFieldIndex)
                {
                    PurchaisedButton();
                }
            }
        }
    }

    /// <summary>
    /// Sets the owned look on the confirm button after a reward claim; only the daily badge is
    /// hidden here, and the others are left as they were.
    /// </summary>
    private void PurchaisedButton()
    {
        // Set state to select
        confirmChoiceBTN.transform.GetComponent<Image>().sprite = confirmBtnPurchasedState;

        buttonForDaily.SetActive(false);
    }

    /// <summary>
    /// Moves the content so the target preview sits at the content's origin; a preview at local x
    /// 600 puts the content at x -600. ScrollSnapHelper's end-drag handler then runs with no event
    /// data.
    /// </summary>
    private void BallScrollTo(string id)
    {
        Transform target = ballPreviewScroll.Find(id);
        ballPreviewScroll.localPosition = new Vector3(-1*target.localPosition.x, ballPreviewScroll.localPosition.y);
        ballPreviewScroll.GetComponent<ScrollSnapHelper>().OnEndDrag(null);
    }

    /// <summary>
    /// Field counterpart of BallScrollTo.
    /// </summary>
    private void FieldScrollTo(string id)
    {
        Transform target = fieldPreviewScroll.Find(id);
        fieldPreviewScroll.localPosition = new Vector3(-1 * target.localPosition.x, fieldPreviewScroll.localPosition.y);
        fieldPreviewScroll.GetComponent<ScrollSnapHelper>().OnEndDrag(null);
    }
}
