/*
 * Shows the World Cup reward panel and pays out soft currency. Reward turns the finishing stage
 * and result into a place index through CalculateReward, then into a coin amount through
 * ServiceXML.GetReward. A completed rewarded ad, handled by WatchAd, WatchAdCallback and
 * DoubleClaim, only sets isDoubleClaim and updates the display. The coins, doubled or not, are
 * added to userConfig when Claim is pressed, and three seconds later the panel either loads the
 * Table scene or shows the close button and fires rewardClaimedCallback.
 */
using DG.Tweening;
using Lean.Localization;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardsManager : MonoBehaviour
{
    public delegate void RewardClaimed();
    [SerializeField] private Button claimBtn;
    [SerializeField] private Button doubleClaimBtn;
    [SerializeField] private Button closeBtn;
    [SerializeField] private GameObject background;
    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private TextMeshProUGUI softCurrencyText;
    [SerializeField] private TextMeshProUGUI staticText;
    [SerializeField] private SkeletonGraphic anim;
    [SerializeField] private SkeletonGraphic coinsAnim;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private GameObject plusText;
    [SerializeField] private GameObject mascot;

    private int reward;
    private bool isDoubleClaim;
    /// <summary>
    /// Static hook that Claim invokes after the delay when the Table scene is already open; it is
    /// skipped while null.
    /// </summary>
    public static RewardClaimed rewardClaimedCallback;
    private Sequence delay;

    private void Start()
    {
        claimBtn.onClick.AddListener(Claim);
        doubleClaimBtn.onClick.AddListener(WatchAd);
        closeBtn.onClick.AddListener(ClosePanel);
        closeBtn.gameObject.SetActive(false);
        // When the ads rate is above 1, all three buttons move up by 100 units.
        if(ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            claimBtn.transform.localPosition += new Vector3(0, 100);
            doubleClaimBtn.transform.localPosition += new Vector3(0, 100);
            closeBtn.transform.localPosition += new Vector3(0, 100);
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        claimBtn.onClick.RemoveAllListeners();
        doubleClaimBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();
    }

    private void Claim()
    {
        AkSoundEngine.PostEvent("ClaimReward", gameObject);
        doubleClaimBtn.gameObject.SetActive(false);
        claimBtn.gameObject.SetActive(false);
        // SetUpdate(true) puts the delay on unscaled time, so it still runs when timeScale is 0.
        delay = DOTween.Sequence().SetUpdate(true);
        // Each branch pays, shows and logs the same amount; the reward is doubled only if an ad
        // was completed before Claim.
        if(isDoubleClaim)
        {
            MainRoot.Instance.userConfig.softCurrency += reward * 2;
            rewardText.text = (reward * 2) + " <sprite name=Coin>";
            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("wc_reward", reward * 2);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("wc_reward", reward * 2);
        }
        else
        {
            MainRoot.Instance.userConfig.softCurrency += reward;
            rewardText.text = reward + " <sprite name=Coin>";
            ServiceFirebaseAnalytics.Instance.LogEarnSoftCurrency("wc_reward", reward);
            ServiceGameAnalytics.Instance.LogEarnSoftCurrency("wc_reward", reward);
        }
        
        MainRoot.Instance.userConfig.wcRewardClaimed = true;
        
        // Shows the new total balance rather than the amount just earned.
        softCurrencyText.text = "+  " + MainRoot.Instance.userConfig.softCurrency;

        delay.AppendInterval(3f);
        delay.AppendCallback(() =>
        {
            // Outside the Table scene the panel leads back to it; on the Table scene it stays open
            // until the close button is used.
            if(Preloader.Instance.GetCurrentScene() != "Table")
            {
                Preloader.Instance.LoadNewScene("Table");
            }
            else
            {
                closeBtn.gameObject.SetActive(true);
                if(rewardClaimedCallback != null)
                {
                    rewardClaimedCallback();
                }
            }
        });
    }

    /// <summary>
    /// Marks the reward claimed and plays the coin animation but adds no coins; Claim pays the
    /// doubled amount through isDoubleClaim.
    /// </summary>
    private void DoubleClaim()
    {
        doubleClaimBtn.gameObject.SetActive(false);
        
        MainRoot.Instance.userConfig.wcRewardClaimed = true;
        
        coinsAnim.gameObject.SetActive(true);
        coinsAnim.AnimationState.SetAnimation(0, "animation", false);
    }

    /// <summary>
    /// Sets reward and shows it; Claim and WatchAdCallback both read reward, so this must run
    /// before them.
    /// </summary>
    private void Reward(int stage, int index, bool isWin)
    {
        reward = ServiceXML.Instance.GetReward(CalculateReward(stage, index, isWin));
        rewardText.text = reward + " <sprite name=Coin>";
    }

    /// <summary>
    /// Returns the place index for GetReward and sets the panel visuals. Stage 3 gives 5, stage 4
    /// gives 4, and stage 5 leaves 0 with only anim shown. At stage 6 an index below 2 goes with
    /// the 1st and 2nd animations and a higher one with 3rd or the static text, so a win gives 0 or
    /// 2 and a loss 1 or 3.
    /// </summary>
    private int CalculateReward(int stage, int index, bool isWin)
    {
        anim.gameObject.SetActive(true);
        int rewardPlace = 0;

        switch(stage)
        {
            case 3:
                background.SetActive(true);
                coinsAnim.gameObject.SetActive(true);
                anim.gameObject.SetActive(false); 
                staticText.gameObject.SetActive(true);
                rewardPlace = 5;
                break;
            case 4:
                background.SetActive(true);
                coinsAnim.gameObject.SetActive(true);
                anim.gameObject.SetActive(false);
                staticText.gameObject.SetActive(true);
                rewardPlace = 4;
                break;
            case 5:
                break;
            case 6:
                if(isWin)
                {
                    if (index < 2)
                    {
                        rewardPlace = 0;//1

                        background.SetActive(true);
                        coinsAnim.gameObject.SetActive(true);
                        anim.gameObject.SetActive(true);
                        anim.AnimationState.SetAnimation(0, "1st", false);
                        coinsAnim.AnimationState.SetAnimation(0, "animation", false);

                        // The first tournament win also shows the mascot and plus text and moves
                        // the reward text; setting isFirstWin keeps this to once.
                        if(MainRoot.Instance.userConfig.isFirstWin == false)
                        {
                            rewardText.transform.localPosition = new Vector2(-120.0f, -265.0f);
                            mascot.SetActive(true);
                            plusText.SetActive(true);
                            MainRoot.Instance.userConfig.isFirstWin = true;
                        }

                        AkSoundEngine.PostEvent("WorldCupWinner", gameObject);
                        ServiceGooglePlay.Instance.UnlockAchievement("YOUR_WC_WINNER_ACHIEVEMENT_ID");

                        AppMetrica.Instance.ReportEvent("wc_completed");
                    }
                    else
                    {
                        rewardPlace = 2;//3

                        background.SetActive(true);
                        coinsAnim.gameObject.SetActive(true);
                        anim.gameObject.SetActive(true);
                        anim.AnimationState.SetAnimation(0, "3rd", false);
                        coinsAnim.AnimationState.SetAnimation(0, "animation", false);

                        AkSoundEngine.PostEvent("WorldCupWinner", gameObject);
                    }
                }
                else
                { 
                    if(index < 2)
                    {
                        rewardPlace = 1;//2

                        background.SetActive(true);
                        coinsAnim.gameObject.SetActive(true);
                        anim.gameObject.SetActive(true);
                        anim.AnimationState.SetAnimation(0, "2nd", false);
                        coinsAnim.AnimationState.SetAnimation(0, "animation", false);

                        AkSoundEngine.PostEvent("WorldCupWinner", gameObject);
                    }
                    else
                    {
                        background.SetActive(true);
                        coinsAnim.gameObject.SetActive(true);
                        anim.gameObject.SetActive(false);
                        staticText.gameObject.SetActive(true);
                        rewardPlace = 3;//draw
                    }
                }
                break;
        }

        return rewardPlace;
    }

    private void ClosePanel()
    {
        background.SetActive(false);
    }

    private void ShowPopUp(string text)
    {
        popUp.Open(text);
    }

    private void WatchAd()
    {
        AkSoundEngine.PostEvent("ClaimReward", gameObject);
        // When no video can be shown, the player gets the No Ads pop-up instead.
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
        {
            ShowPopUp(LeanLocalization.GetTranslationText("No Ads"));
        }
    }

    private void WatchAdCallback(bool success)
    {
        // A failed or skipped video leaves the single reward as it was.
        if (success)
        {
            isDoubleClaim = true;
            rewardText.text = (reward * 2) + " <sprite name=Coin>";
            DoubleClaim();
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("double_wc_reward");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("double_wc_reward");
            Fabric.Crashlytics.Crashlytics.Log("rewarded_ads_watched_double_wc_reward");
        }
    }
}
