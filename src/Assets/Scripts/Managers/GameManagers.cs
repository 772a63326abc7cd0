/*
 * Holds a match scene's shared state behind a static instance: tuning values, flags, bot and point
 * lists, and static events. Its Update runs the freeze timer: while Bot.isFreeze is set,
 * freezeTime grows by the frame time, and once it reaches freezeDuration the flag is cleared and
 * UnFreezed is raised for the bots. Awake resets the static freeze state, because static fields
 * keep their values across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManagers : MonoBehaviour
{
    public delegate void BallCollisionWall();
    public delegate void UnFreezedEvent();

    public static GameManagers instance;

    public static int numberPass;
    /// <summary>
    /// Static, so it outlives the scene; Awake zeroes it for each new one.
    /// </summary>
    public static float freezeTime;
    public static BallCollisionWall ballCollisionWall;
    /// <summary>
    /// Raised once per freeze, when the timer reaches freezeDuration.
    /// </summary>
    public static UnFreezedEvent UnFreezed;

    public BallController ball;
    public Camera cam;
    public Transform dynamicObjectContainer;
    public List<Transform> listPoints = new List<Transform>();
    public List<Transform> listPointsHard = new List<Transform>();
    public List<Transform> listPointsVeryHard = new List<Transform>();
    public List<GameObject> listBots = new List<GameObject>();
    public List<string> listNamesBotsForPass = new List<string>();

    public string enemyTeam;
    public float endlessTimeMatch = 90;

    public bool IsStartGame;
    public bool isMoveBall;
    public bool isScrollPlayerController;
    public bool IsEnemyBall;
    public bool IsPlayerGoal;
    public int countCollisionBots;

    public Vector2 lastVelocity;
    public Vector2 lastPassEnemyBot = new Vector2(1, 1);
    public Vector2 headPlayer = new Vector2(0.5f, 1);
    public Vector2 bodyPlayer = new Vector2(0.75f, 1);
    public Vector2 legPlayer = new Vector2(1, 1);
    public Vector2 bottomLegPlayer = new Vector2(1, 0.5f);

    public float ballSpeed = 13;
    public float ballIncreasedSpeed;
    public float goalkeeperSpeed = 3;
    public float goalkeeperEnemySpeed = 3;
    public float enemyBotSpeed = 2;
    public float borderCamPos = 34;
    [SerializeField] private float freezeDuration = 5;

    void Awake()
    {
        instance = this;
        // Without this reset a scene loaded during a freeze would start with every bot frozen.
        Bot.isFreeze = false;
        freezeTime = 0;
    }

    void Update()
    {
        if (!Bot.isFreeze) return;
        // Time.deltaTime is scaled, so the freeze timer stops while the game is paused.
        freezeTime += Time.deltaTime;
        if (freezeTime >= freezeDuration)
        {
            // Reset to zero rather than decreased, so the next freeze always lasts the full
            // duration; with 5 seconds at 60 fps that is about 300 frames.
            freezeTime = 0;
            Bot.isFreeze = false;
            if (UnFreezed != null) UnFreezed();
        }
    }
}
