/*
 * Runs one zombie-wave match: on start it applies the saved sound and music tints, loads the wave
 * list and plays a camera cutscene whose tween and coroutine callbacks chain through two text
 * prompts into gameplay, either a wave banner or a first-run tutorial. Zombie packs and buffs are
 * spawned by two coroutines per wave, and ZombieDied, reached through the static zombieDied event,
 * counts deaths against a total taken from the pack prefabs and moves to the next wave when that
 * total or the field runs out. Pause and resume toggle Time.timeScale, and resume plays a realtime
 * countdown before time runs again. GameOver stops every coroutine, plays a defeat banner and then
 * opens the end-match UI. The public statics speedScale and cutScene carry the current speed
 * factor and whether gameplay has started.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ZMManager : MonoBehaviour
{
    /// <summary>
    /// Confirmation dialog used by Home and closed by Escape while the pause panel is open.
    /// </summary>
    [SerializeField] private PopUpUI popUp;
    /// <summary>
    /// SpawnBuff maps weighted slots 0 bomb, 1 freeze, 2 speed and 3 multiplier onto these indices,
    /// so the order of this list matters whenever any weight is non-zero.
    /// </summary>
    [SerializeField] private List<GameObject> buffPrefabs;
    [SerializeField] private TextMeshProUGUI waveText;
    /// <summary>
    /// Parent of every spawned zombie pack; ZombieDied treats the wave as cleared when no pack
    /// under it has children left.
    /// </summary>
    [SerializeField] private GameObject enemyContainer;
    /// <summary>
    /// Parent of spawned buffs; its child count lowers how many buffs a new wave spawns, and its
    /// child positions are taken out of the refilled free points.
    /// </summary>
    [SerializeField] private GameObject buffContainer;
    [SerializeField] private TextMeshProUGUI cutsceneText;

    //Timer
    [SerializeField] private TextMeshProUGUI timerText1;
    /// <summary>
    /// TimerDT shows timerText3 first, then timerText2, then timerText1, whose fade-out ends the
    /// countdown.
    /// </summary>
    [SerializeField] private TextMeshProUGUI timerText2;
    [SerializeField] private TextMeshProUGUI timerText3;
    [SerializeField] private Button pauseBtn;
    /// <summary>
    /// Whether this panel is active decides what Escape does in HardWare.
    /// </summary>
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private Button resumeBtn;
    [SerializeField] private Button homeBtn;
    [SerializeField] private Button soundBtn;
    [SerializeField] private Button musicBtn;
    [SerializeField] private TextMeshProUGUI softCurrency;
    /// <summary>
    /// While its end-match panel is active, Escape leaves for the menu instead of pausing.
    /// </summary>
    [SerializeField] private ZMEndMatchUI endMatch;
    [SerializeField] private PeopleIdleController peopleController;
    [SerializeField] private ZombieDetector zombieDetector;

    [SerializeField] private SkeletonGraphic tutorialAnimation;
    [SerializeField] private Button tutorialOkBTN;
    [SerializeField] private GameObject tutorialTextObject;

    /// <summary>
    /// Wave definitions from the XML service; ZombieDied indexes it directly up to 50, so it needs
    /// at least 51 entries.
    /// </summary>
    private List<ZombieWave> waves;
    /// <summary>
    /// Wave in progress, read by SpawnWave, SpawnBuffs and SpawnBuff and replaced when a wave is
    /// cleared.
    /// </summary>
    private ZombieWave currentWave;

    /// <summary>
    /// Static events subscribed in OnEnable, so a call to ZMManager.gameOver or zombieDied reaches
    /// whichever instance is enabled.
    /// </summary>
    public static GameOverEvent gameOver;
    public static ZombieDiedEvent zombieDied;
    /// <summary>
    /// Starts at 0 for a first-run player and at 1 otherwise; it is also the value sent to
    /// analytics and the leaderboard.
    /// </summary>
    public int currentWaveIndex;
    /// <summary>
    /// Sum of child counts of the current wave's pack prefabs, set before any pack spawns and
    /// lowered by one per death.
    /// </summary>
    public static int totalWaveZombies;

    public bool neIsAdWatched;
    public bool neAreCoinsSpend;

    /// <summary>
    /// False during wave banners, pause and after game over; Escape only pauses while it is true.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// Fixed grid of every buff point; freeBuffPoints holds the ones not yet used and is refilled
    /// when it runs empty.
    /// </summary>
    private List<Vector3> buffPoints;
    private List<Vector3> freeBuffPoints;
    /// <summary>
    /// Wave index at the last freeze hit, so UnFreeze only plays the defrost sound if that wave is
    /// still running.
    /// </summary>
    private int freezeWaveIndex;
    /// <summary>
    /// Handles kept so ZombieDied can stop the previous wave's spawners before starting the next.
    /// </summary>
    private Coroutine spawnWave;
    private Coroutine spawnBuffs;
    public CameraController cameraController;

    /// <summary>
    /// True until the ball is started, either in the RoundStart callback or in EndTutorial.
    /// </summary>
    public static bool cutScene = true;

    public delegate void GameOverEvent();
    public delegate void ZombieDiedEvent();

    /// <summary>
    /// Order matters here: the wave index is chosen before waves is loaded and indexed, and
    /// StartCutscene starts spawning while the cutscene is still playing.
    /// </summary>
    private void Start()
    {
        // Full alpha marks the setting as on and half alpha as off, the same convention as
        // SetEnableSound and SetEnableMusic.
        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }

        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }

        // An interstitial is shown only when the analytics ads rate is above 1; Restart and Home
        // use the same check.
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallShowInterstitial();
        }

        // Zeroed here and raised to 0.5 straight away by StartCutscene, then to 1 when gameplay
        // begins.
        speedScale = 0;
        currentWaveIndex = MainRoot.Instance.userConfig.isCompleteZombieTutorial ? 1 : 0;
        SetSoftCurrency();
        InitBuffPoints();
        waves = ServiceXML.Instance.GetZombieWaves();
        // The modulo keeps the start index inside the list; with 60 waves, index 1 gives waves[1].
        currentWave = waves[currentWaveIndex % waves.Count];
        // Time.timeScale is global, and Pause and Restart in this class set it to 0, so it is
        // reset to 1 here.
        Time.timeScale = 1;
        waveText.text = currentWaveIndex.ToString();
        StartCutscene();
        peopleController.PeopleStart();
        cutScene = true;
        // Hidden until gameplay starts, so Escape cannot pause during the cutscene.
        pauseBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// The camera starts at y 32, near the y 33 spawn point of the packs, waits 3.5 s, tweens to y
    /// -30 over 3 s, then shows the first prompt and hands over to GoToCenter.
    /// </summary>
    private void StartCutscene()
    {
        speedScale = 0.5f;
        // The camera controller stays off for the whole cutscene and is turned back on in
        // StartGameplay.
        cameraController.enabled = false;
        Camera.main.transform.position = new Vector3(0, 32, -10);
        // SetSwitchCam is set true while a tween moves the camera and false when it stops;
        // GoToCenter follows the same pattern.
        Camera.main.transform.DOLocalMoveY(-30, 3f).OnStart(()=>cameraController.SetSwitchCam(true)).SetDelay(3.5f)
            .OnComplete(() =>
            {
                StartCoroutine(AnimateTextInstructions(LeanLocalization.GetTranslationText("Save your fans"),
                    GoToCenter));

                cameraController.SetSwitchCam(false);
            });
        
        // The first wave's spawner starts at once, so RoundStart(true) must not start it a second
        // time.
        spawnWave = StartCoroutine(SpawnWave());
    }

    /// <summary>
    /// Second cutscene stage: moves the camera to y 0 over 1 s, shows the second prompt, then calls
    /// StartGameplay.
    /// </summary>
    private void GoToCenter()
    {
        cameraController.SetSwitchCam(true);
        
        Camera.main.transform.DOLocalMoveY(0f, 1).OnComplete(() =>
        {
            StartCoroutine(AnimateTextInstructions(LeanLocalization.GetTranslationText("Stop the zombies"),
                StartGameplay));
            cameraController.SetSwitchCam(false);
        });
    }

    /// <summary>
    /// A returning player goes to RoundStart(true), which only sets the speed because spawning is
    /// already running; a first-run player sees the wave 0 banner, then the tutorial, and
    /// EndTutorial starts the ball.
    /// </summary>
    private void StartGameplay()
    {
        if (MainRoot.Instance.userConfig.isCompleteZombieTutorial)
        {
            StartCoroutine(RoundStart(true));
        }
        else
        {
            StartCoroutine(TextWaveAnimation(LeanLocalization.GetTranslationText("Wave") + " " + currentWaveIndex,
                () => { StartCoroutine(ZombieTutorial()); }));
        }

        cameraController.enabled = true;
    }

    /// <summary>
    /// Sets the game mode in Awake so it is already set when any Start runs.
    /// </summary>
    private void Awake()
    {
        MainRoot.Instance.gameMode = GAMEMODE.ZOMBIE;
    }

    /// <summary>
    /// init is true only from StartGameplay, where SpawnWave is already running; restarts pass
    /// false so a fresh SpawnWave begins once the banner ends.
    /// </summary>
    private IEnumerator RoundStart(bool init = false)
    {
        Time.timeScale = 1;
        peopleController.PeopleStart();
        // Realtime wait, so this delay still passes if Restart has just set timeScale to 0.
        yield return new WaitForSecondsRealtime(0.5f);

        GameManagers.instance.isScrollPlayerController = true;
        StartCoroutine(TextWaveAnimation(LeanLocalization.GetTranslationText("Wave") + " " + currentWaveIndex, () =>
        {
            // This ball start sequence is repeated in EndTutorial; keep the two the same when
            // changing either.
            GameManagers.instance.ball.GetComponent<Animator>().enabled = true;
            GameManagers.instance.ball.GetComponent<BallController>().StartAnimation();
            GameManagers.instance.ball.AddVelocity(0);
            GameManagers.instance.ball.IsKinematic(false);
            GameManagers.instance.ball.EnableCollider(true);
            GameManagers.instance.IsStartGame = true;
            GameManagers.instance.isMoveBall = true;
            GameManagers.instance.isScrollPlayerController = true;
            GameManagers.instance.isMoveBall = true;
            GameManagers.instance.ball.namePlayer = string.Empty;
            cutScene = false;
            pauseBtn.gameObject.SetActive(true);

            // speedScale is only set to 1 on the init path; restarts keep their current value,
            // which Restart itself sets to 1.
            if (!init)
            {
                spawnWave = StartCoroutine(SpawnWave());
            }
            else
            {
                speedScale = 1;
            }
        }));
    }

    /// <summary>
    /// Builds 7 columns by 49 rows, 343 points 1.5 apart; the loop variable y drives the X
    /// coordinate, so X spans -4.5 to 4.5 and Y spans -36 to 36.
    /// </summary>
    private void InitBuffPoints()
    {
        buffPoints = new List<Vector3>();
        freeBuffPoints = new List<Vector3>();
        for (float y = 0; y < 7; y++)
        {
            for (float x = 0; x < 49; x++)
            {
                Vector3 point = new Vector3(-4.5f + 1.5f * y, -36f + 1.5f * x, 0);
                buffPoints.Add(point);
            }
        }

        freeBuffPoints.AddRange(buffPoints);
    }

    /// <summary>
    /// Static events keep a reference to this object, so each += here has a matching -= in
    /// OnDisable.
    /// </summary>
    private void OnEnable()
    {
        gameOver += GameOver;
        zombieDied += ZombieDied;
        UserConfig.OnSoftCurrencyAmountChanged += SetSoftCurrency;
        GameManagers.UnFreezed += UnFreeze;
        FreezeBuff.freezeBuffCollision += Freeze;

        pauseBtn.onClick.AddListener(Pause);
        resumeBtn.onClick.AddListener(Resume);
        homeBtn.onClick.AddListener(Home);
        soundBtn.onClick.AddListener(SetEnableSound);
        musicBtn.onClick.AddListener(SetEnableMusic);
        tutorialOkBTN.onClick.AddListener(EndTutorial);
    }

    private void OnDisable()
    {
        gameOver -= GameOver;
        zombieDied -= ZombieDied;
        UserConfig.OnSoftCurrencyAmountChanged -= SetSoftCurrency;
        GameManagers.UnFreezed -= UnFreeze;
        FreezeBuff.freezeBuffCollision -= Freeze;

        // RemoveAllListeners clears every listener added from code on these buttons, not only the
        // ones added in OnEnable.
        pauseBtn.onClick.RemoveAllListeners();
        resumeBtn.onClick.RemoveAllListeners();
        homeBtn.onClick.RemoveAllListeners();
        soundBtn.onClick.RemoveAllListeners();
        musicBtn.onClick.RemoveAllListeners();
        tutorialOkBTN.onClick.RemoveAllListeners();
    }

    private void Update()
    {
        // Escape is also the Android back button, handled in HardWare.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HardWare();
        }
    }

    /// <summary>
    /// With the end-match panel open, Escape leaves for the menu; otherwise it closes the popup or
    /// resumes while paused, or pauses during active play.
    /// </summary>
    private void HardWare()
    {
        if (!endMatch.endMatchPanel.activeSelf)
        {
            if (pausePanel.activeSelf)
            {
                if (!popUp.IsOpen())
                {
                    Resume();
                }
                else
                {
                    popUp.No();
                }
            }
            else if (pauseBtn.gameObject.activeSelf && isPlaying)
            {
                Pause();
            }
        }
        else
        {
            // timeScale is restored before loading because it carries over into the next scene.
            Time.timeScale = 1;
            Preloader.Instance.LoadNewScene("Menu", 3);

            ServiceFirebaseAnalytics.Instance.LogQuitZM(currentWaveIndex);
            ServiceGameAnalytics.Instance.LogQuitZM(currentWaveIndex);
        }
    }

    /// <summary>
    /// Starts the buff spawner, then sums every pack's child count before spawning, so deaths
    /// during the wave count against the full total.
    /// </summary>
    private IEnumerator SpawnWave()
    {
        spawnBuffs = StartCoroutine(SpawnBuffs());
        totalWaveZombies = 0;
        foreach (var pack in currentWave.zombiePacks)
        {
            totalWaveZombies += ServiceResources.Load<GameObject>("Prefabs/ZombiePacks/" + pack.packPrefabName)
                .transform.childCount;
        }

        foreach (var pack in currentWave.zombiePacks)
        {
            // WaitForSeconds uses scaled time, so pausing with timeScale 0 also holds back the
            // next pack.
            yield return new WaitForSeconds(pack.delay);
            // While Bot.isFreeze is set, the next pack is held and the flag is polled every 0.5 s.
            while (Bot.isFreeze)
            {
                yield return new WaitForSeconds(0.5f);
            }

            Instantiate(ServiceResources.Load<GameObject>("Prefabs/ZombiePacks/" + pack.packPrefabName),
                new Vector2(0, 33), Quaternion.identity, enemyContainer.transform);
            AkSoundEngine.PostEvent("ZombieDigOut", this.gameObject);
        }
    }

    /// <summary>
    /// The count is fixed once: with buffCount 5 and 2 buffs still on the field, 3 are spawned, one
    /// every buffCooldown seconds; zero or less spawns none.
    /// </summary>
    private IEnumerator SpawnBuffs()
    {
        for (int i = 0, count = currentWave.buffCount - buffContainer.transform.childCount; i < count; i++)
        {
            yield return new WaitForSeconds(currentWave.buffCooldown);
            SpawnBuff();
        }
    }

    private void SpawnBuff()
    {
        // On refill, List.Remove compares with Vector3.Equals, so only buffs still at their exact
        // spawn point are left out.
        if (freeBuffPoints.Count == 0)
        {
            freeBuffPoints.AddRange(buffPoints);
            foreach (Transform buff in buffContainer.transform)
                freeBuffPoints.Remove(buff.position);
        }

        // Random.Range with int bounds excludes the upper bound, so any free point can be picked,
        // and it is then marked used.
        var point = freeBuffPoints[Random.Range(0, freeBuffPoints.Count)];
        freeBuffPoints.Remove(point);
        // Weighted pick: bomb 2, freeze 1, speed 3, multiplier 4 gives sum 10; a roll of 0-1 is
        // bomb, 2 is freeze, 3-5 is speed and 6-9 is multiplier.
        int sum = currentWave.bombWeight + currentWave.freezeWeight + currentWave.speedWeight +
                  currentWave.multiplierWeight;
        int weightRandom = Random.Range(0, sum);
        int sector = currentWave.bombWeight;
        int index = 0;
        if (weightRandom < sector)
        {
            index = 0;
        }
        else if (weightRandom < (sector += currentWave.freezeWeight))
        {
            index = 1;
        }
        else if (weightRandom < (sector += currentWave.speedWeight))
        {
            index = 2;
        }
        else if (weightRandom < (sector += currentWave.multiplierWeight))
        {
            index = 3;
        }

        // With every weight at zero, Random.Range(0, 0) returns 0 and index stays 0, so a uniform
        // pick over the whole prefab list is used instead.
        if (sum > 0)
        {
            Instantiate(buffPrefabs[index], point, Quaternion.identity, buffContainer.transform);
        }
        else
        {
            Instantiate(buffPrefabs[Random.Range(0, buffPrefabs.Count)], point, Quaternion.identity,
                buffContainer.transform);
        }
    }

    private void Freeze()
    {
        freezeWaveIndex = currentWaveIndex;
    }

    /// <summary>
    /// The defrost sound plays only if zombies remain and the freeze began in this same wave.
    /// </summary>
    private void UnFreeze()
    {
        if (totalWaveZombies > 0 && currentWaveIndex == freezeWaveIndex)
        {
            AkSoundEngine.PostEvent("Play_FreezeDefrost", gameObject);
        }
    }

    /// <summary>
    /// Freezes play and the ball, pans the camera down, logs the defeat and reports the wave to the
    /// leaderboard only after wave 0.
    /// </summary>
    public void GameOver()
    {
        isPlaying = false;
        GameManagers.instance.IsStartGame = false;
        GameManagers.instance.isMoveBall = false;
        GameManagers.instance.isScrollPlayerController = false;
        GameManagers.instance.ball.StopAnimation();
        GameManagers.instance.ball.StopVelocityBall();
        cameraController.enabled = false;
        Camera.main.transform.DOLocalMoveY(-30, 1f);
        // This must run before the defeat banner starts, otherwise the banner coroutine would be
        // stopped too; it also stops both spawners and any banner still running.
        StopAllCoroutines();
        StartCoroutine(TextAnimation(LeanLocalization.GetTranslationText("Defeat")));
        peopleController.GameOver();
        ServiceFirebaseAnalytics.Instance.LogDefeatZM(currentWaveIndex);
        ServiceGameAnalytics.Instance.LogDefeatZM(currentWaveIndex);
        if (currentWaveIndex > 0)
        {
            ServiceGooglePlay.Instance.ReportScoreLeaderboard("YOUR_LEADERBOARD_ID", currentWaveIndex);
        }

        AkSoundEngine.PostEvent("ZombieDefeat", this.gameObject);
    }

    /// <summary>
    /// Uses scaled-time waits: the prompt shows after 0.1 s, stays for 1 s, then the callback
    /// continues the cutscene chain.
    /// </summary>
    IEnumerator AnimateTextInstructions(string text, System.Action callback = null)
    {
        backgroundCutscene.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        cutsceneText.text = text;
        cutsceneText.gameObject.SetActive(true);
        cutsceneText.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 10, 1);
        yield return new WaitForSeconds(1f);
        cutsceneText.gameObject.SetActive(false);
        backgroundCutscene.SetActive(false);
        callback?.Invoke();
    }

    [SerializeField] private GameObject backgroundVictory;
    [SerializeField] private GameObject backgroundCutscene;

    /// <summary>
    /// The enemy container also counts as cleared when it has no children at all.
    /// </summary>
    public void ZombieDied()
    {
        peopleController.RaycastZombies();
        zombieDetector.RaycastZombies();
        totalWaveZombies--;
        bool allChildrenNotHaveChilds = true;

        foreach (Transform child in enemyContainer.transform)
        {
            if (child.childCount > 0)
            {
                allChildrenNotHaveChilds = false;
            }
        }

        // Either condition clears the wave, so a death that empties every pack advances even if
        // the count is still above zero.
        if (totalWaveZombies <= 0 || allChildrenNotHaveChilds)
        {
            currentWaveIndex++;
            // Up to 50 the index maps straight through; after that it cycles through 40-49, for
            // example 51 to 41, 59 to 49 and 60 to 40.
            currentWave = waves[(currentWaveIndex <= 50) ? currentWaveIndex : 40 + (currentWaveIndex % 10)];

            waveText.text = currentWaveIndex.ToString();

            // Speed rises at waves 51, 61, 71 and so on, once each time the cycle restarts.
            if (currentWaveIndex > 50 && currentWaveIndex % 10 == 1)
            {
                CalculateSpeedScale();
            }

            // Destroy is deferred to the end of the frame, so leftover packs go away before the
            // next wave's packs spawn after their delays.
            foreach (Transform child in enemyContainer.transform)
            {
                Destroy(child.gameObject);
            }

            // SpawnWave starts a new buff coroutine, so the old one is stopped first; buffs
            // already on the field stay and lower the new wave's buff count.
            StopCoroutine(spawnWave);
            StopCoroutine(spawnBuffs);
            spawnWave = StartCoroutine(SpawnWave());

            // The banner sets isPlaying false while it shows, so Escape cannot pause during it.
            StartCoroutine(TextWaveAnimation(LeanLocalization.GetTranslationText("Wave") + " " + currentWaveIndex,
                null));
        }
    }

    /// <summary>
    /// Keeps the current wave and speed, clears the field and replays that wave through
    /// RoundStart(false); softCur only picks which analytics event is logged.
    /// </summary>
    public void RestartAfterAds(bool softCur)
    {
        foreach (Transform child in enemyContainer.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in buffContainer.transform)
        {
            Destroy(child.gameObject);
        }

        StartCoroutine(RoundStart());
        if (softCur)
        {
            ServiceFirebaseAnalytics.Instance.LogZMSoftCurrencyRematch();
            ServiceGameAnalytics.Instance.LogZMSoftCurrencyRematch();
        }
        else
        {
            ServiceFirebaseAnalytics.Instance.LogRewardedAdsWatched("continue_zm");
            ServiceGameAnalytics.Instance.LogRewardedAdsWatched("continue_zm");
        }
    }

    /// <summary>
    /// Resets to wave 1, speed 1 and increment 0.25; RoundStart runs up to its first yield within
    /// this call, so its timeScale of 1 replaces the 0 set here straight away.
    /// </summary>
    public void Restart()
    {
        foreach (Transform child in enemyContainer.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in buffContainer.transform)
        {
            Destroy(child.gameObject);
        }

        currentWaveIndex = 1;
        speedScale = 1;
        speedIncrement = 0.25f;
        SetSoftCurrency();
        waves = ServiceXML.Instance.GetZombieWaves();
        currentWave = waves[currentWaveIndex % waves.Count];
        Time.timeScale = 0;
        waveText.text = currentWaveIndex.ToString();
        StartCoroutine(RoundStart());
        ServiceFirebaseAnalytics.Instance.LogZMRematch();
        ServiceGameAnalytics.Instance.LogZMRematch();
        
        if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallShowInterstitial();
        }
    }

    /// <summary>
    /// Three layered copies of the defeat title, staggered in TextAnimation; TextWaveAnimation uses
    /// only title0.
    /// </summary>
    [SerializeField] private TextMeshProUGUI title0;
    [SerializeField] private TextMeshProUGUI title1;
    [SerializeField] private TextMeshProUGUI title2;

    /// <summary>
    /// All tweens use SetUpdate(true) and all waits are realtime, so the defeat banner plays in
    /// full even with timeScale at 0.
    /// </summary>
    private IEnumerator TextAnimation(string title)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        backgroundVictory.SetActive(true);
        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title0.DOColor(new Color32(255, 255, 255, 153), 0.25f).SetUpdate(true);
            title2.gameObject.SetActive(true);
            title2.text = title;
            title2.DOColor(new Color32(255, 255, 255, 255), 0.16f).SetUpdate(true);
            title2.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.16f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                title2.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
                title2.DOColor(new Color32(255, 255, 255, 76), 0.25f).SetUpdate(true);
            }).SetUpdate(true);
        }).SetUpdate(true);

        // title1 starts 0.33 s after title0, while title2 starts from title0's completion
        // callback, so the copies stack with different final alphas.
        yield return new WaitForSecondsRealtime(0.33f);
        title1.gameObject.SetActive(true);
        title1.text = title;
        title1.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title1.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            title1.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title1.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        }).SetUpdate(true);

        yield return new WaitForSecondsRealtime(2f);
        // Reset to half scale and full transparency so the next banner's scale-up and fade-in
        // start from the same state.
        title0.transform.localScale = new Vector2(0.5f, 0.5f);
        title1.transform.localScale = new Vector2(0.5f, 0.5f);
        title2.transform.localScale = new Vector2(0.5f, 0.5f);
        title0.color = new Color(1, 1, 1, 0);
        title1.color = new Color(1, 1, 1, 0);
        title2.color = new Color(1, 1, 1, 0);
        backgroundVictory.SetActive(false);
        softCurrency.transform.parent.gameObject.SetActive(true);
        // Opens end-match only after the banner's 2.83 s of realtime waits.
        endMatch.OpenEndMatch();
        GameManagers.instance.ball.transform.position = Vector3.zero;
        cameraController.enabled = true;
    }

    public ZMCameraController zmCameraController;

    /// <summary>
    /// Shows one title for about 2.33 s realtime, runs the action, then sets isPlaying true; during
    /// the banner Escape cannot pause.
    /// </summary>
    private IEnumerator TextWaveAnimation(string title, System.Action action = null)
    {
        AkSoundEngine.PostEvent("ZombieWave", this.gameObject);
        isPlaying = false;
        backgroundVictory.SetActive(true);
        title0.gameObject.SetActive(true);
        title0.DOColor(new Color32(255, 255, 255, 255), 0.17f).SetUpdate(true);
        title0.text = title;
        title0.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            title0.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
            title0.DOColor(new Color32(255, 255, 255, 255), 0.25f).SetUpdate(true);
        }).SetUpdate(true);

        yield return new WaitForSecondsRealtime(0.33f);
        yield return new WaitForSecondsRealtime(2f);
        title0.transform.localScale = new Vector2(0.5f, 0.5f);
        title0.color = new Color(1, 1, 1, 0);
        backgroundVictory.SetActive(false);
        softCurrency.transform.parent.gameObject.SetActive(true);
        action?.Invoke();
        isPlaying = true;
    }

    /// <summary>
    /// 0 at load, 0.5 during the cutscene and tutorial setup, 1 once play begins, and higher after
    /// wave 50.
    /// </summary>
    public static float speedScale = 0;
    private float speedIncrement = 0.25f;

    /// <summary>
    /// Each step adds half of the last one: 1 becomes 1.25, then 1.375, then 1.4375, approaching
    /// but never reaching 1.5.
    /// </summary>
    private void CalculateSpeedScale()
    {
        speedScale += speedIncrement;
        speedIncrement /= 2;
    }

    /// <summary>
    /// timeScale 0 stops scaled waits in SpawnWave and SpawnBuffs until the countdown ends.
    /// </summary>
    private void Pause()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        isPlaying = false;
        pausePanel.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        Time.timeScale = 0;
        zombieDetector.notification.SetActive(false);
    }

    /// <summary>
    /// The panel hides at once, but time stays frozen until the countdown in TimerDT finishes.
    /// </summary>
    private void Resume()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        pausePanel.SetActive(false);
        StartCoroutine(ResumeGame());
        zombieDetector.RaycastZombies();
    }

    /// <summary>
    /// isPlaying is true during the countdown, but TimerDT hides the pause button, so HardWare
    /// cannot pause again until it ends.
    /// </summary>
    private IEnumerator ResumeGame()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        AkSoundEngine.PostEvent("ZombieCountdown", this.gameObject);
        isPlaying = true;
        StartCoroutine(TimerDT(() => { Time.timeScale = 1; }));
    }


    /// <summary>
    /// Digits start 0.46 s and then 0.37 s apart in realtime; each fades in over 0.17 s, holds 0.25
    /// s and fades out over 0.08 s, and the last fade-out hides all three, shows the pause button
    /// and runs action.
    /// </summary>
    private IEnumerator TimerDT(System.Action action)
    {
        pauseBtn.gameObject.SetActive(false);
        timerText3.gameObject.SetActive(true);
        timerText3.transform.localScale = Vector3.one * 0.5f;
        timerText3.alpha = 0;
        // SetUpdate(true) lets these sequences run while timeScale is 0.
        Sequence seq3Scale = DOTween.Sequence().SetUpdate(true);
        seq3Scale.Append(timerText3.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq3Scale.Append(timerText3.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seq3Alpha = DOTween.Sequence().SetUpdate(true);
        seq3Alpha.Append(timerText3.DOFade(1, 0.17f));
        seq3Alpha.AppendInterval(0.25f);
        seq3Alpha.Append(timerText3.DOFade(0, 0.08f));
        yield return new WaitForSecondsRealtime(0.33f + 0.13f);

        timerText2.gameObject.SetActive(true);
        timerText2.transform.localScale = Vector3.one * 0.5f;
        timerText2.alpha = 0;
        Sequence seq2Scale = DOTween.Sequence().SetUpdate(true);
        seq2Scale.Append(timerText2.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seq2Scale.Append(timerText2.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seq2Alpha = DOTween.Sequence().SetUpdate(true);
        seq2Alpha.Append(timerText2.DOFade(1, 0.17f));
        seq2Alpha.AppendInterval(0.25f);
        seq2Alpha.Append(timerText2.DOFade(0, 0.08f));
        yield return new WaitForSecondsRealtime(0.33f + 0.04f);

        timerText1.gameObject.SetActive(true);
        timerText1.transform.localScale = Vector3.one * 0.5f;
        timerText1.alpha = 0;
        Sequence seqScale = DOTween.Sequence().SetUpdate(true);
        seqScale.Append(timerText1.transform.DOScale(1.2f, 0.25f)).SetEase(Ease.OutCubic);
        seqScale.Append(timerText1.transform.DOScale(1, 0.25f)).SetEase(Ease.InCubic);
        Sequence seqAlpha = DOTween.Sequence().SetUpdate(true);
        seqAlpha.Append(timerText1.DOFade(1, 0.17f));
        seqAlpha.AppendInterval(0.25f);
        seqAlpha.Append(timerText1.DOFade(0, 0.08f)).AppendCallback(() =>
        {
            timerText1.gameObject.SetActive(false);
            timerText2.gameObject.SetActive(false);
            timerText3.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
            action?.Invoke();
        });
    }

    /// <summary>
    /// Nothing happens until the player confirms; on confirm timeScale is restored before loading
    /// the menu, because it is global.
    /// </summary>
    private void Home()
    {
        popUp.OpenQuestion(LeanLocalization.GetTranslationText("Progress lost"), () =>
        {
            Time.timeScale = 1;
            Preloader.Instance.LoadNewScene("Menu", 3);

            ServiceFirebaseAnalytics.Instance.LogQuitZM(currentWaveIndex);
            ServiceGameAnalytics.Instance.LogQuitZM(currentWaveIndex);
            
            if (ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
            {
                ServiceIronSource.Instance.CallShowInterstitial();
            }
        }, null);
    }

    /// <summary>
    /// Flips the saved flag, updates the tint and posts the matching start or stop event; the click
    /// sound is posted before the flip.
    /// </summary>
    private void SetEnableSound()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.isSound = !MainRoot.Instance.userConfig.isSound;

        if (MainRoot.Instance.userConfig.isSound)
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlaySFX", this.gameObject);
        }
        else
        {
            soundBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopSFX", this.gameObject);
        }

        Debug.Log("SOUND " + MainRoot.Instance.userConfig.isSound);
    }

    private void SetEnableMusic()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);
        MainRoot.Instance.userConfig.isMusic = !MainRoot.Instance.userConfig.isMusic;

        if (MainRoot.Instance.userConfig.isMusic)
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            AkSoundEngine.PostEvent("PlayMusic", this.gameObject);
        }
        else
        {
            musicBtn.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            AkSoundEngine.PostEvent("StopMusic", this.gameObject);
        }

        Debug.Log("MUSIC " + MainRoot.Instance.userConfig.isMusic);
    }

    /// <summary>
    /// Also subscribed to the currency change event in OnEnable, so the label follows the saved
    /// amount.
    /// </summary>
    private void SetSoftCurrency()
    {
        softCurrency.text = MainRoot.Instance.userConfig.softCurrency.ToString();
    }

    /// <summary>
    /// speedScale is held at 0 during the tutorial; the text appears after 0.5 s and the OK button
    /// after 4 more seconds of scaled time.
    /// </summary>
    IEnumerator ZombieTutorial()
    {
        speedScale = 0;

        backgroundCutscene.gameObject.SetActive(true);
        tutorialAnimation.gameObject.SetActive(true);
        tutorialTextObject.SetActive(false);
        tutorialAnimation.AnimationState.SetAnimation(0, "Score Goa Zombie", true);

        yield return new WaitForSeconds(0.5f);

        tutorialTextObject.SetActive(true);
        tutorialTextObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.17f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            tutorialTextObject.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
        }).SetUpdate(true);

        yield return new WaitForSeconds(4f);
        tutorialOkBTN.gameObject.SetActive(true);
    }


    /// <summary>
    /// Marks the tutorial done so the next Start begins at wave 1 and skips it; spawning is already
    /// running from StartCutscene, so only the ball and speed are started here.
    /// </summary>
    private void EndTutorial()
    {
        backgroundCutscene.gameObject.SetActive(false);
        tutorialOkBTN.gameObject.SetActive(false);
        tutorialAnimation.gameObject.SetActive(false);
        MainRoot.Instance.userConfig.isCompleteZombieTutorial = true;

        speedScale = 1f;
        GameManagers.instance.isScrollPlayerController = true;
        GameManagers.instance.ball.GetComponent<Animator>().enabled = true;
        GameManagers.instance.ball.GetComponent<BallController>().StartAnimation();
        GameManagers.instance.ball.AddVelocity(0);
        GameManagers.instance.ball.IsKinematic(false);
        GameManagers.instance.ball.EnableCollider(true);
        GameManagers.instance.IsStartGame = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.isScrollPlayerController = true;
        GameManagers.instance.isMoveBall = true;
        GameManagers.instance.ball.namePlayer = string.Empty;
        cutScene = false;
        pauseBtn.gameObject.SetActive(true);
        speedScale = 1f;
    }
}
