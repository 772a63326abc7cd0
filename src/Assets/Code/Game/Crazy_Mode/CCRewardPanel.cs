/*
 * Runs the Crazy Cup end-of-level reward roll. It gathers the prizes from completed levels that
 * the player does not own yet, lays them along a horizontal strip between coin cards, and tweens
 * the strip so a pre-chosen card stops at a fixed offset. PrepareToScroll builds the pending list
 * and picks a target, then FillScroll and the two spawn methods place cards left to right through
 * the shared position cursor. StartScroll may move the target to one of the coins that follow it,
 * animates the strip, and calls ClaimReward when it stops. Init must run first, and a successful
 * rewarded ad allows one reroll through SecondRoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using static DG.Tweening.ShortcutExtensions;
using static DG.Tweening.TweenSettingsExtensions;
using DG.Tweening;
using System.Linq;
using Lean.Localization;

public class CCRewardPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private RateUs rateUs;

    [Header("Scroll settings")]
    [SerializeField] private float scrollTime = 4f;
    /// <summary>
    /// Strip offset the target card is lined up against. With the defaults the target card sits at
    /// local x 5550 and the strip moves to -5400. Layout checks compare floats for equality against
    /// multiples of PREFAB_WIDTH, so the value must be one the card cursor actually reaches.
    /// </summary>
    [SerializeField] private float positionToScroll = 5400f;
    /// <summary>
    /// Coin cards placed after every prize card. StartScroll can stop on any of the first
    /// coinsAmount coins past the target, but SpawnCoin records only the coins one and two slots
    /// past it.
    /// </summary>
    [SerializeField] private int coinsAmount = 2;
    [SerializeField] private Transform scroll;

    [Header("Texts")]
    [SerializeField] private TextMeshProUGUI titleTxt;
    [SerializeField] private TextMeshProUGUI nameTxt;

    [Header("Buttons")]
    [SerializeField] private Button claimBtn;
    [SerializeField] private Button secondRollBtn;
    [SerializeField] private GameObject adLoading;

    [Header("Scroll prefabs")]
    [SerializeField] private GameObject teamPrefab;
    [SerializeField] private GameObject ballPrefab;
    [SerializeField] private GameObject fieldPrefab;
    [SerializeField] private GameObject coinPrefab;

    [Header("Other UI")]
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private Button settingsBtn;
    [SerializeField] private TextMeshProUGUI softCurrencyTxt;

    List<Sprite> teamsPreviews;
    List<Sprite> crazyTeamsPreviews;
    List<Sprite> ballsPreviews;
    List<Sprite> fieldsPreviews;
    List<Team> wcTeams;
    List<CrazyTeam> crazyTeams;
    List<Ball> balls;
    List<Field> fields;
    /// <summary>
    /// Layout cursor shared by every spawn call. NewPosition advances it one card width before each
    /// placement, so it always holds the x of the last card placed.
    /// </summary>
    Vector3 position;

    private const float PREFAB_WIDTH = 300f;
    private const string EMPTY_STRING = "";
    private const string COIN_SPRITE = " <sprite name=Coin>";

    /// <summary>
    /// RIGHT_PLUS and COINS are assigned in Init, which must run before any card is spawned.
    /// </summary>
    Vector3 RIGHT_PLUS;
    int[] COINS;
    Vector3 BANNER_UP_VECTOR = Vector3.up * 100f;

    /// <summary>
    /// Cards that are not dummies, in left-to-right order. The card at local x sits at index (x -
    /// 150) / 300, which StartScroll uses to find the card it stops on.
    /// </summary>
    List<Transform> spawnedRewardsTrans;
    List<Reward> rewards;
    /// <summary>
    /// Coin values the roll may stop on instead of the prize, ordered by distance past it. When no
    /// prize is pending, it holds the single coin at the target slot.
    /// </summary>
    List<Reward> coinRewards;
    /// <summary>
    /// Card the roll stops on and ClaimReward grants. It stays null after PrepareToScroll when no
    /// prize is pending, until StartScroll assigns a coin.
    /// </summary>
    Reward reward;
    List<CCConfig> cCConfigs;

    /// <summary>
    /// Holds either an item id for a team, ball or field, or a coin amount with a null id.
    /// </summary>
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

    private enum RewardType
    {
        team,
        ball,
        field,
        coins,
    }

    private void OnEnable()
    {
        // Claiming only closes the panel and navigates; the prize was already granted by
        // ClaimReward when the scroll stopped.
        claimBtn.onClick.AddListener(() => {
            // Return default value to save stage
            MainRoot.Instance.userConfig.saveTimeCC = 60f;
            MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
            MainRoot.Instance.userConfig.saveScorePlayerCC = 0;

            MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
            MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
            MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

            AkSoundEngine.PostEvent("ButtonUI", gameObject);
            // In CrazyCup the panel always closes. A pending Rate Us prompt takes priority, then
            // the cup menu while levels remain, else the main menu. With 5 configs and levelStage
            // 15, 15 / 3 = 5 is not below 5, so Menu loads.
            if (Preloader.Instance.GetCurrentScene() == "CrazyCup")
            {
                panel.SetActive(false);
                if (MainRoot.Instance.userConfig.rateUsIsReady && !MainRoot.Instance.userConfig.stopShowingRateUs)
                {
                    rateUs.OpenPanel();
                    MainRoot.Instance.userConfig.rateUsIsReady = false;
                }
                else if (MainRoot.Instance.userConfig.levelStage / 3 < cCConfigs.Count)
                {
                    Preloader.Instance.LoadNewScene("CrazyCupMenu");
                }
                else
                {
                    Preloader.Instance.LoadNewScene("Menu");
                }
                
            }
            else if (Preloader.Instance.GetCurrentScene() == "CrazyCupMenu")
            {
                panel.SetActive(false);
                if (MainRoot.Instance.userConfig.rateUsIsReady && !MainRoot.Instance.userConfig.stopShowingRateUs)
                {
                    rateUs.OpenPanel();
                    MainRoot.Instance.userConfig.rateUsIsReady = false;
                }
                else if (MainRoot.Instance.userConfig.levelStage / 3 >= cCConfigs.Count)
                {
                    Preloader.Instance.LoadNewScene("Menu");
                }
            }
        });
            
        secondRollBtn.onClick.AddListener(WatchAd);
        settingsBtn.onClick.AddListener(OpenSettings);

        // Subscribed here and removed in OnDisable, so a disabled panel never redraws the balance.
        UserConfig.OnSoftCurrencyAmountChanged += RenderSoftCurrency;

        // Both buttons stay locked until the scroll finishes.
        claimBtn.interactable = false;
        secondRollBtn.interactable = false;

        ServiceIronSource.Instance.AddRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.AddRewardedVideoLoadingCallback(AdLoading);
    }

    private void OnDisable()
    {
        // Clearing these listeners pairs with the AddListener calls in OnEnable, so re-enabling
        // the panel does not stack duplicate handlers.
        claimBtn.onClick.RemoveAllListeners();
        secondRollBtn.onClick.RemoveAllListeners();
        settingsBtn.onClick.RemoveAllListeners();

        UserConfig.OnSoftCurrencyAmountChanged -= RenderSoftCurrency;

        ServiceIronSource.Instance.RemoveRewardedVideoLoadedCallback(AdLoadedCallback);
        ServiceIronSource.Instance.RemoveRewardedVideoLoadingCallback(AdLoading);
    }

    private void Start()
    {
        // Init is public; Start calls it only in the cup menu when a reward is pending.
        if (MainRoot.Instance.userConfig.ccRewardisReady && Preloader.Instance.GetCurrentScene() == "CrazyCupMenu")
        {
            Init();
        }

        // When the ads rate is above 1, the three bottom controls are lifted 100 units.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            claimBtn.transform.localPosition += BANNER_UP_VECTOR;
            secondRollBtn.transform.localPosition += BANNER_UP_VECTOR;
            adLoading.transform.localPosition += BANNER_UP_VECTOR;
        }

        // If no rewarded video is ready at start, the loading state is shown right away instead of
        // waiting for the loading callback.
        if (!ServiceIronSource.Instance.CheckRewardBasedVideo())
        {
            AdLoading();
        }
    }

    public void Init()
    {
        RIGHT_PLUS = new Vector3(PREFAB_WIDTH, 0f, 0f);
        COINS = new int[4] { 25, 50, 75, 100 };
        // The first NewPosition call gives -450 and the second -150 for the two dummy coins, so
        // the first real card lands at 150.
        position = new Vector3(-750f, 0f, 0f);

        spawnedRewardsTrans = new List<Transform>();
        rewards = new List<Reward>();
        coinRewards = new List<Reward>();
        reward = null;

        cCConfigs = ServiceXML.Instance.GetAllCCConfigs();

        teamsPreviews = ServiceSprites.Instance.GetTeamColoredPreviews();
        crazyTeamsPreviews = ServiceSprites.Instance.GetCrazyTeamColoredPreviews();
        ballsPreviews = ServiceSprites.Instance.GetBallColoredPreviews();
        fieldsPreviews = ServiceSprites.Instance.GetFieldColoredPreviews();
        wcTeams = ServiceXML.Instance.teams;
        crazyTeams = ServiceXML.Instance.crazyTeams;
        balls = ServiceXML.Instance.balls;
        fields = ServiceXML.Instance.fields;

        RenderSoftCurrency();

        // levelStage / 3 counts completed levels, so levelStage 7 gives "Level 2 Completed". Once
        // that count reaches the config count, the title switches to the win text.
        if (MainRoot.Instance.userConfig.levelStage / 3 < cCConfigs.Count)
        {
            titleTxt.text = LeanLocalization.GetTranslationText("Level") + 
                " " + MainRoot.Instance.userConfig.levelStage / 3 + " " + LeanLocalization.GetTranslationText("Completed");
        }
        else
        {
            titleTxt.text = LeanLocalization.GetTranslationText("You won");
        }
        
        panel.SetActive(true);
        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    void PrepareToScroll()
    {
        // Перевірити, які призи пройдених рівнів ще не отримані, створити з них список
        for (int i = 0; i < MainRoot.Instance.userConfig.levelStage / 3; i++)
        {
            CCConfig cCConfig = cCConfigs.Find((CCConfig c) => c.level == i);

            string teamId = cCConfig.teamId;
            if (!MainRoot.Instance.userConfig.purchasedTeams.Contains(teamId))
            {
                rewards.Add(new Reward(RewardType.team, teamId));
            }

            string ballId = cCConfig.ballId;
            if (!MainRoot.Instance.userConfig.purchasedBalls.Contains(ballId))
            {
                rewards.Add(new Reward(RewardType.ball, ballId));
            }

            string fieldId = cCConfig.fieldId;
            if (!MainRoot.Instance.userConfig.purchasedFields.Contains(fieldId))
            {
                rewards.Add(new Reward(RewardType.field, fieldId));
            }
        }

        ChooseRandomReward();
        FillScroll();
    }

    void ChooseRandomReward()
    {
        // With no pending items, reward stays null and StartScroll falls back to a coin.
        if (rewards.Count > 0)
        {
            int randomReward = Random.Range(0, rewards.Count);
            reward = rewards[randomReward];
        }
    }

    void FillScroll()
    {
        // Додати манети на видимі місця з боків скролу, щоб заповнити простір
        SpawnCoin(true);
        SpawnCoin(true);

        // Список резних призів
        if (rewards.Count > 0)
        {
            // Draws without replacement from a copy and refills it when empty, so every pending
            // prize shows once before any prize repeats.
            List<Reward> randomRewards = rewards.ToList();
            Reward rewardForSpawn = null;

            // Додати призи в слід за останньою манетою
            while (position.x - 150f < positionToScroll + (PREFAB_WIDTH * 6))
            {
                // True when the next slot (cursor + 300) minus 150 equals positionToScroll, that
                // is, the card about to land at 5550 with the defaults. Prize slots are 150 + 900k
                // and k = 6 hits it exactly; if no prize slot matches, the chosen prize is never
                // placed.
                if (position.x - 150f + PREFAB_WIDTH == positionToScroll)
                {
                    rewardForSpawn = reward;
                }
                else
                {
                    int randomReward = Random.Range(0, randomRewards.Count);
                    rewardForSpawn = randomRewards[randomReward];
                    randomRewards.RemoveAt(randomReward);

                    if (randomRewards.Count <= 0)
                    {
                        randomRewards = rewards.ToList();
                    }
                }
                SpawnReward(rewardForSpawn);

                for (int i = 0; i < coinsAmount; i++)
                {
                    SpawnCoin();
                }
            }
        }
        else
        {
            // Якщо усі призи вже отримані
            while (position.x - 150f < positionToScroll + (PREFAB_WIDTH * 3))
            {
                SpawnCoin();
            }
        }
    }

    void SpawnReward(Reward _reward)
    {
        // Only item rewards reach this method; coin cards come from SpawnCoin.
        GameObject prefab = null;
        List<Sprite> previews = null;

        // Визначити тип приза
        if (_reward.rewardType == RewardType.team)
        {
            prefab = teamPrefab;
            previews = teamsPreviews;
        }
        else if (_reward.rewardType == RewardType.ball)
        {
            prefab = ballPrefab;
            previews = ballsPreviews;
        }
        else if (_reward.rewardType == RewardType.field)
        {
            prefab = fieldPrefab;
            previews = fieldsPreviews;
        }

        GameObject reward = Instantiate(prefab, scroll);
        reward.transform.localPosition = NewPosition();
        spawnedRewardsTrans.Add(reward.transform);

        // Показати вибраний приз
        Image image = reward.GetComponentInChildren<Image>();
        // Matches a preview by sprite name equal to the id; a team id missing from the regular
        // previews is looked up among the crazy team previews.
        Sprite preview = previews.Find((Sprite s) => s.name == _reward.id);

        // Пошук з ідентифікатором КК команд
        if (preview == null && _reward.rewardType == RewardType.team)
        {
            preview = crazyTeamsPreviews.Find((Sprite s) => s.name == _reward.id);
        }

        image.sprite = preview;
    }

    void SpawnCoin(bool isDummy = false)
    {
        GameObject coin = Instantiate(coinPrefab, scroll);
        coin.transform.localPosition = NewPosition();

        // The bonus grows every 9 stages once past the second band. For example, levelStage 27
        // gives 27 / 9 = 3 and a bonus of 25 * 2 = 50, so the card shows 75 to 150.
        int level = MainRoot.Instance.userConfig.levelStage / 9;
        if (level > 1)
        {
            level = 25 * (level - 1);
        }
        else
        {
            level = 0;
        }

        int amount = COINS[Random.Range(0, COINS.Length)] + level;

        TextMeshProUGUI text = coin.GetComponentInChildren<TextMeshProUGUI>();
        text.text = amount.ToString() + COIN_SPRITE;

        // Dummy coins are shown but cannot be indexed or won.
        if (!isDummy)
        {
            spawnedRewardsTrans.Add(coin.transform);

            if (rewards.Count > 0)
            {
                // Records the two coins right after the target prize, at 5850 and 6150 with the
                // defaults (cursor - 150 equal to 5700 and 6000). They become coinRewards[0] and
                // [1].
                if (position.x - 150f == positionToScroll + PREFAB_WIDTH || position.x - 150f == positionToScroll + (PREFAB_WIDTH * 2))
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, amount));
                }
            }
            else
            {
                // With no prizes, the coin at 5550 is the only card that can be won.
                if (position.x - 150f == positionToScroll)
                {
                    coinRewards.Add(new Reward(RewardType.coins, null, amount));
                }
            }
        }
    }

    Vector3 NewPosition()
    {
        // Advances before returning, so each call yields the next free slot.
        position += RIGHT_PLUS;

        return position;
    }

    IEnumerator StartScroll()
    {
        float endX = positionToScroll;

        if (rewards.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, giving 0 to coinsAmount. Zero keeps
            // the prize; n moves endX n widths right and takes the nth coin past it. With the
            // defaults each outcome has a one-in-three chance.
            int randomCoin = Random.Range(0, coinsAmount + 1);

            if (randomCoin != 0)
            {
                endX += randomCoin * PREFAB_WIDTH;
                reward = coinRewards[randomCoin - 1];
            }
        }
        else
        {
            // Якщо усі призи вже отримані, показати випадкові манети
            reward = coinRewards[0];
        }

        // The realtime wait and SetUpdate(true) keep the roll running whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(1f);

        AkSoundEngine.PostEvent("RollReward", gameObject);
        scroll.DOLocalMoveX(-endX, scrollTime).SetEase(Ease.InOutCubic).OnComplete(() =>
        {
            // endX / 300 gives the stopping card's index: 5400 gives 18 (the prize at 5550) and
            // 6000 gives 20 (the coin at 6150). Id 33 lets ClearScroll kill this endless pulse.
            spawnedRewardsTrans[(int)(endX / PREFAB_WIDTH)].DOScale(1.2f, 0.6f)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo)
                .SetId(33)
                .SetUpdate(true);

            // Показати назву приза
            if (reward.rewardType != RewardType.coins)
            {
                string name = null;

                if (reward.rewardType == RewardType.team)
                {
                    // A team id may belong to either list, so world cup teams are checked first,
                    // then crazy teams.
                    Team team = wcTeams.Find((Team t) => t.id == reward.id);

                    if (team == null)
                    {
                        name = crazyTeams.Find((CrazyTeam t) => t.id == reward.id).name;
                    }
                    else
                    {
                        name = team.name;
                    }
                }
                else if (reward.rewardType == RewardType.ball)
                {
                    name = balls.Find((Ball b) => b.id == reward.id).name;
                }
                else if (reward.rewardType == RewardType.field)
                {
                    name = fields.Find((Field f) => f.id == reward.id).name;
                }
                nameTxt.text = name;
            }
            else
            {
                nameTxt.text = EMPTY_STRING;
            }

            // The reroll button becomes usable only if it is visible when the roll stops;
            // AdLoadedCallback copies claimBtn.interactable, which stays false until this point.
            if (secondRollBtn.gameObject.activeSelf)
            {
                secondRollBtn.interactable = true;
            }
            // ClaimReward grants the prize and locks the claim button, so the claim button must be
            // re-enabled after it.
            ClaimReward();
            claimBtn.interactable = true;
        }).SetUpdate(true);
    }

    void WatchAd()
    {
        // A false result means no video could be shown, so a popup appears instead; otherwise
        // StartSecondRoll receives the outcome.
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(StartSecondRoll))
        {
            popUp.Open(LeanLocalization.GetTranslationText("No Ads"));
        }

        AkSoundEngine.PostEvent("ButtonUI", gameObject);
    }

    void AdLoadedCallback()
    {
        // Once the reroll is used, later ad loads keep the button hidden.
        if (secondRollBtn != null && !secondRolled)
        {
            secondRollBtn.gameObject.SetActive(true);
            secondRollBtn.interactable = claimBtn.interactable;
        }

        if (adLoading != null)
        {
            adLoading.SetActive(false);
        }
    }

    void AdLoading()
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

    void StartSecondRoll(bool success)
    {
        // Only a completed view rerolls and logs the event.
        if (success)
        {
            StartCoroutine(SecondRoll());

            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_crazy_cup");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("reward_reroll_crazy_cup");
            Fabric.Crashlytics.Crashlytics.Log("rewarded_ads_watched_reward_reroll_crazy_cup");
        }
    }

    /// <summary>
    /// Set by SecondRoll and never cleared in this class, which limits each panel instance to one
    /// reroll.
    /// </summary>
    private bool secondRolled = false;

    IEnumerator SecondRoll()
    {
        secondRollBtn.gameObject.SetActive(false);
        secondRollBtn.interactable = false;

        secondRolled = true;

        MainRoot.Instance.userConfig.saveTimeCC = 60f;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
        MainRoot.Instance.userConfig.saveScorePlayerCC = 0;

        MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

        ClearScroll();
        // Destroy removes objects at the end of the frame, so this waits until the old cards are
        // really gone before spawning new ones. The first prize is already granted and owned, so
        // PrepareToScroll leaves it out of the new roll.
        yield return new WaitWhile(() => scroll.childCount != 0);
        PrepareToScroll();
        StartCoroutine(StartScroll());
    }

    void ClearScroll()
    {
        // Stops the winner pulse, and the claim button stays locked until the new roll ends.
        DOTween.Kill(33);
        claimBtn.interactable = false;
        nameTxt.text = string.Empty;

        rewards.Clear();
        coinRewards.Clear();
        spawnedRewardsTrans.Clear();

        // Puts the cursor and the strip back to the starting layout that FillScroll's slot math
        // assumes.
        position = new Vector3(-750f, 0f, 0f);
        scroll.localPosition = Vector3.zero;
        reward = null;
        
        foreach (Transform child in scroll)
        {
            Destroy(child.gameObject);
        }
    }

    void ClaimReward()
    {
        AkSoundEngine.PostEvent("ClaimReward", gameObject);
        claimBtn.interactable = false;

        // Return default value to save stage
        MainRoot.Instance.userConfig.saveTimeCC = 60f;
        MainRoot.Instance.userConfig.saveScoreEnemyCC = 0;
        MainRoot.Instance.userConfig.saveScorePlayerCC = 0;

        MainRoot.Instance.userConfig.isSaveRewardADSCC = false;
        MainRoot.Instance.userConfig.isSaveSoftCurrencyCC = false;
        MainRoot.Instance.userConfig.isSaveLastRoundCC = false;

        // Coins go straight into the balance. Items append their id to the matching owned list,
        // which is the list PrepareToScroll checks.
        if (reward.rewardType == RewardType.coins)
        {
            MainRoot.Instance.userConfig.softCurrency += reward.coinsAmount;
        }
        else
        {
            List<string> iDs = null;

            if (reward.rewardType == RewardType.team)
            {
                iDs = MainRoot.Instance.userConfig.purchasedTeams;
            }
            else if (reward.rewardType == RewardType.ball)
            {
                iDs = MainRoot.Instance.userConfig.purchasedBalls;
            }
            else if (reward.rewardType == RewardType.field)
            {
                iDs = MainRoot.Instance.userConfig.purchasedFields;
            }

            iDs.Add(reward.id);
        }

        // Clears the pending flag so Start will not open the roll again.
        MainRoot.Instance.userConfig.ccRewardisReady = false;

        // Finishing every level ends crazy mode.
        if (MainRoot.Instance.userConfig.levelStage / 3 >= cCConfigs.Count)
        {
            MainRoot.Instance.userConfig.isCrazyModeInProgress = false;
        }
    }

    private void OpenSettings()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        settingsPanel.SetActive(true);
        // Reports the settings screen to analytics under the current scene.
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Settings", Preloader.Instance.GetCurrentScene());

        Fabric.Crashlytics.Crashlytics.Log("panel_settings_open");
    }

    private void RenderSoftCurrency()
    {
        softCurrencyTxt.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}
