/*
 * Runs the World Cup prize roll. Init builds a pool of unowned teams plus one fixed team, ball and
 * field, picks a winner at random, and lays out a horizontal strip of item and coin tiles with the
 * winner placed at a fixed slot. StartScroll tweens the strip to that slot, or to a coin tile just
 * after it, and ClaimReward grants whatever lands there straight into the user config. A watched
 * rewarded ad allows one reroll: ClearScroll empties the strip, then the same prepare-and-scroll
 * path runs again, while the claim button only resets saved World Cup match state and leaves.
 */
using DG.Tweening;
using Fabric.Crashlytics;
using Lean.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Analytics;

public class WCRewardPanel : MonoBehaviour
{
    #region Rewards classes
    
    /// <summary>
    /// Kinds of prize; coins marks a currency prize whose id is null and whose value is in
    /// coinsAmount.
    /// </summary>
    private enum RewardType
    {
        team,
        ball,
        field,
        coins
    }

    /// <summary>
    /// One prize entry: item entries are matched by id against purchased lists and sprite names,
    /// coin entries carry only an amount.
    /// </summary>
    [Serializable]
    private class Reward
    {
        public RewardType rewardType;
        public string id;
        public int coinsAmount;

        public Reward(RewardType _rewardType, string _id, int _coinsAmount = 0)
        {
            rewardType = _rewardType;
            id = _id;
            coinsAmount = _coinsAmount;
        }
    }

    #endregion

    #region Panel

    [SerializeField] private GameObject panel;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private RateUs rateUs;

    #endregion

    #region Scroll

    /// <summary>
    /// Parent of all spawned tiles; its local x is tweened to -endX so tiles slide left, and it is
    /// reset to zero before a reroll.
    /// </summary>
    [SerializeField] private Transform scroll;

    #endregion

    #region UI

    [Header("Texts")]

    [SerializeField] private TextMeshProUGUI nameTxt;

    [Header("Buttons")]

    [SerializeField] private Button claimBtn;
    [SerializeField] private Button secondRollBtn;
    /// <summary>
    /// Shown in place of the second-roll button while no rewarded video is ready.
    /// </summary>
    [SerializeField] private GameObject adLoading;

    #endregion

    [Header("Scroll prefabs")]

    [SerializeField] private GameObject teamPrefab;
    [SerializeField] private GameObject ballPrefab;
    [SerializeField] private GameObject fieldPrefab;
    [SerializeField] private GameObject coinPrefab;

    [Header("Other UI")]

    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private Button settingsBtn;
    [SerializeField] private TextMeshProUGUI softCurrencyTxt;

    #region Sprites

    /// <summary>
    /// Preview sprites are looked up by sprite name equal to the reward id.
    /// </summary>
    private List<Sprite> teamsPreviews;
    private List<Sprite> crazyTeamsPreviews;
    private List<Sprite> ballsPreviews;
    private List<Sprite> fieldsPreviews;

    #endregion

    #region Items lists

    private List<Team> wcTeams;
    private List<CrazyTeam> crazyTeams;
    private List<Ball> balls;
    private List<Field> fields;

    #endregion

    #region Rewards
    
    /// <summary>
    /// Fixed special items added to the pool whenever they are not owned yet.
    /// </summary>
    private string teamId;
    private string ballId;
    private string fieldId;

    #endregion

    #region Prefab positions

    /// <summary>
    /// X of the most recently spawned tile; NewPosition adds one width before use, so from -750 the
    /// first tile sits at -450, the next at -150, and so on every 300.
    /// </summary>
    private Vector3 position;
    private const float PREFAB_WIDTH = 300f;

    #endregion

    /// <summary>
    /// Tiles in spawn order without the two leading dummy coins, so index endX / PREFAB_WIDTH is
    /// the tile the strip stops on.
    /// </summary>
    private List<Transform> spawnedRewardsTrans;
    /// <summary>
    /// Pool of unowned items; when empty the roll becomes coins only.
    /// </summary>
    private List<Reward> rewards;
    /// <summary>
    /// Coin prizes recorded for the tiles the strip may stop on instead of the planted item.
    /// </summary>
    private List<Reward> coinRewards;
    /// <summary>
    /// The prize ClaimReward grants; set by ChooseRandomReward and possibly replaced by a coin
    /// entry in StartScroll.
    /// </summary>
    private Reward reward;

    private const string EMPTY_STRING = "";
    private const string COIN_SPRITE = " <sprite name=Coin>";

    #region Fixing constants

    private Vector3 RIGHT_PLUS;
    /// <summary>
    /// Amounts drawn uniformly for each coin tile; the tier is chosen from wcCurrentComplexity in
    /// Init.
    /// </summary>
    private int[] COINS;

    #endregion

    #region Scroll settings

    [Header("Scroll settings")]

    [SerializeField] private float scrollTime = 3f;
    /// <summary>
    /// Distance the strip travels to the planted item; the slot checks use exact equality, so it
    /// must fall on the 300-unit grid, as the default 5400 does.
    /// </summary>
    [SerializeField] private float positionToScroll = 5400f;
    [SerializeField] private int coinsAmount = 2;
    private Vector3 BANNER_UP_VECTOR = Vector3.up * 100f;

    #endregion

    /// <summary>
    /// Set once the reroll starts; keeps the second-roll button hidden and the loader off
    /// afterwards.
    /// </summary>
    private bool secondRolled;

    /// <summary>
    /// Every listener added here is removed in OnDisable, so re-enabling does not stack duplicates;
    /// claim and reroll stay disabled until a scroll finishes.
    /// </summary>
    private void OnEnable()
    {
        // The prize was already granted at scroll end; this clears saved match state, then leaves
        // WorldCup for Table, or in Table hides the panel and may open the rate-us panel.
        claimBtn.onClick.AddListener(() => {
            MainRoot.Instance.userConfig.saveTimeWC = 60f;
            MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
            MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
            MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
            MainRoot.Instance.userConfig.isSaveLastRoundWC = false;

            AkSoundEngine.PostEvent("ButtonUI", gameObject);           
            
            if (Preloader.Instance.GetCurrentScene() == "WorldCup")
            {
                Preloader.Instance.LoadNewScene("Table");
            }
            else if (Preloader.Instance.GetCurrentScene() == "Table")
            {
                panel.SetActive(false);

                if (!MainRoot.Instance.userConfig.stopShowingRateUs)
                {
                    rateUs.OpenPanel();
                }
            }
        });
        secondRollBtn.onClick.AddListener(WatchAd);
        settingsBtn.onClick.AddListener(OpenSettings);
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

        claimBtn.interactable = false;
        secondRollBtn.interactable = false;

        // Ad readiness callbacks swap between the second-roll button and the loader.
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    private void OnDisable()
    {
        claimBtn.onClick.RemoveAllListeners();
        secondRollBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();
        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    private void Start()
    {
        // Auto-starts only in the Table scene with a pending reward; if no video is ready the
        // loading state shows at once.
        if(MainRoot.Instance.userConfig.wcRewardIsReady && Preloader.Instance.GetCurrentScene() == "Table")
        {
            Init();
        }

        if(!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }
    }

    /// <summary>
    /// Resets roll state, loads previews and item lists from the shared services, then builds the
    /// strip and starts scrolling; RIGHT_PLUS and COINS must be set here before any tile spawns.
    /// </summary>
    public void Init()
    {
        RIGHT_PLUS = new Vector3(PREFAB_WIDTH, 0, 0);

        // Three coin tiers for complexity 0, 1 and 2, each paying more per coin tile than the
        // last.
        if (MainRoot.Instance.userConfig.wcCurrentComplexity == 0)
        {
            COINS = new int[]
            {
                100, 150, 175, 200
            };
        }
        else if (MainRoot.Instance.userConfig.wcCurrentComplexity == 1)
        {
            COINS = new int[]
            {
                150, 200, 225, 250
            };
        }
        else if (MainRoot.Instance.userConfig.wcCurrentComplexity == 2)
        {
            COINS = new int[]
            {
                200, 250, 275, 300
            };
        }

        teamId = "Mascot";
        ballId = "RedCupBall";
        fieldId = "SnowField";

        position = new Vector3(-750f, 0f, 0f);

        spawnedRewardsTrans = new List<Transform>();
        rewards = new List<Reward>();
        coinRewards = new List<Reward>();
        reward = null;

        teamsPreviews = ServiceSprites.Instance.GetTeamColoredPreviews();
        crazyTeamsPreviews = ServiceSprites.Instance.GetCrazyTeamColoredPreviews();
        ballsPreviews = ServiceSprites.Instance.GetBallColoredPreviews();
        fieldsPreviews = ServiceSprites.Instance.GetFieldColoredPreviews();

        wcTeams = ServiceXML.Instance.teams;
        crazyTeams = ServiceXML.Instance.crazyTeams;
        balls = ServiceXML.Instance.balls;
        fields = ServiceXML.Instance.fields;

        RenderSoftCurrency();

        panel.SetActive(true);

        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    /// <summary>
    /// Pool is unpurchased World Cup teams except Italy and Netherlands, plus the fixed items not
    /// yet owned; the winner is picked before FillScroll because FillScroll plants it.
    /// </summary>
    private void PrepareToScroll()
    {
        for (int i = 0; i < wcTeams.Count; i++)
        {
            string id = wcTeams[i].id;

            if (!MainRoot.Instance.userConfig.purchasedTeams.Contains(id) && 
                !id.Equals("Italy") &&
                !id.Equals("Netherlands"))
            {
                rewards.Add(new Reward(RewardType.team, id));
            }
        }

        if(!MainRoot.Instance.userConfig.purchasedTeams.Contains(teamId))
        {
            rewards.Add(new Reward(RewardType.team, teamId));
        }
        if(!MainRoot.Instance.userConfig.purchasedBalls.Contains(ballId))
        {
            rewards.Add(new Reward(RewardType.ball, ballId));
        }
        if(!MainRoot.Instance.userConfig.purchasedFields.Contains(fieldId))
        {
            rewards.Add(new Reward(RewardType.field, fieldId));
        }

        ChooseRandomReward();

        FillScroll();
    }

    private void ChooseRandomReward()
    {
        // With an empty pool reward stays null here and StartScroll later takes a coin entry
        // instead.
        if(rewards.Count > 0)
        {
            int chance = UnityEngine.Random.Range(0, rewards.Count);
            reward = rewards[chance];
        }       
    }

    /// <summary>
    /// Lays two dummy coins, then repeats one item tile followed by coinsAmount coins. With
    /// defaults items sit at 150, 1050, 1950 and every 900 on; when the last coin is at 5250, (5250
    /// - 150) + 300 == 5400, so the tile at 5550 is the chosen reward.
    /// </summary>
    private void FillScroll()
    {
        // These leading coins are not tracked in spawnedRewardsTrans, so they never count as a
        // landing tile.
        SpawnCoin(true);
        SpawnCoin(true);

        if (rewards.Count > 0)
        {
            List<Reward> usedRewards = rewards.ToList();
            Reward nextReward = null;

            // Checked only after whole groups; with defaults it stops once the last tile is at
            // 7350 or beyond, leaving tiles right of the stop point.
            while ((position.x - PREFAB_WIDTH / 2) < positionToScroll + (PREFAB_WIDTH * 6))
            {
                // True exactly when the tile about to be placed is the landing slot.
                if ((position.x - PREFAB_WIDTH / 2) + PREFAB_WIDTH == positionToScroll)
                {
                    nextReward = reward;
                }
                else
                {
                    int chance = UnityEngine.Random.Range(0, usedRewards.Count);
                    nextReward = usedRewards[chance];
                    usedRewards.RemoveAt(chance);
                    // Items are drawn without repeats until every pool entry has been shown, then
                    // the copy refills.
                    if (usedRewards.Count <= 0)
                    {
                        usedRewards = rewards.ToList();
                    }
                }

                SpawnReward(nextReward);
                for (int i = 0; i < coinsAmount; i++)
                {
                    SpawnCoin();
                }
            }
        }
        else
        {
            // Coin-only strip, ended once the last coin passes positionToScroll plus three widths.
            while ((position.x - PREFAB_WIDTH / 2) < positionToScroll + (PREFAB_WIDTH * 3))
            {
                SpawnCoin();
            }
        }
    }

    /// <summary>
    /// Places the item tile at the next slot, tracks it for landing lookup, and sets the first
    /// Image in the tile to the preview named by the id; teams missing from normal previews are
    /// looked up among crazy team previews.
    /// </summary>
    private void SpawnReward(Reward _reward)
    {
        GameObject prefab = null;
        List<Sprite> sprites = null;

        switch (_reward.rewardType)
        {
            case RewardType.team:
                prefab = teamPrefab;
                sprites = teamsPreviews;
                break;
            case RewardType.ball:
                prefab = ballPrefab;
                sprites = ballsPreviews;
                break;
            case RewardType.field:
                prefab = fieldPrefab;
                sprites = fieldsPreviews;
                break;
        }
        
        var newReward = Instantiate(prefab, scroll);
        newReward.transform.localPosition = NewPosition();
        spawnedRewardsTrans.Add(newReward.transform);

        var image = newReward.GetComponentInChildren<Image>();
        Sprite thisSprite = sprites.Find((s) => s.name == _reward.id);

        if(thisSprite == null && _reward.rewardType == RewardType.team)
        {
            thisSprite = crazyTeamsPreviews.Find((s) => s.name == _reward.id);
        }

        image.sprite = thisSprite;
    }

    /// <summary>
    /// Places a coin tile showing a random COINS amount with an inline coin sprite; tracked coins
    /// in a possible landing slot are also stored as prizes.
    /// </summary>
    private void SpawnCoin(bool isDummy = false)
    {
        var newCoin = Instantiate(coinPrefab, scroll);
        newCoin.transform.localPosition = NewPosition();

        int coinRew = COINS[UnityEngine.Random.Range(0, COINS.Length)];

        var coinAmount = newCoin.GetComponentInChildren<TextMeshProUGUI>();
        coinAmount.text = coinRew + COIN_SPRITE;

        if (!isDummy)
        {
            spawnedRewardsTrans.Add(newCoin.transform);

            if (rewards.Count > 0)
            {
                // These are the first and second tiles after the planted item, 5850 and 6150 with
                // defaults, stored in that order for StartScroll.
                if ((position.x - PREFAB_WIDTH / 2) == positionToScroll + PREFAB_WIDTH ||
                    (position.x - PREFAB_WIDTH / 2) == positionToScroll + (PREFAB_WIDTH * 2))
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, coinRew));
                }
            }
            else
            {
                // In a coin-only strip the landing coin is at 5550 with defaults and is the only
                // entry stored.
                if ((position.x - PREFAB_WIDTH / 2) == positionToScroll)
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, coinRew));
                }
            }
        }
    }

    /// <summary>
    /// Advances first, then returns, so the caller gets the slot right of the previous tile.
    /// </summary>
    private Vector3 NewPosition()
    {
        position += RIGHT_PLUS;
        return position;
    }

    /// <summary>
    /// Picks the final stop, waits a second, then tweens there; showing and granting the prize all
    /// happen on tween completion.
    /// </summary>
    private IEnumerator StartScroll()
    {
        float endX = positionToScroll;

        if (rewards.Count > 0)
        {
            // Draws 0 to coinsAmount: 0 keeps the item, otherwise the stop moves that many tiles
            // on and the prize becomes that coin; with chance 2, endX is 5400 + 600 = 6000 and
            // reward is coinRewards[1].
            var chance = UnityEngine.Random.Range(0, coinsAmount + 1);
            if (chance != 0)
            {
                endX += (chance * PREFAB_WIDTH);
                reward = coinRewards[chance - 1];
            }
        }
        else
        {
            reward = coinRewards[0];
        }

        // Realtime waits and SetUpdate(true) tweens run on unscaled time, so the roll plays even
        // while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(1f);

        AkSoundEngine.PostEvent("RollReward", gameObject);
        scroll.DOLocalMoveX(-endX, scrollTime, false).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            // For endX 6000 the index is 20, the tile at 6150; it pulses in size endlessly under
            // id 34, which ClearScroll kills.
            spawnedRewardsTrans[(int)(endX / PREFAB_WIDTH)].DOScale(1.2f, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetId(34).SetUpdate(true);

            if(reward.rewardType != RewardType.coins)
            {
                string nameOutput = null;

                // Names come from the XML item lists; teams fall back to the crazy team list as in
                // SpawnReward.
                switch (reward.rewardType)
                {
                    case RewardType.team:
                        Team team = wcTeams.Find((t) => t.id == reward.id);
                        if (team == null)
                        {
                            nameOutput = crazyTeams.Find((t) => t.id == reward.id).name;
                        }
                        else
                        {
                            nameOutput = team.name;
                        }
                        break;
                    case RewardType.ball:
                        nameOutput = balls.Find((b) => b.id == reward.id).name;
                        break;
                    case RewardType.field:
                        nameOutput = fields.Find((f) => f.id == reward.id).name;
                        break;
                }
                nameTxt.text = nameOutput;
            }
            else
            {
                // Coin prizes show no name; the amount is on the tile itself.
                nameTxt.text = EMPTY_STRING;
            }

            if (secondRollBtn.gameObject.activeSelf)
            {
                secondRollBtn.interactable = true;
            }
            // The prize is granted as soon as the strip stops, before any press; ClaimReward
            // disables claim and the next line enables it again.
            ClaimReward();
            claimBtn.interactable = true;
        }).SetUpdate(true);
    }

    /// <summary>
    /// The ad service calls StartSecondRoll with the result; a false return means no video could be
    /// shown, so a localized pop-up opens.
    /// </summary>
    private void WatchAd()
    {
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(StartSecondRoll))
        {
            popUp.Open(LeanLocalization.GetTranslationText("No Ads"));
        }

        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    /// <summary>
    /// Shows the reroll button only if unused, copying claim's interactable state so it cannot be
    /// pressed mid-scroll.
    /// </summary>
    private void AdLoadedCallback()
    {
        if(secondRollBtn != null && !secondRolled)
        {
            secondRollBtn.gameObject.SetActive(true);
            secondRollBtn.interactable = claimBtn.interactable;
        }

        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }
    }

    private void AdLoading()
    {
        if (secondRollBtn != null)
        {
            secondRollBtn.gameObject.SetActive(false);
        }

        if (adLoading != null && !secondRolled)
        {
            adLoading.SetActive(true);
        }
    }

    /// <summary>
    /// Only a completed ad starts the reroll and logs it to Firebase, GameAnalytics and
    /// Crashlytics.
    /// </summary>
    private void StartSecondRoll(bool success)
    {
        if (success)
        {
            StartCoroutine(SecondRoll());

            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_world_cup");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_world_cup");
            Crashlytics.Log("rewarded_ads_watched_reward_reroll_world_cup");
        }
    }

    /// <summary>
    /// Runs the roll again on an emptied strip; the first prize is already granted, so ClaimReward
    /// grants a second one.
    /// </summary>
    private IEnumerator SecondRoll()
    {
        MainRoot.Instance.userConfig.saveTimeWC = 60f;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;

        secondRollBtn.gameObject.SetActive(false);
        secondRollBtn.interactable = false;
        secondRolled = true;

        ClearScroll();

        // Destroy takes effect at frame end, so wait until the old tiles are gone before spawning
        // new ones under the same parent.
        yield return new WaitWhile(() => scroll.childCount != 0);

        // The pool is rebuilt from purchased lists, which already include the first prize if it
        // was an item.
        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    /// <summary>
    /// Returns to Init's layout state: stops the pulse, empties the lists, resets the next position
    /// to -750 and the strip to zero, and queues every tile for destruction.
    /// </summary>
    private void ClearScroll()
    {
        DOTween.Kill(34);
        claimBtn.interactable = false;
        nameTxt.text = string.Empty;
        rewards.Clear();
        coinRewards.Clear();
        spawnedRewardsTrans.Clear();
        position = new Vector3(-750f, 0f, 0f);
        scroll.localPosition = Vector3.zero;
        reward = null;

        foreach (Transform child in scroll)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Coins add to softCurrency, items append their id to the matching purchased list; clearing
    /// wcRewardIsReady stops Start from rolling again on the next Table load.
    /// </summary>
    private void ClaimReward()
    {
        AkSoundEngine.PostEvent("ClaimReward", gameObject);
        MainRoot.Instance.userConfig.saveTimeWC = 60f;
        MainRoot.Instance.userConfig.saveScorePlayerWC = 0;
        MainRoot.Instance.userConfig.saveScoreEnemyWC = 0;
        MainRoot.Instance.userConfig.isSaveWatchADSWC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundWC = false;

        claimBtn.interactable = false;

        if (reward.rewardType == RewardType.coins)
        {
            MainRoot.Instance.userConfig.softCurrency += reward.coinsAmount;
        }
        else
        {
            List<string> purchasedStuff = null;
            switch (reward.rewardType)
            {
                case RewardType.team:
                    purchasedStuff = MainRoot.Instance.userConfig.purchasedTeams;
                    break;
                case RewardType.ball:
                    purchasedStuff = MainRoot.Instance.userConfig.purchasedBalls;
                    break;
                case RewardType.field:
                    purchasedStuff = MainRoot.Instance.userConfig.purchasedFields;
                    break;
            }
            purchasedStuff.Add(reward.id);
        }
        
        MainRoot.Instance.userConfig.wcRewardIsReady = false;
    }

    private void OpenSettings()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        settingsPanel.SetActive(true);

        // Reports the settings screen with the current scene name as the screen class.
        FirebaseAnalytics.SetCurrentScreen("Settings", Preloader.Instance.GetCurrentScene());
        Crashlytics.Log("panel_settings_open");
    }

    /// <summary>
    /// Subscribed to balance changes in OnEnable and also called from Init for the first value.
    /// </summary>
    private void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}
