/*
 * Drives a zombie enemy that walks down the screen, takes hits from balls and deflects normal
 * balls back. Awake plays an appearance animation with movement paused and the collider off; the
 * animation's completion, or a 1.3s coroutine, turns the collider on. Update moves the zombie only
 * while the ball moves or a cut scene runs, swaps walk and idle animations and sets its draw order
 * from its height. Trigger contacts route through TakeDamage, which chooses hurt or defeat
 * animations by skin and remaining life and destroys the object after death. Freeze and UnFreeze
 * pause and restore movement through speedScale and resize the collider.
 */
using System.Collections;

using UnityEngine;
using Spine.Unity;
using Spine;
public class EnemyMoveZombie : Bot
{
    public enum Type { standart, strong, fast }

    private SkeletonAnimation freezeBuffAnim;
    private bool isFreezed;
    public float speed = 1;
    public float speedScale = 1;
    /// <summary>
    /// Remaining hits. A value of 2 selects the "Box" animations, and Kaiju skins use 4 down to 1
    /// to choose their stage animations.
    /// </summary>
    public int life;
    public string skin;

    [HideInInspector] public Type type;
    private Collider2D colliderZombie;
    private MeshRenderer freezeMesh;
    /// <summary>
    /// Set while the idle animation is showing, so walk and idle animations are set only when the
    /// state changes rather than every frame.
    /// </summary>
    private bool idle;
    /// <summary>
    /// Blocks repeat damage from a speed-up ball until a trigger exit clears it.
    /// </summary>
    private bool speedUpBallEntered;
    /// <summary>
    /// The most recent ball to hit; while it is set, balls tagged "BallClone" are ignored.
    /// </summary>
    private Transform lastBall;
    private bool dead;

    private void Awake()
    {
        // Holds the zombie in place during the appearance animation; the completion handler
        // restores it to 1 unless a freeze began meanwhile.
        speedScale = 0;
        base.Awake();
        Start();
        colliderZombie = GetComponent<Collider2D>();
        colliderZombie.enabled = false;
        freezeBuffAnim = transform.Find("FreezeBuff").GetComponent<SkeletonAnimation>();
        freezeMesh = freezeBuffAnim.gameObject.GetComponent<MeshRenderer>();
        isMoving = false;
        ZombieSkin.ChangeZombieSkin(skin, anim);
        StartCoroutine(EnableCollider());
        anim.state.SetAnimation(0, life == 2 ? "ZombieAppearanceBox": "ZombieAppearance", false).Complete += a => 
            {
                // Speeds above 2 use the run animation, otherwise the walk, in its box form when
                // life is 2.
                anim.state.SetAnimation(0, speed > 2 ? "ZombieRun" : life == 2 ? "ZombieWalkBox" : "ZombieWalk", true);
                if (!isFreezed)
                    speedScale = 1;
                colliderZombie.enabled = true;
            };
    }

    void Update()
    {
        if ((GameManagers.instance.isMoveBall || ZMManager.cutScene))
        {
            if (idle && !dead)
            {
                // For a Kaiju below full life the walk stage is 4 - life, so life 3 plays
                // "KaijuWalk1".
                anim.state.SetAnimation(0, skin == "KaijuZombie" && life < 4 ? "KaijuWalk" + (4 - life) : speed > 2 ? "ZombieRun" : life == 2 ? "ZombieWalkBox" : "ZombieWalk", true);
                if (!isFreezed)
                    speedScale = 1;
            }
            idle = false;
            // Moves down by speed, this zombie's speedScale and the global ZMManager.speedScale;
            // any of them at 0 stops it.
            transform.Translate(Vector2.down * Time.deltaTime * speed * speedScale * ZMManager.speedScale);
        }
        else if (!idle)
        {
            idle = true;
            anim.state.SetAnimation(0, skin == "KaijuZombie" ? life == 4 ? "ZombieIdle" : life == 3 ? "KaijuIdle1" : life == 2 ? "KaijuIdle2" : "KaijuIdle3" : life == 2 ? "ZombieIdleBox" : "ZombieIdle", true);
        }

        // Lower zombies draw on top: y 1.234 above the reference gives -123. The freeze effect
        // draws one step above its zombie.
        int value = Mathf.RoundToInt((transform.position.y - NewCameraController.sortingOrderStaicPos) * 100) * -1;
        rend.sortingOrder = value;
        freezeMesh.sortingOrder = value + 1;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (!GameManagers.instance.IsStartGame)
            return;

        if (other.CompareTag("Ball") || (other.CompareTag("BallClone") && lastBall == null))
        {
            Rigidbody2D ballRigidBody = other.GetComponent<Rigidbody2D>();
            BallController ballController = other.GetComponent<BallController>();
            // Ignores a ball whose stored lastInstanceId matches this zombie.
            if (ballController.lastInstanceId == GetInstanceID())
                return;
            if (!ballController.IsSpeedUp())
            {
                Vector2 closestPoint = other.bounds.ClosestPoint(transform.position);
                // Casts 0.7 units from the ball centre toward its closest point to the zombie, and
                // only the first hit tagged "Zombie" is used.
                RaycastHit2D[] hits = Physics2D.RaycastAll(other.transform.position, (closestPoint - (Vector2)other.transform.position).normalized, 0.7f);
                foreach (RaycastHit2D raycastHit in hits)
                {
                    if (raycastHit.collider.CompareTag("Zombie"))
                    {
                        // A contact lower than the zombie centre minus half the ball height, or
                        // higher than centre plus half, sends the ball diagonally downward
                        // according to its current velocity; any other contact is a side hit.
                        if (closestPoint.y < transform.position.y - other.bounds.size.y / 2)
                        {
                            if (ballRigidBody.velocity.x <= 0 && ballRigidBody.velocity.y >= 0)
                                ballController.SetVelocity(new Vector2(-1, -1));
                            else
                                ballController.SetVelocity(new Vector2(1, -1));
                        }
                        else if (closestPoint.y > transform.position.y + other.bounds.size.y / 2)
                        {
                            if (ballRigidBody.velocity.x <= 0 && ballRigidBody.velocity.y <= 0)
                                ballController.SetVelocity(new Vector2(1, -1));
                            else
                                ballController.SetVelocity(new Vector2(-1, -1));
                        }
                        else
                        {
                            // A side hit reverses the horizontal direction and keeps a ±0.5
                            // vertical part; velocity (-3, 2) becomes (1, 0.5).
                            if (ballRigidBody.velocity.x <= 0)
                            {
                                if (ballRigidBody.velocity.y <= 0)
                                    ballController.SetVelocity(new Vector2(1, -0.5f));
                                else
                                    ballController.SetVelocity(new Vector2(1, 0.5f));
                            }
                            else
                            {
                                if (ballRigidBody.velocity.y <= 0)
                                    ballController.SetVelocity(new Vector2(-1, -0.5f));
                                else
                                    ballController.SetVelocity(new Vector2(-1, 0.5f));
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                // A speed-up ball passes through and deals one damage per entry, without the pause
                // applied below.
                if (ballController.IsSpeedUp() && !speedUpBallEntered)
                {
                    TakeDamage(1);
                    speedUpBallEntered = true;
                    return;
                }
                else if (ballController.IsSpeedUp() && speedUpBallEntered)
                    return;
            }

            // Normal hits deal one damage and pause the zombie for 0.2s through NullifyLastBall.
            TakeDamage(1);
            lastBall = other.transform;
            speedScale = 0;
            StartCoroutine(NullifyLastBall());
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        // Runs for any collider leaving, so a speed-up ball can hit again after its next entry.
        speedUpBallEntered = false;
    }

    private IEnumerator NullifyLastBall()
    {
        yield return new WaitForSeconds(0.2f);
        lastBall = null;
        if (!isFreezed)
            speedScale = 1;
    }

    private IEnumerator EnableCollider()
    {
        yield return new WaitForSeconds(1.3f);
        colliderZombie.enabled = true;
    }

    /// <summary>
    /// Lowers life, then plays death or hurt animations and posts a hit sound. Only single-point
    /// hits post a sound; while frozen the hurt animation is skipped and the walk stage is set at
    /// once.
    /// </summary>
    private void TakeDamage(int damage)
    {

        life -= damage;
        if (life <= 0)
        {
            // The dead flag stops a second death from restarting the destroy timer or animations;
            // speed 0 stops movement in Update.
            if (!dead)
            {
                colliderZombie.enabled = false;
                speed = 0;
                StartCoroutine(DestroyDelay());
                anim.AnimationState.ClearTrack(0);
                anim.state.SetAnimation(0, skin == "KaijuZombie" ? "KaijuDefeat" : "ZombieDefeat", false).Complete += a => 
                {
                    
                };
                // A frozen zombie's ice plays "Boom", and is hidden afterwards only if no global
                // freeze is active.
                if (isFreezed)
                    freezeBuffAnim.state.SetAnimation(0, "Boom", false).Complete += a =>
                    {
                        if (!isFreeze)
                            freezeBuffAnim.gameObject.SetActive(false);
                    };
                dead = true;
            }
        }
        else
        {
            if (skin == "KaijuZombie")
            {
                anim.AnimationState.ClearTrack(0);
                if (life == 3)
                {
                    if (!isFreezed)
                        anim.state.SetAnimation(0, "KaijuDamage1", false).Complete += a => 
                        {
                            anim.state.SetAnimation(0, "KaijuWalk1", true);
                        };
                    else
                        anim.state.SetAnimation(0, "KaijuWalk1", true);
                }
                    
                else if (life == 2)
                {
                    if (!isFreezed)
                        anim.state.SetAnimation(0, "KaijuDamage2", false).Complete += a => 
                        {
                            anim.state.SetAnimation(0, "KaijuWalk2", true);
                        };
                    else
                        anim.state.SetAnimation(0, "KaijuWalk2", true);
                }
                else
                {
                    if (!isFreezed)
                        anim.state.SetAnimation(0, "KaijuDamage3", false).Complete += a => 
                        {
                            anim.state.SetAnimation(0, "KaijuWalk3", true);
                        };
                    else
                        anim.state.SetAnimation(0, "KaijuWalk3", true);
                }
            }
            else
            {
                if (!isFreezed)
                    anim.state.SetAnimation(0, "ZombieDamageBox", false).Complete += a => 
                    {
                        anim.state.SetAnimation(0, speed > 2 ? "ZombieRun" : "ZombieWalk", true);
                    };
                else
                    anim.state.SetAnimation(0, speed > 2 ? "ZombieRun" : "ZombieWalk", true);
            }
        }
        // The box-collision sound plays when a non-Kaiju hit leaves one life, such as a box zombie
        // going from 2 to 1.
        if (damage == 1)
        {
            if (isFreezed)
                AkSoundEngine.PostEvent("Play_FreezeCollision", gameObject);
            else if (life == 1 && skin != "KaijuZombie")
                AkSoundEngine.PostEvent("Play_BoxCollision", gameObject);
            else
                AkSoundEngine.PostEvent("ZombieHit", gameObject);
        }
    }

    private IEnumerator DestroyDelay()
    {
        // Waits out the defeat animation before raising zombieDied and destroying the object.
        yield return new WaitForSeconds(0.833f);
        if (ZMManager.zombieDied != null)
            ZMManager.zombieDied();
        Destroy(gameObject);
    }

    /// <summary>
    /// Shows the freeze effect, widens the collider to 5.4 x 6.4 and stops movement; snowfall plays
    /// only on the first freeze.
    /// </summary>
    protected override void Freeze()
    {
        base.Freeze();
        freezeBuffAnim.gameObject.SetActive(true);
        if (!isFreezed)
            freezeBuffAnim.state.SetAnimation(0, "Snowfall3", false);
        coll.size = new Vector2(5.4f, 6.4f);
        isFreezed = true;
        speedScale = 0;
    }

    protected override void UnFreeze()
    {
        base.UnFreeze();
        if (freezeBuffAnim == null || freezeBuffAnim.state == null)
            return;
        // A dead zombie keeps its "Boom" effect and the death state unchanged.
        if (dead)
            return;
        freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += a => 
        {
            if (!isFreeze)
                freezeBuffAnim.gameObject.SetActive(false);
        };
        coll.size = new Vector2(2.45f, 3.38f);
        isFreezed = false;
        speedScale = 1;
    }

    protected override void Moving()
    {

    }

    protected override IEnumerator Pass(GameObject obj)
    {
        yield return null;
    }

    protected override void BombDamage(GameObject go)
    {
        // Takes three damage when this zombie is the bomb's target.
        if (go == gameObject)
            TakeDamage(3);
    }
}
