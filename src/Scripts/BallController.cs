/*
 * Controls a single ball in a side-view football game. It sets up the ball's sprite, animator clip
 * and trail object for the current game mode. Each physics step it holds the ball at the shared
 * speed and sends it back when it passes one of two walls found by name. When a player's head,
 * body, leg or bottom-leg trigger touches it, it sets a new velocity, plays the player's Spine
 * animation, raises static collision delegates and posts a Kick sound. A speed-up buff raises the
 * shared GameManagers.ballSpeed, swaps in a special trail, and later restores both through
 * SetDefaultSpeed. Setup order matters: Start caches components before SetSprite, SetTrailPreset
 * and StopAnimation use them, and CallStart repeats this and then starts the animation.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallController : MonoBehaviour
{
    /// <summary>
    /// Trail objects looked up by GameObject name. The catch in SetTrailPreset uses the sixth entry
    /// as a fallback.
    /// </summary>
    [SerializeField]
    private List<GameObject> presetsBalls = new List<GameObject>();
    /// <summary>
    /// These three delegates are static, so every ball instance shares the same subscribers. They
    /// are raised only when a hit is detected or AddVelocity runs on a player goal.
    /// </summary>
    public static BallCollision ballCollision;
    public static StartMoving startMoving;
    public static PlayerGoal playerGoal;
    public string namePlayer;
    /// <summary>
    /// The tag and name of whatever last touched the ball. OnTriggerEnter2D uses them so that one
    /// player cannot register two hits in a row.
    /// </summary>
    private string ownTag;
    /// <summary>
    /// Instance id of the last collider that entered the trigger, updated on every contact.
    /// </summary>
    public int lastInstanceId;
    /// <summary>
    /// Holds the pending speed-buff coroutine so a new buff can cancel it before starting another.
    /// </summary>
    private Coroutine corSpeedTimer;
    private Rigidbody2D rb;
    private Animator anim;
    private SpriteRenderer sp;
    private GameObject preset;
    private Collider2D coll;
    /// <summary>
    /// Only assigned in CRAZY mode. It is read only in CRAZY branches.
    /// </summary>
    private CCConfig conf;
    private GameObject leftWall;
    private GameObject rightWall;
    private bool isSpeedUP;
    /// <summary>
    /// Only computed in EPL mode, in Start.
    /// </summary>
    private string eplBallId;

    public delegate void BallCollision();
    public delegate void PlayerGoal();
    public delegate void StartMoving();

    void Start()
    {
        // Mode-specific ids are resolved first because SetSprite and SetTrailPreset below read
        // conf and eplBallId.
        if (MainRoot.Instance != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
            }
            if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                eplBallId = GetEPLBallId();
            }
        }
        // Components are cached before SetSprite and StopAnimation run, since both write to sp and
        // anim.
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sp = GetComponent<SpriteRenderer>();
        coll = GetComponent<Collider2D>();
        namePlayer = string.Empty;
        SetSprite();
        // Leaves the ball showing a static sprite with the animator off and the trail hidden until
        // StartAnimation is called.
        StopAnimation();
        // The wall objects are looked up by exact name. FixedUpdate uses their x positions every
        // step.
        leftWall = GameObject.Find("LeftWall");
        rightWall = GameObject.Find("RightWall");
    }

    public void EnableCollider(bool enable)
    {
        coll.enabled = enable;
    }
    /// <summary>
    /// Turns on the trail and animator, then plays the animator state whose name equals the current
    /// mode's ball id. A mode with no branch leaves the animator enabled without a Play call.
    /// </summary>
    public void StartAnimation()
    {
        if (preset != null)
            preset.SetActive(true);
        anim.enabled = true;
        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBall);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            anim.Play(MainRoot.Instance.userConfig.currentBallWC);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            anim.Play(conf.ballId);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
            anim.Play(MainRoot.Instance.userConfig.neBallId);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
        {
            anim.Play(MainRoot.Instance.userConfig.zBallId);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
        {
            anim.Play(eplBallId);
        }
    }

    /// <summary>
    /// Finds the trail object by cutting the last four characters from the mode's ball id and
    /// adding "Trail". For example, "RedBall" becomes "Red" + "Trail", which is "RedTrail". If
    /// List.Find finds no match, preset is null and nothing is activated. Any exception, such as
    /// Substring on an id shorter than four characters, drops into the catch, which takes
    /// presetsBalls[5].
    /// </summary>
    public void SetTrailPreset()
    {
        try
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                var combinedString = MainRoot.Instance.userConfig.currentBall.Substring(0, MainRoot.Instance.userConfig.currentBall.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                var combinedString = MainRoot.Instance.userConfig.currentBallWC.Substring(0, MainRoot.Instance.userConfig.currentBallWC.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                var combinedString = conf.ballId.Substring(0, conf.ballId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                var combinedString = MainRoot.Instance.userConfig.neBallId.Substring(0, MainRoot.Instance.userConfig.neBallId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                var combinedString = MainRoot.Instance.userConfig.zBallId.Substring(0, MainRoot.Instance.userConfig.zBallId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                var combinedString = eplBallId.Substring(0, eplBallId.Length - 4) + "Trail";
                preset = presetsBalls.Find(x => x.name == combinedString);
            }
        }
        catch
        {
            preset = presetsBalls[5];
        }
        // Activating here makes the trail visible right away. Start then hides it again through
        // StopAnimation.
        if (preset != null)
        {
            preset.SetActive(true);
        }
    }
    /// <summary>
    /// Runs SetTrailPreset first, then sets the static sprite from the mode's customize manager.
    /// NEWENDLESS uses NewEndlessCustomizeManager and every other mode uses
    /// EndlessCustomizeManager.
    /// </summary>
    public void SetSprite()
    {
        SetTrailPreset();
        if (MainRoot.Instance != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                sp.sprite = NewEndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.neBallId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.zBallId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(eplBallId);
            }
        }
    }

    /// <summary>
    /// Walks the saved EPL data: the current season by id, then the current matchday by number,
    /// then the first match that includes the player's team. The user's chosen EPL ball is returned
    /// only when the player's team is team1 of that match. Otherwise the result is "LeagueBall".
    /// </summary>
    private string GetEPLBallId()
    {
        EPLSeason season = MainRoot.Instance.userConfig.eplSeasons.Find(s => s.id == MainRoot.Instance.userConfig.eplCurrentSeasonId);
        EPLMatchday matchday = season.matchdays.Find(m => m.matchdayNumber == MainRoot.Instance.userConfig.eplCurrentDay);
        EPLMatch match = matchday.matches.Find(m => m.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId || m.team2.id == MainRoot.Instance.userConfig.eplPlayerTeamId);

        if (match.team1.id == MainRoot.Instance.userConfig.eplPlayerTeamId)
        {
            return MainRoot.Instance.userConfig.eplBallId;
        }
        return "LeagueBall";
    }
    /// <summary>
    /// Subscribed to goal and game-over events in OnEnable, which Unity runs before Start. The null
    /// checks on anim and sp cover an event that fires before Start has cached them. The sprite is
    /// reset because the animator may have left a different frame showing.
    /// </summary>
    public void StopAnimation()
    {
        if (preset != null)
            preset.SetActive(false);
        if (anim != null)
            anim.enabled = false;
        if (MainRoot.Instance != null && sp != null)
        {
            if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBall);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.currentBallWC);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(conf.ballId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                sp.sprite = NewEndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.neBallId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(MainRoot.Instance.userConfig.zBallId);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                sp.sprite = EndlessCustomizeManager.instance.GetSpriteBall(eplBallId);
            }
        }
    }

    public void StopVelocityBall()
    {
        if (rb != null)
            rb.velocity = Vector2.zero;
    }
    /// <summary>
    /// A kinematic Rigidbody2D is no longer moved by forces or collisions, but velocity set
    /// directly still moves it.
    /// </summary>
    public void IsKinematic(bool kinematic)
    {
        if (rb != null)
            rb.isKinematic = kinematic;
    }
    /// <summary>
    /// Each subscription is removed in OnDisable, so disabled or destroyed balls stop receiving
    /// these static events.
    /// </summary>
    private void OnEnable()
    {
        EndlessManager.goalPlayer += StopAnimation;
        EndlessManager.gameOver += StopAnimation;
        SpeedUpBuff.speedUpBuffCollision += SpeedUpBuffCollision;
    }

    public void OnDisable()
    {
        EndlessManager.goalPlayer -= StopAnimation;
        EndlessManager.gameOver -= StopAnimation;
        SpeedUpBuff.speedUpBuffCollision -= SpeedUpBuffCollision;
    }

    /// <summary>
    /// Every enabled ball receives this static event. Only a ball already tagged "Ball" reacts, and
    /// OnTriggerEnter2D sets that tag on a valid player hit.
    /// </summary>
    void SpeedUpBuffCollision()
    {
        if (gameObject.tag == "Ball")
        {
            // Cancelling the old coroutine means a second buff restarts the timer instead of
            // letting the first one end the boost early.
            if (corSpeedTimer != null)
            {
                StopCoroutine(corSpeedTimer);
            }
            // The boost writes the shared GameManagers.ballSpeed, which FixedUpdate applies to
            // every ball. For example, with ballIncreasedSpeed 1 the speed becomes 15.2.
            GameManagers.instance.ballSpeed = 14.2f + GameManagers.instance.ballIncreasedSpeed;
            // The boost lasts for a delay argument of 10 in ZOMBIE mode and 5 in every other mode.
            if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
            {
                corSpeedTimer = CustomInvoke.Invoke(this, SetDefaultSpeed, 10);
            }
            else
            {
                corSpeedTimer = CustomInvoke.Invoke(this, SetDefaultSpeed, 5);
            }
            // The current trail is hidden before it is replaced by the object named
            // "SpeedUpTrail".
            preset.SetActive(false);
            preset = presetsBalls.Find(x => x.name == "SpeedUpTrail");
            preset.SetActive(true);
            isSpeedUP = true;
        }
    }

    /// <summary>
    /// Restores base speed and the mode's normal trail, using the same four-character trim as
    /// SetTrailPreset. Base speed is 13 plus ballIncreasedSpeed in CRAZY and NEWENDLESS, and 14
    /// plus it in ZOMBIE. In other modes ballSpeed is not reset and namePreset stays empty.
    /// </summary>
    public void SetDefaultSpeed()
    {
        string namePreset = string.Empty;
        if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            GameManagers.instance.ballSpeed = 13f + GameManagers.instance.ballIncreasedSpeed;
            namePreset = conf.ballId.Substring(0, conf.ballId.Length - 4) + "Trail";
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
            GameManagers.instance.ballSpeed = 13f + GameManagers.instance.ballIncreasedSpeed;
            namePreset = MainRoot.Instance.userConfig.neBallId.Substring(0, MainRoot.Instance.userConfig.neBallId.Length - 4) + "Trail";
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.ZOMBIE)
        {
            GameManagers.instance.ballSpeed = 14f + GameManagers.instance.ballIncreasedSpeed;
            namePreset = MainRoot.Instance.userConfig.zBallId.Substring(0, MainRoot.Instance.userConfig.zBallId.Length - 4) + "Trail";
        }
        preset.SetActive(false);
        preset = presetsBalls.Find(x => x.name == namePreset);
        preset.SetActive(true);
        isSpeedUP = false;
    }

    // direction setting: left side giving it a negative number and the right side is positive.
    public void AddVelocity(int direction = 0)
    {
        // Velocity is only set along x here. Its magnitude of 80 is replaced by ballSpeed in the
        // next FixedUpdate unless IsEnemyBall is true. A random x of 0 normalizes to zero, so the
        // ball would stay still.
        if (direction == 0 && !GameManagers.instance.IsPlayerGoal)
        {
            rb.velocity = new Vector2(CSRandom.Range(1, -1), 0) * 80;
        }
        else if (GameManagers.instance.IsPlayerGoal == true)
        {
            // On a player goal no velocity is set. The ball waits for the playerGoal and
            // startMoving subscribers to act.
            if (playerGoal != null)
            {
                playerGoal();
            }
            if (startMoving != null)
            {
                startMoving();
            }
        }
        else
        {
            rb.velocity = new Vector2(direction, 0) * 80;
        }
        // The rotation is set to 90 degrees in every branch.
        rb.rotation = 90;
    }

    public void SetVelocity(Vector2 velocity)
    {
        // Only the direction of the argument is used. For example, (3, 4) becomes (0.6, 0.8) times
        // ballSpeed.
        rb.velocity = velocity.normalized * GameManagers.instance.ballSpeed;
    }

    public Vector2 GetVelocity()
    {
        return rb.velocity;
    }

    void FixedUpdate()
    {
        // Renormalizing every step keeps the ball at a constant speed after collisions or bounces
        // change its magnitude. When IsEnemyBall is true the velocity is left unchanged.
        if (GameManagers.instance.IsEnemyBall == false)
        {
            rb.velocity = rb.velocity.normalized * GameManagers.instance.ballSpeed;
        }

        // Outside either wall's x position the whole velocity is negated, so both x and y reverse,
        // not just the horizontal part.
        if (transform.position.x < leftWall.transform.position.x || transform.position.x > rightWall.transform.position.x)
        {
            rb.velocity = -rb.velocity;
        }
    }

    /// <summary>
    /// Only the difference end minus start counts. Callers pass offset vectors rather than world
    /// points. For example, a heading of (3, 5) gives about 59 degrees, and with offset 90 the
    /// ball's Z rotation is about 149 degrees.
    /// </summary>
    private void LookRotation2D(float offset, Vector2 start, Vector2 end)
    {
        Vector3 heading = end - start;
        float degreeAngle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(degreeAngle + offset, Vector3.forward);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // && binds tighter than ||. A hit counts when the collider has a parent whose name and tag
        // both differ from the last stored contact, or when no contact has been stored yet.
        if ((other.transform.parent != null && namePlayer != other.transform.parent.name) && other.transform.parent.tag != ownTag || namePlayer == string.Empty)
        {
            if (GameManagers.instance.IsEnemyBall == false)
            {
                // This tag marks the ball as struck by a player, which enables
                // SpeedUpBuffCollision for it.
                gameObject.tag = "Ball";
                if (other.name.Contains("Head"))
                {
                    DetectionHead(other);
                }
                if (other.name.Contains("Body"))
                {
                    DetectionBody(other);
                }
                // "Leg" also matches "BottomLeg", so bottom-leg colliders are excluded here and
                // handled by their own branch. A name containing several keywords runs each
                // matching handler.
                if (other.name.Contains("Leg") && !other.name.Contains("BottomLeg"))
                {
                    DetectionLeg(other);
                }
                if (other.name.Contains("BottomLeg"))
                {
                    DetectionBottomLeg(other);
                }
            }
        }
        // The last contact is recorded for every trigger, not only for counted hits. Touching
        // anything else therefore lets the same player hit again. A collider without a parent is
        // recorded by its own tag and name.
        if (other.transform.parent != null)
        {
            ownTag = other.transform.parent.tag;
            namePlayer = other.transform.parent.name;
        }
        else
        {
            ownTag = other.tag;
            namePlayer = other.name;
        }

        lastInstanceId = other.GetInstanceID();
    }

    /// <summary>
    /// Plays the player's "Top" Spine clip once. The completion handler switches back to looping
    /// Run or Idle, depending on whether the camera for the current scene is moving. The
    /// "NewEndless" scene reads NewCameraController and the others read CameraController. The local
    /// anim hides the Animator field.
    /// </summary>
    private void DetectionHead(Collider2D other)
    {
        SkeletonAnimation anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Top", false).Complete += a =>
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        // The target point minus the player's position reduces to the headPlayer offset, with x
        // mirrored by side. For example, with offset (3, 4) and the ball at x < 0, the direction
        // is (0.6, 0.8). At speed 13 the velocity is (7.8, 10.4). On the right half the direction
        // is (-0.6, 0.8).
        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            // The start vector is (0, -1), so the heading passed on is (hx, hy + 1). For offset
            // (3, 4) that is (3, 5).
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.headPlayer.x, other.transform.position.y + GameManagers.instance.headPlayer.y) - (Vector2)other.transform.position);
        }

        // GameManagers.ballCollisionWall is raised first, then this class's ballCollision, then
        // the Wwise "Kick" event on this object.
        if (GameManagers.ballCollisionWall != null)
        {
            GameManagers.ballCollisionWall();
        }

        if (ballCollision != null)
        {
            ballCollision();
        }
        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    /// <summary>
    /// Same flow as DetectionHead, with the "Mid" Spine clip and the bodyPlayer offset.
    /// </summary>
    private void DetectionBody(Collider2D other)
    {
        SkeletonAnimation anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Mid", false).Complete += a =>
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(90, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.bodyPlayer.x, other.transform.position.y + GameManagers.instance.bodyPlayer.y) - (Vector2)other.transform.position);
        }

        if (GameManagers.ballCollisionWall != null)
        {
            GameManagers.ballCollisionWall();
        }

        if (ballCollision != null)
        {
            ballCollision();
        }
        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    /// <summary>
    /// Leg hits also play the "Mid" clip and use the legPlayer offset for velocity.
    /// </summary>
    private void DetectionLeg(Collider2D other)
    {
        SkeletonAnimation anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Mid", false).Complete += a =>
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.legPlayer.x, other.transform.position.y + GameManagers.instance.legPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            // The rotation target drops legPlayer.y, so the heading is (legPlayer.x, 1). The angle
            // offset is -270 on the left half and 180 on the right.
            LookRotation2D(-270, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.legPlayer.x, other.transform.position.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.legPlayer.x, other.transform.position.y + GameManagers.instance.legPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(180, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.legPlayer.x, other.transform.position.y) - (Vector2)other.transform.position);
        }

        if (GameManagers.ballCollisionWall != null)
        {
            GameManagers.ballCollisionWall();
        }

        if (ballCollision != null)
        {
            ballCollision();
        }
        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    /// <summary>
    /// Bottom-leg hits play the "Bottom" clip and use the bottomLegPlayer offset. The rotation
    /// offsets are -270 on the left and 180 on the right, and the y component is kept.
    /// </summary>
    private void DetectionBottomLeg(Collider2D other)
    {
        SkeletonAnimation anim = other.transform.parent.GetComponent<SkeletonAnimation>();
        if (anim != null)
        {
            anim.state.SetAnimation(0, "Bottom", false).Complete += a =>
            {
                if (!Preloader.Instance.GetCurrentScene().Equals("NewEndless"))
                {
                    if (CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!CameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
                else
                {
                    if (NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Run", true);
                    }
                    else if (!NewCameraController.isMovingCamera)
                    {
                        anim.state.SetAnimation(0, "Idle", true);
                    }
                }
            };
        }

        if (transform.position.x < 0)
        {
            rb.velocity = (new Vector2(other.transform.position.x + GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(-270, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x + GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position);
        }
        else
        {
            rb.velocity = (new Vector2(other.transform.position.x - GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position).normalized * GameManagers.instance.ballSpeed;
            LookRotation2D(180, new Vector2(transform.position.x, transform.position.y - 1) - (Vector2)transform.position, new Vector2(other.transform.position.x - GameManagers.instance.bottomLegPlayer.x, other.transform.position.y + GameManagers.instance.bottomLegPlayer.y) - (Vector2)other.transform.position);
        }

        if (GameManagers.ballCollisionWall != null)
        {
            GameManagers.ballCollisionWall();
        }

        if (ballCollision != null)
        {
            ballCollision();
        }
        AkSoundEngine.PostEvent("Kick", gameObject);
    }

    /// <summary>
    /// Layer 0 is Unity's Default layer.
    /// </summary>
    private void SetEnableCollider()
    {
        gameObject.layer = 0;
    }

    public bool IsSpeedUp()
    {
        return isSpeedUP;
    }

    public void SetDestroyTimer()
    {
        StartCoroutine(DestroyDelay());
    }

    /// <summary>
    /// After 0.2 seconds the animation is started, and the trail that StartAnimation switched on is
    /// hidden again. The ball object is destroyed ten seconds later.
    /// </summary>
    IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(0.2f);
        StartAnimation();
        preset.SetActive(false);
        yield return new WaitForSeconds(10f);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Re-runs the whole Start setup for the current mode. Start ends in StopAnimation, which turns
    /// the animator off, so it is enabled again and the mode's clip is played.
    /// </summary>
    public void CallStart()
    {
        Start();
        anim.enabled = true;
        StartAnimation();
    }
}
