/*
 * Runs a prize roll for a finishing place. Init picks a coin table and builds a horizontal strip
 * of tiles under scroll, mixing the player's unowned teams, balls and fields with coin tiles.
 * StartScroll then tweens the strip until a tile chosen in advance stops at the target, and grants
 * it. The position, the reward lists and spawnedRewardsTrans are shared state that PrepareToScroll
 * fills and StartScroll reads by index, so they must be built in that order. A rewarded ad can
 * trigger SecondRoll, which resets that state, waits for the old tiles to go and repeats the build
 * and scroll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Lean.Localization;
using Fabric.Crashlytics;

public class EPLRewardPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private PopUpUI popUp = null;
    [SerializeField] private Transform scroll;
    [Header("Scroll settings")]
    [SerializeField] private float scrollTime = 3f;
    /// <summary>
    /// The equality tests in FillScroll and SpawnCoin only match when this is a multiple of
    /// PREFAB_WIDTH that lands on a reward slot; the default 5400 puts the target tile at local x
    /// 5550.
    /// </summary>
    [SerializeField] private float positionToScroll = 5400f;
    /// <summary>
    /// Number of coin tiles placed after each reward tile, and also the most tiles StartScroll may
    /// move the stop point past the target.
    /// </summary>
    [SerializeField] private int coinsAmount = 2;
    [Header("Texts")]
    [SerializeField] private TextMeshProUGUI nameTxt;
    [Header("Buttons")]
    [SerializeField] private Button claimBtn;
    [SerializeField] private Button secondRollBtn;
    [SerializeField] private GameObject adLoading = null;
    [Header("Scroll prefabs")]
    [SerializeField] private GameObject teamPrefab;
    [SerializeField] private GameObject ballPrefab;
    [SerializeField] private GameObject fieldPrefab;
    [SerializeField] private GameObject coinPrefab;
    [Header("Other UI")]
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private Button settingsBtn = null;
    [SerializeField] private TextMeshProUGUI softCurrencyTxt = null;

    private List<Sprite> teamsPreviews;
    private List<Sprite> crazyTeamPreviews;
    private List<Sprite> ballsPreviews;
    private List<Sprite> fieldPreviews;
    private List<EPLTeamXML> eplTeams;
    private List<Ball> balls;
    private List<Field> fields;
    private Vector3 position;

    private Vector3 BANNER_UP_VECTOR = Vector3.up * 100;
    /// <summary>
    /// Transforms of the non-dummy tiles in spawn order; index i sits at local x 150 + 300·i, which
    /// lets StartScroll find the landed tile from endX.
    /// </summary>
    private List<Transform> spawnedRewardsTrans;
    /// <summary>
    /// Unowned items that can be won; when it is empty the strip is built from coins only.
    /// </summary>
    private List<Reward> rewards;
    /// <summary>
    /// Coin tiles just after the target tile, in strip order, from which StartScroll may take the
    /// prize.
    /// </summary>
    private List<Reward> coinRewards;
    /// <summary>
    /// Prize granted when the scroll ends; it is null from ClearScroll until the next roll picks
    /// one.
    /// </summary>
    private Reward reward;

    private const float PREFAB_WIDTH = 300;
    private const string EMPTY_STRING = "";
    private const string COIN_SPRITE = " <sprite name=Coin>";
    private Vector3 RIGHT_PLUS;
    private int[] COINS;
    private string ball1Id = "LeagueBall";
    private string ball2Id = "YellowLeagueBall";
    private string field1Id = "EPL-01Field";
    private string field2Id = "EPL-02Field";
    private string field3Id = "EPL-03Field";
    /// <summary>
    /// Set by SecondRoll so that the ad callbacks stop showing the reroll button and the loading
    /// indicator.
    /// </summary>
    private bool secondRolled;

    [System.Serializable]
    private class Reward
    {
        public RewardType rewardType;
        public string id;
        /// <summary>
        /// Used only by coins rewards, whose id is null.
        /// </summary>
        public int coinsAmount;

        public Reward(RewardType _rewardType, string _id, int _coinsAmount = 0)
        {
            rewardType = _rewardType;
            id = _id;
            coinsAmount = _coinsAmount;
        }
    }

    enum RewardType
    {
        team,
        ball,
        field,
        coins
    }


    void OnEnable()
    {
        // Claim only closes the panel, because ClaimReward has already granted the prize when the
        // scroll ended.
        claimBtn.onClick.AddListener(() => 
        {
            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            panel.SetActive(false);
        });
        secondRollBtn.onClick.AddListener(WatchAd);
        settingsBtn.onClick.AddListener(OpenSettings);

        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;
        // Both buttons stay disabled until the scroll's OnComplete turns them on.
        claimBtn.interactable = false;
        secondRollBtn.interactable = false;
        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    void OnDisable()
    {
        // RemoveAllListeners also drops the anonymous claim lambda, which could not be
        // unsubscribed by reference.
        claimBtn.onClick.RemoveAllListeners();
        secondRollBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();

        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;
        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }


    public void Init(int place)
    {
        RIGHT_PLUS = new Vector3(PREFAB_WIDTH, 0, 0);
        // Places 1, 2 and 3 each set a four-entry coin table, from which SpawnCoin draws at
        // random.
        if (place == 1)
            COINS = new int[4] { 400, 500, 600, 700 };
        else if (place == 2)
            COINS = new int[4] { 300, 350, 400, 450 };
        else if (place == 3)
            COINS = new int[4] { 250, 300, 350, 400 };

        // NewPosition adds 300 before returning, so the first tile lands at -450.
        position = new Vector3(-750, 0, 0);
        spawnedRewardsTrans = new List<Transform>();
        rewards = new List<Reward>();
        coinRewards = new List<Reward>();
        reward = null;

        teamsPreviews = ServiceSprites.Instance.GetEPLLogos();
        ballsPreviews = ServiceSprites.Instance.GetBallColoredPreviews();
        fieldPreviews = ServiceSprites.Instance.GetFieldColoredPreviews();
        eplTeams = ServiceXML.Instance.eplTeams;
        balls = ServiceXML.Instance.balls;
        fields = ServiceXML.Instance.fields;

        RenderSoftCurrency();
        panel.SetActive(true);
        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    private void PrepareToScroll()
    {
        // Any team missing from purchasedTeams becomes a candidate, and so do the two balls and
        // three fields with fixed ids that are not owned.
        for (int i = 0; i < eplTeams.Count; i++)
        {
            string eplTeamId = eplTeams[i].id;
            if (!MainRoot.Instance.userConfig.purchasedTeams.Contains(eplTeamId))
                rewards.Add(new Reward(RewardType.team, eplTeamId));
        }

        if (!MainRoot.Instance.userConfig.purchasedBalls.Contains(ball1Id))
            rewards.Add(new Reward(RewardType.ball, ball1Id));

        if (!MainRoot.Instance.userConfig.purchasedBalls.Contains(ball2Id))
            rewards.Add(new Reward(RewardType.ball, ball2Id));

        if (!MainRoot.Instance.userConfig.purchasedFields.Contains(field1Id))
            rewards.Add(new Reward(RewardType.field, field1Id));

        if (!MainRoot.Instance.userConfig.purchasedFields.Contains(field2Id))
            rewards.Add(new Reward(RewardType.field, field2Id));

        if (!MainRoot.Instance.userConfig.purchasedFields.Contains(field3Id))
            rewards.Add(new Reward(RewardType.field, field3Id));

        // The prize is picked before FillScroll, because FillScroll places it in the target slot.
        ChooseRandomReward();
        FillScroll();
    }

    private void ChooseRandomReward()
    {
        if (rewards.Count > 0)
        {
            int random = Random.Range(0, rewards.Count);
            reward = rewards[random];
        }
    }

    private void FillScroll()
    {
        // Two dummy coins at -450 and -150 fill the left side and are kept out of
        // spawnedRewardsTrans, so index 0 is the tile at 150.
        SpawnCoin(true);
        SpawnCoin(true);
        if (rewards.Count > 0)
        {
            // Works as a bag: each draw removes its entry, and the bag is refilled when empty, so
            // every candidate shows once before any repeats.
            List<Reward> duplicateRewards = rewards.ToList();
            Reward spawnedReward = null;
            while (position.x - 150 < positionToScroll + 1800)
            {
                // The next tile goes at position.x + 300. The chosen prize is placed where that x
                // minus 150 equals positionToScroll; with the defaults, a last tile at 5250 puts
                // the prize at 5550, which is index 18.
                if (position.x - 150 + PREFAB_WIDTH == positionToScroll)
                {
                    spawnedReward = reward;
                }
                else
                {
                    int randomReward = Random.Range(0, duplicateRewards.Count);
                    spawnedReward = duplicateRewards[randomReward];
                    duplicateRewards.RemoveAt(randomReward);
                    if (duplicateRewards.Count <= 0)
                        duplicateRewards = rewards.ToList();
                }

                SpawnReward(spawnedReward);
                for (int i = 0; i < coinsAmount; i++)
                {
                    SpawnCoin();
                }
            }
        }
        else
        {
            // Coins-only strip, padded 900 past the target.
            while (position.x - 150 < positionToScroll + 900)
            {
                SpawnCoin();
            }
        }

    }

    private void SpawnReward(Reward _reward)
    {
        // Spawn proper object
        GameObject rewardPrefab = null;
        List<Sprite> posterList = null;

        if (_reward.rewardType == RewardType.team)
        {
            rewardPrefab = teamPrefab;
            posterList = teamsPreviews;
        }
        else if (_reward.rewardType == RewardType.ball)
        {
            rewardPrefab = ballPrefab;
            posterList = ballsPreviews;
        }
        else if (_reward.rewardType == RewardType.field)
        {
            rewardPrefab = fieldPrefab;
            posterList = fieldPreviews;
        }

        GameObject spawnedReward = Instantiate(rewardPrefab, scroll);
        spawnedReward.transform.localPosition = NewPosition();
        spawnedRewardsTrans.Add(spawnedReward.transform);
        Image rewardImg = spawnedReward.GetComponentInChildren<Image>();
        // Preview sprites are matched by a sprite name equal to the reward id.
        Sprite poster = posterList.Find(s => s.name == _reward.id);
        if (poster == null && _reward.rewardType == RewardType.team)
            poster = posterList.Find(s => s.name == _reward.id);
        rewardImg.sprite = poster;
    }

    private void SpawnCoin(bool isDummy = false)
    {
        GameObject spawnedReward = Instantiate(coinPrefab, scroll);
        spawnedReward.transform.localPosition = NewPosition();
        // The amount shown on the tile is the amount granted if this tile wins.
        int coinsToSpawn = COINS[Random.Range(0, COINS.Length)];
        TextMeshProUGUI rewardTxt = spawnedReward.GetComponentInChildren<TextMeshProUGUI>();
        rewardTxt.text = coinsToSpawn.ToString() + COIN_SPRITE;
        if (!isDummy)
        {
            spawnedRewardsTrans.Add(spawnedReward.transform);
            if (rewards.Count > 0)
            {
                // Records the two coins after the target tile; with the defaults these are x 5850
                // and 6150, which become coinRewards[0] and [1].
                if (position.x - 150 == positionToScroll + PREFAB_WIDTH || position.x - 150 == positionToScroll + 600)
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, coinsToSpawn));
                }
            }
            else
            {
                // In a coins-only strip, the coin at the target itself is recorded.
                if (position.x - 150 == positionToScroll)
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, coinsToSpawn));
                }
            }
        }
    }


    private Vector3 NewPosition()
    {
        position += RIGHT_PLUS;
        return position;
    }

    private IEnumerator StartScroll()
    {
        // A rand of 0 keeps the item prize. A rand of k moves the stop k tiles on and switches the
        // prize to coinRewards[k-1]; for example, rand 2 gives endX 6000, index 20, the coin at
        // 6150.
        var endX = positionToScroll;

        if (rewards.Count > 0)
        {
            var rand = Random.Range(0, coinsAmount + 1);
            if (rand != 0)
            {
                endX += rand * PREFAB_WIDTH;
                reward = coinRewards[rand - 1];
            }
        }
        else
        {
            reward = coinRewards[0];
        }

        // Realtime wait, so it still runs when timeScale is 0.
        yield return new WaitForSecondsRealtime(1f);

        AkSoundEngine.PostEvent("RollReward", gameObject);
        // Moving scroll left by endX brings tile endX/300 to x 150 in the parent; SetUpdate(true)
        // runs the tween on unscaled time.
        scroll.DOLocalMoveX(-endX, scrollTime).SetEase(Ease.InOutCubic).SetUpdate(true).OnComplete(() =>
        {
            // Id 34 lets ClearScroll kill this endless pulse before a reroll.
            spawnedRewardsTrans[(int)endX / (int)PREFAB_WIDTH].DOScale(1.2f, 0.6f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetId(34).SetUpdate(true);

            if (reward.rewardType != RewardType.coins)
            {
                string rewardName = null;
                if (reward.rewardType == RewardType.team)
                {
                    EPLTeamXML winnedTeam = eplTeams.Find(t => t.id == reward.id);
                    rewardName = winnedTeam.name;
                }
                else if (reward.rewardType == RewardType.ball)
                {
                    rewardName = balls.Find(b => b.id == reward.id).name;
                }
                else if (reward.rewardType == RewardType.field)
                {
                    rewardName = fields.Find(f => f.id == reward.id).name;
                }
                nameTxt.text = rewardName;
            }
            else
            {
                nameTxt.text = EMPTY_STRING;
            }
            if (secondRollBtn.gameObject.activeSelf)
            {
                secondRollBtn.interactable = true;
            }
            // The prize is granted on landing, and the claim button is enabled after it because
            // ClaimReward disables it.
            ClaimReward();
            claimBtn.interactable = true;
        });
    }

    private void WatchAd()
    {
        // The ad service calls StartSecondRoll when the video ends; a false return means no video
        // could be shown.
        var success = ServiceIronSource.Instance.CallShowRewardedVideo(StartSecondRoll);
        if (!success)
        {
            popUp.Open(LeanLocalization.GetTranslationText("No Ads"));
        }
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    private void AdLoadedCallback()
    {
        if (secondRollBtn != null && !secondRolled)
        {
            secondRollBtn.gameObject.SetActive(true);
            // Mirrors claim, so the reroll button cannot be pressed while the strip is still
            // moving.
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

    private void StartSecondRoll(bool success)
    {
        if (success)
        {
            StartCoroutine(SecondRoll());

            // Analytics are logged only when the ad reports success.
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_world_cup");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_world_cup");
            Crashlytics.Log("rewarded_ads_watched_reward_reroll_world_cup");
        }
    }

    private IEnumerator SecondRoll()
    {
        secondRollBtn.gameObject.SetActive(false);
        secondRollBtn.interactable = false;
        secondRolled = true;
        ClearScroll();
        // Destroy removes the old tiles at the end of the frame; waiting keeps them from sharing
        // scroll with the rebuilt strip.
        yield return new WaitWhile(() => scroll.childCount != 0);
        // ClaimReward has already added the first item prize to the purchased lists, so the
        // rebuild leaves it out and the player keeps it.
        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    private void ClearScroll()
    {
        DOTween.Kill(34);
        claimBtn.interactable = false;
        nameTxt.text = EMPTY_STRING;

        rewards.Clear();
        coinRewards.Clear();
        spawnedRewardsTrans.Clear();
        // Resetting to Init's start value makes tile positions and indexes match the first roll.
        position = new Vector3(-750, 0, 0);
        scroll.localPosition = Vector3.zero;
        reward = null;
        foreach (Transform child in scroll)
        {
            Destroy(child.gameObject);
        }
    }


    // Сбор приза
    private void ClaimReward()
    {
        AkSoundEngine.PostEvent("ClaimReward", gameObject);
        claimBtn.interactable = false;
        // Coins go to softCurrency; an item id is appended to the purchased list for its type.
        if (reward.rewardType == RewardType.coins)
        {
            MainRoot.Instance.userConfig.softCurrency += reward.coinsAmount;
        }
        else
        {
            List<string> target = null;
            if (reward.rewardType == RewardType.team)
            {
                target = MainRoot.Instance.userConfig.purchasedTeams;
            }
            else if (reward.rewardType == RewardType.ball)
            {
                target = MainRoot.Instance.userConfig.purchasedBalls;
            }
            else if (reward.rewardType == RewardType.field)
            {
                target = MainRoot.Instance.userConfig.purchasedFields;
            }

            target.Add(reward.id);
        }
        // Marks the EPL reward as used.
        MainRoot.Instance.userConfig.eplRewardReady = false;
    }

    private void OpenSettings()
    {
        settingsPanel.SetActive(true);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Settings", Preloader.Instance.GetCurrentScene());
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        Crashlytics.Log("panel_settings_open");
    }

    private void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}
