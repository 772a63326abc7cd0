using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level of the new endless mode: parts stacked upward, partSize apart, with the enemy gate
/// above the last. A goal reloads the scene at the next level.
/// </summary>
public class NEManager : MonoBehaviour
{
    public delegate void StartRoundLoad();
    public delegate void GoalScored();

    public static NEManager instance;

    public static StartRoundLoad StartRoundGame;
    /// <summary>
    /// Static, so OnDisable must unsubscribe, or a reloaded scene would still call the destroyed
    /// manager.
    /// </summary>
    public static GoalScored goalPlayer;
    public static GoalScored gameOver;

    /// <summary>
    /// Part k sits at y = k * 9.48, so part 3 starts at 28.44.
    /// </summary>
    private const float partSize = 9.48f;
    private const int continuePrice = 200;

    [SerializeField] private NewCameraController cameraController;
    [SerializeField] private GameObject enemyGate;
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject speedUpBuffPrefab;
    [SerializeField] private GameObject freezeBuffPrefab;
    [SerializeField] private GameObject bombPrefab;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI partsText;
    [SerializeField] private TextMeshProUGUI softCurrencyText;
    [SerializeField] private TextMeshProUGUI bestText;
    [SerializeField] private GameObject continuePopup;
    [SerializeField] private GameObject continuePanel;
    [SerializeField] private Button continueAdBtn;
    [SerializeField] private Button continueCoinsBtn;
    [SerializeField] private Button homeBtn;
    [SerializeField] private PopUpUI popUp;

    private NEConfig config;
    private List<Transform> parts = new List<Transform>();
    private int currentPart;

    void Awake()
    {
        instance = this;
        MainRoot.Instance.gameMode = GAMEMODE.NEWENDLESS;
    }

    void OnEnable()
    {
        goalPlayer += ScoreGoal;
        gameOver += GameOver;
        UserConfig.OnSoftCurrencyAmountChanged += SetSoftCurrency;
        continueAdBtn.onClick.AddListener(ContinueForAd);
        continueCoinsBtn.onClick.AddListener(ContinueForCoins);
        homeBtn.onClick.AddListener(Home);
    }

    void OnDisable()
    {
        goalPlayer -= ScoreGoal;
        gameOver -= GameOver;
        UserConfig.OnSoftCurrencyAmountChanged -= SetSoftCurrency;
        // Paired with OnEnable, so enabling again adds each handler only once.
        continueAdBtn.onClick.RemoveAllListeners();
        continueCoinsBtn.onClick.RemoveAllListeners();
        homeBtn.onClick.RemoveAllListeners();
    }

    void Start()
    {
        ServiceIronSource.Instance.CallDestroyBanner();
        continuePopup.SetActive(false);
        config = GetConfig(MainRoot.Instance.userConfig.neLevel);
        NewCameraController.configPasses = config.enemyPasses;
        GameManagers.instance.enemyTeam = RandomIDEnemyTeam();
        // Grows with the level: speedIncrease 0.5 at neLevel 4 gives 2, so ballSpeed is 15. It
        // must be set before the next line reads it.
        GameManagers.instance.ballIncreasedSpeed = config.speedIncrease * MainRoot.Instance.userConfig.neLevel;
        GameManagers.instance.ballSpeed = 13f + GameManagers.instance.ballIncreasedSpeed;
        CreateLevel();
        SetTexts();
        SetSoftCurrency();
        StartCoroutine(StartRound());
    }

    void Update()
    {
        // The last part is never passed here; from it the ball has to reach the gate.
        if (!GameManagers.instance.IsStartGame || NewCameraController.isMovingCamera || currentPart >= parts.Count - 1)
            return;

        // Part 2 starts at 18.96 and is passed once the ball rises above 28.44.
        if (GameManagers.instance.ball.transform.position.y > parts[currentPart].position.y + partSize)
            PassPart();
    }

    // The config of a level: each config plays its levelsAmount levels, the last one plays on.
    NEConfig GetConfig(int level)
    {
        // With levelsAmount 3 and 5, level 4 uses the second config, and level 8 on uses the last.
        // An empty list throws.
        List<NEConfig> configs = ServiceXML.Instance.GetAllNEConfig();
        foreach (NEConfig conf in configs)
        {
            if (level < conf.levelsAmount)
                return conf;
            level -= conf.levelsAmount;
        }
        return configs[configs.Count - 1];
    }

    void CreateLevel()
    {
        GameManagers.instance.listBots.Clear();
        // The int Random.Range excludes its maximum, so + 1 makes maxPartsAmount reachable.
        int partsAmount = Random.Range(config.minPartsAmount, config.maxPartsAmount + 1);
        int j = 0;
        for (int k = 0; k < partsAmount; k++)
        {
            Transform part = new GameObject(GetField(k).id).transform;
            part.SetParent(GameManagers.instance.dynamicObjectContainer);
            part.position = new Vector3(0, k * partSize, 0);
            parts.Add(part);

            List<int> empty = CSRandom.GetRandomNumbers(config.emptyCount, GameManagers.instance.listPoints.Count);
            for (int i = 0; i < GameManagers.instance.listPoints.Count; i++)
            {
                Vector3 slotPos = GameManagers.instance.listPoints[i].position + part.position;
                bool isEmpty = empty.Contains(i);
                string id = isEmpty ? "20" : GetBotsWeights().From().TakeOne("20");
                GameObject slot = Instantiate(ServiceResources.Load<GameObject>("Prefabs/Enemy/EnemyBotType" + id), slotPos, Quaternion.identity);
                slot.transform.SetParent(part);
                // Only children with a Bot are registered. A bot's parent.parent is its part,
                // which StartPartBots and PassPart rely on.
                for (int q = 0; q < slot.transform.childCount; q++)
                {
                    if (slot.transform.GetChild(q).GetComponent<Bot>() != null)
                    {
                        slot.transform.GetChild(q).gameObject.name = "Enemy" + j;
                        GameManagers.instance.listBots.Add(slot.transform.GetChild(q).gameObject);
                        j++;
                    }
                }
                // A percentage: 0..99 is drawn, so 25 gives a coin one time in four. The slot
                // prefab needs a "CoinPoint" child.
                if (Random.Range(0, 100) < config.coinsProb)
                    Instantiate(coinPrefab, slot.transform.Find("CoinPoint").position, Quaternion.identity, part);
                if (isEmpty)
                {
                    GameObject buff = GetBuff();
                    if (buff != null)
                        Instantiate(buff, slotPos, Quaternion.identity, part);
                }
            }
        }
        GameManagers.instance.listBots.Reverse();
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;
        // Right above the last part: 5 parts put it at y 47.4.
        enemyGate.transform.position = new Vector3(0, partsAmount * partSize, 0);
        currentPart = 0;
    }

    Dictionary<string, int> GetBotsWeights()
    {
        Dictionary<string, int> weights = new Dictionary<string, int>();
        foreach (NEBot bot in config.bots)
            weights[bot.id.ToString()] = bot.probability;
        return weights;
    }

    // The first parts take the fixed fields in order, the others a random one.
    NEField GetField(int part)
    {
        // With no random fields, later parts repeat the last fixed field; with no fields at all
        // this throws.
        List<NEField> fixedFields = config.fields.FindAll(f => !f.isRandom);
        List<NEField> randomFields = config.fields.FindAll(f => f.isRandom);
        if (part < fixedFields.Count)
            return fixedFields[part];
        if (randomFields.Count == 0)
            return fixedFields[fixedFields.Count - 1];
        return randomFields[Random.Range(0, randomFields.Count)];
    }

    GameObject GetBuff()
    {
        Dictionary<string, int> weights = new Dictionary<string, int>();
        weights["speed"] = config.speedWeight;
        weights["freeze"] = config.freezeWeight;
        weights["bomb"] = config.bombWeight;
        weights["none"] = config.noBufWeight;
        string buff = weights.From().TakeOne(string.Empty);
        if (buff == "speed")
            return speedUpBuffPrefab;
        if (buff == "freeze")
            return freezeBuffPrefab;
        if (buff == "bomb")
            return bombPrefab;
        return null;
    }

    string RandomIDEnemyTeam()
    {
        int playerTeam = ServiceXML.Instance.teams.FindIndex(x => x.id == MainRoot.Instance.userConfig.nePlayerTeamId);
        if (playerTeam != -1)
            return ServiceXML.Instance.teams[CSRandom.RandomNumber(0, ServiceXML.Instance.teams.Count - 1, playerTeam)].id;
        return ServiceXML.Instance.teams[Random.Range(0, ServiceXML.Instance.teams.Count)].id;
    }

    /// <summary>
    /// Also used by Continue: the ball restarts at the bottom of the current part after a
    /// one-second countdown.
    /// </summary>
    IEnumerator StartRound()
    {
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.transform.position = new Vector3(0, parts[currentPart].position.y, 0);
        GameManagers.instance.isScrollPlayerController = true;
        AkSoundEngine.PostEvent("Countdown", gameObject);

        yield return new WaitForSeconds(1f);

        GameManagers.instance.IsStartGame = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.IsEnemyBall = false;
        GameManagers.instance.ball.StartAnimation();
        GameManagers.instance.ball.EnableCollider(true);
        GameManagers.instance.ball.AddVelocity(0);
        StartPartBots();
    }

    // The moving bots of the part the play has reached start their patrol.
    void StartPartBots()
    {
        foreach (GameObject bot in GameManagers.instance.listBots)
            if (bot.transform.parent.parent == parts[currentPart] && bot.GetComponent<EnemyMoveBot>() != null)
                bot.GetComponent<EnemyMoveBot>().StartRoundFromNE();
    }

    // The ball left the top of the current part: the part is passed and the camera climbs to the next one.
    void PassPart()
    {
        Transform passed = parts[currentPart];
        // b == null comes first, so destroyed bots are dropped before their transform is read.
        GameManagers.instance.listBots.RemoveAll(b => b == null || b.transform.parent.parent == passed);
        Destroy(passed.gameObject);
        currentPart++;
        MainRoot.Instance.userConfig.nePartsPassed++;
        SetTexts();
        StartPartBots();
        cameraController.MoveToNextPart();
    }

    void ScoreGoal()
    {
        StopPlay();
        // The goal counts as one more part passed.
        MainRoot.Instance.userConfig.nePartsPassed++;
        MainRoot.Instance.userConfig.neLevel++;
        SetTexts();
        AkSoundEngine.PostEvent("Goal", gameObject);
        StartCoroutine(NextLevel());
    }

    IEnumerator NextLevel()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        Preloader.Instance.LoadNewScene("NewEndless", 1);
    }

    void GameOver()
    {
        StopPlay();
        AkSoundEngine.PostEvent("GoalScoredByEnemy", gameObject);

        int score = MainRoot.Instance.userConfig.nePartsPassed;
        if (score > MainRoot.Instance.userConfig.neRecord)
        {
            MainRoot.Instance.userConfig.neRecord = score;
            bestText.text = LeanLocalization.GetTranslationText("New Best") + " " + score;
        }
        else
        {
            bestText.text = LeanLocalization.GetTranslationText("Best") + " " + MainRoot.Instance.userConfig.neRecord;
        }

        // The coin button shows whenever no ad is offered. The panel hides only when no ad is
        // offered and coins were already spent, leaving no continue.
        bool offerAd = !MainRoot.Instance.userConfig.neIsAdWatched && ServiceIronSource.Instance.CheckRewardBasedVideo();
        continueAdBtn.gameObject.SetActive(offerAd);
        continueCoinsBtn.gameObject.SetActive(!offerAd);
        continuePanel.SetActive(offerAd || !MainRoot.Instance.userConfig.neAreCoinsSpend);
        continuePopup.SetActive(true);
    }

    void StopPlay()
    {
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.ball.StopVelocityBall();
        GameManagers.instance.ball.StopAnimation();
    }

    void ContinueForAd()
    {
        if (!ServiceIronSource.Instance.CallShowRewardedVideo(WatchAdCallback))
            popUp.Open(LeanLocalization.GetTranslationText("No Ads"));
    }

    void WatchAdCallback(bool success)
    {
        // A failed video changes nothing and the popup stays open.
        if (success)
        {
            MainRoot.Instance.userConfig.neIsAdWatched = true;
            Continue();
        }
    }

    void ContinueForCoins()
    {
        if (MainRoot.Instance.userConfig.softCurrency >= continuePrice)
        {
            MainRoot.Instance.userConfig.softCurrency -= continuePrice;
            // Both flags are set: the next game over offers no ad and, with coins spent, hides the
            // continue panel.
            MainRoot.Instance.userConfig.neIsAdWatched = true;
            MainRoot.Instance.userConfig.neAreCoinsSpend = true;
            Continue();
        }
        else
        {
            popUp.Open(LeanLocalization.GetTranslationText("NoMoney"));
        }
    }

    // The round plays again from the part the ball was lost in.
    void Continue()
    {
        continuePopup.SetActive(false);
        GameManagers.numberPass = 0;
        GameManagers.instance.countCollisionBots = 0;
        StartCoroutine(StartRound());
    }

    void Home()
    {
        Time.timeScale = 1f;
        Preloader.Instance.LoadNewScene("Menu");
    }

    void SetTexts()
    {
        // neLevel is zero-based: level 0 shows "1".
        levelText.text = (MainRoot.Instance.userConfig.neLevel + 1).ToString();
        partsText.text = MainRoot.Instance.userConfig.nePartsPassed.ToString();
    }

    void SetSoftCurrency()
    {
        softCurrencyText.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }
}
