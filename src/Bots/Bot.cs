/*
 * Abstract base for field bots: it caches the animation, renderer and collider, finds the
 * "PlayerGate" object, and while enabled listens to the freeze, unfreeze and bomb events. The
 * freeze flag is static, so one freeze stops every bot, and GameManagers' timer lifts it. A ball
 * entering a bot's trigger counts a collision and starts that subclass's Pass coroutine;
 * subclasses supply Moving and Pass and may override the hooks.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

public abstract class Bot : MonoBehaviour
{
    /// <summary>
    /// Shared by all bots: any bot's Freeze sets it, and UnFreeze or the GameManagers timer clears
    /// it.
    /// </summary>
    public static bool isFreeze;
    public bool isMoving;

    protected SkeletonAnimation anim;
    protected MeshRenderer rend;
    protected BoxCollider2D coll;
    protected float scaleBot;
    protected GameObject gatePlayer;

    protected void Awake()
    {
        anim = GetComponent<SkeletonAnimation>();
        rend = GetComponent<MeshRenderer>();
        coll = GetComponent<BoxCollider2D>();
        // Abs keeps the stored scale positive for bots mirrored by a negative x scale.
        scaleBot = Mathf.Abs(transform.localScale.x);
    }

    protected void Start()
    {
        // Looked up by name once in Start; null if no active object is named "PlayerGate".
        gatePlayer = GameObject.Find("PlayerGate");
    }

    protected virtual void OnEnable()
    {
        FreezeBuff.freezeBuffCollision += Freeze;
        GameManagers.UnFreezed += UnFreeze;
        Bomb.bombDamage += BombDamage;
    }

    /// <summary>
    /// Leaving the static events here keeps disabled or destroyed bots from being called.
    /// </summary>
    protected virtual void OnDisable()
    {
        FreezeBuff.freezeBuffCollision -= Freeze;
        GameManagers.UnFreezed -= UnFreeze;
        Bomb.bombDamage -= BombDamage;
    }

    protected virtual void Freeze()
    {
        isFreeze = true;
    }

    protected virtual void UnFreeze()
    {
        isFreeze = false;
    }

    protected virtual void BombDamage(GameObject go)
    {
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Frozen bots ignore the ball, and only the "Ball" tag counts, not "BallClone".
        if (!isFreeze && other.CompareTag("Ball"))
        {
            GameManagers.instance.countCollisionBots++;
            StartCoroutine(Pass(other.gameObject));
        }
    }

    protected int levelPass()
    {
        // wcStage 3 gives 0, wcStage 5 gives 2, and stages below 3 give negative values.
        return MainRoot.Instance.userConfig.wcStage - 3;
    }

    protected void LookRotation2D(Transform target, float offset, Vector2 start, Vector2 end)
    {
        // Example: a direction of (0, 1) gives 90 degrees; offset is then added as a turn about
        // the z axis.
        Vector2 direction = end - start;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        target.rotation = Quaternion.AngleAxis(angle + offset, Vector3.forward);
    }

    protected abstract void Moving();

    protected abstract IEnumerator Pass(GameObject obj);
}
