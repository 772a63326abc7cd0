/*
 * Drives a goalkeeper that patrols left and right along its row, switches to following the ball's
 * x when the ball comes within a detection radius, and kicks the ball away on contact. Start runs
 * StartMove to set the patrol points, subscribes to events from several game-mode managers (goals
 * and game over stop it, a next round restarts it, a camera gate move shifts the patrol points)
 * and applies the team skin for the current mode. OnEnable adds the freeze and unfreeze handlers,
 * for enemy keepers only, and OnDisable removes every subscription. While the shared Bot.isFreeze
 * flag is set, an enemy keeper stands still with a larger collider and bounces the ball off by
 * reflection instead of kicking it.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class GoalkeeperBot : Bot
{
    public enum TypeGoalkeeper { ENEMY, PLAYER }

    /// <summary>
    /// Only its y component is used, as the vertical part of every kick direction.
    /// </summary>
    public Vector2 directionPass;
    private Vector2 Pos1;
    private Vector2 Pos2;
    private bool isRight;
    private bool isMove;
    /// <summary>
    /// Vertical distance added to both patrol points each time the camera moves the gate.
    /// </summary>
    private float partSize = 9.48f;
    /// <summary>
    /// Distance to a patrol point below which the keeper counts as arrived and turns around.
    /// </summary>
    private float minDst = 0.01f;
    /// <summary>
    /// Ball distance within which the keeper stops patrolling and tracks the ball's x.
    /// </summary>
    [SerializeField] private float distanceDetection = 4f;

    private SkeletonAnimation freezeBuffAnim;
    /// <summary>
    /// Per-instance record that the freeze effect is showing, kept apart from the shared
    /// Bot.isFreeze flag so the snowfall animation is not restarted.
    /// </summary>
    private bool isFreezed;
    public TypeGoalkeeper type;

    private void Start()
    {
        base.Start();
        if (type == TypeGoalkeeper.ENEMY && MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            freezeBuffAnim = transform.Find("FreezeBuff").GetComponent<SkeletonAnimation>();
        }
           
        // Must run before isMove is set, so that Update never moves toward unset patrol points.
        StartMove();
        if (anim != null)
            anim.state.SetAnimation(0, "Run", true);
        EndlessManager.gameOver += StopMoving;
        EndlessManager.goalPlayer += StopMoving;
        EndlessManager.NextRoundGame += NextRound;
        WCManager.NextRoundGame += NextRound;
        WCManager.ScoreGoalEnemy += StopMoving;
        WCManager.ScoreGoalPlayer += StopMoving;
        NewCameraController.moveGate += MovePoints;
        CCManager.NextRoundGame += NextRound;
        CCManager.ScoreGoalEnemy += StopMoving;
        CCManager.ScoreGoalPlayer += StopMoving;
        EPLManager.ScoreGoalEnemy += StopMoving;
        EPLManager.ScoreGoalPlayer += StopMoving;
        EPLManager.NextRoundGame += NextRound;
        isMove = true;

        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
        {
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.currentPlayerTeam, anim);
            else
                TeamUniform.ChangePlayerSkinKeeperTop(GameManagers.instance.enemyTeam, anim);
        }

        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.wcPlayerTeamId, anim);
            else
                TeamUniform.ChangePlayerSkinKeeperTop(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            // Crazy mode starts every match unfrozen, before the check at the end of Start.
            Bot.isFreeze = false;
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.ccPlayerTeamId, anim);
            else
            {
                CCConfig ccConfig = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
                // When both sides would wear the same team, the enemy keeper gets the "Alt"
                // variant of that team's skin.
                if (MainRoot.Instance.userConfig.ccPlayerTeamId == ccConfig.teamId)
                    TeamUniform.ChangePlayerSkinKeeperTop(ccConfig.teamId + "Alt", anim);
                else
                    TeamUniform.ChangePlayerSkinKeeperTop(ccConfig.teamId, anim);
            }
                
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.nePlayerTeamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
        {
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.eplPlayerTeamId, anim);
            else
                TeamUniform.ChangePlayerSkinKeeperTop(MainRoot.Instance.userConfig.eplEnemyTeamId, anim);
        }

        // A keeper spawned while a freeze is already active starts frozen; the buff animation is
        // jumped to 0.7s so it matches an effect already in progress.
        if (isFreeze && type == TypeGoalkeeper.ENEMY)
        {
            isMove = false;
            if (freezeBuffAnim != null)
                freezeBuffAnim.gameObject.SetActive(true);
            if (freezeBuffAnim != null)
                freezeBuffAnim.state.GetCurrent(0).TrackTime = 0.7f;
            coll.size = new Vector2(5f, 6f);
            isFreezed = true;
        }
    }

    protected override void OnEnable()
    {
        if (type == TypeGoalkeeper.ENEMY)
        {
            FreezeBuff.freezeBuffCollision += Freeze;
            GameManagers.UnFreezed += UnFreeze;
        }
    }

    protected override void OnDisable()
    {
        EndlessManager.gameOver -= StopMoving;
        EndlessManager.goalPlayer -= StopMoving;
        EndlessManager.NextRoundGame -= NextRound;
        WCManager.NextRoundGame -= NextRound;
        WCManager.ScoreGoalEnemy -= StopMoving;
        WCManager.ScoreGoalPlayer -= StopMoving;
        CCManager.NextRoundGame -= NextRound;
        CCManager.ScoreGoalEnemy -= StopMoving;
        CCManager.ScoreGoalPlayer -= StopMoving;
        NewCameraController.moveGate -= MovePoints;
        EPLManager.ScoreGoalPlayer -= StopMoving;
        EPLManager.ScoreGoalEnemy -= StopMoving;
        EPLManager.NextRoundGame -= NextRound;

        if (type == TypeGoalkeeper.ENEMY)
        {
            FreezeBuff.freezeBuffCollision -= Freeze;
            GameManagers.UnFreezed -= UnFreeze;
        }
    }

    private void MovePoints()
    {
        // Only y shifts, so the next patrol step moves the keeper diagonally toward its new row;
        // in tracking mode it keeps its current y.
        Pos1 += new Vector2(0, partSize);
        Pos2 += new Vector2(0, partSize);
    }

    private void Update()
    {
        if (isMove)
            Moving();
    }

    private void StartMove()
    {
        // A keeper starting right of centre heads left first; with x = 3 it walks toward Pos1 at
        // (-2.5, y).
        if (transform.position.x > 0)
            isRight = false;
        else
            isRight = true;

        Pos1 = new Vector2(-2.5f, transform.position.y);
        Pos2 = new Vector2(2.5f, transform.position.y);
    }

    /// <summary>
    /// Stops patrolling, shows the freeze effect and widens the collider to 5 x 6; the snowfall
    /// animation plays only on the first freeze, not on a repeat call.
    /// </summary>
    protected override void Freeze()
    {
        base.Freeze();
        isMove = false;
        freezeBuffAnim.gameObject.SetActive(true);
        if (!isFreezed)
            freezeBuffAnim.state.SetAnimation(0, "Snowfall3", false);
        coll.size = new Vector2(5f, 6f);
        isFreezed = true;
    }

    /// <summary>
    /// Restores movement and the normal collider. The effect is hidden when "Disappear" completes
    /// only if no new freeze has started meanwhile, so a refreeze during that animation keeps it
    /// visible.
    /// </summary>
    protected override void UnFreeze()
    {
        base.UnFreeze();
        isMove = true;
        if (freezeBuffAnim != null)
            freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += a =>
            {
                if (!isFreeze)
                    freezeBuffAnim.gameObject.SetActive(false);
            };
        coll.size = new Vector2(2.45f, 3.38f);
        isFreezed = false;
    }

    protected override void Moving()
    {
        // Beyond distanceDetection the keeper patrols between Pos1 and Pos2, facing its direction
        // of travel; within it, it runs along its own row toward the ball's x.
        if (Vector2.Distance(GameManagers.instance.ball.transform.position, transform.position) > distanceDetection)
        {
            if (isRight)
            {
                if (type == TypeGoalkeeper.PLAYER)
                    transform.position = Vector2.MoveTowards(transform.position, Pos2, Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
                else
                    transform.position = Vector2.MoveTowards(transform.position, Pos2, Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
                transform.SetLocalScaleX(scaleBot);
                if (Vector2.Distance(transform.position, Pos2) < minDst)
                    isRight = !isRight;
            }
            else
            {
                if (type == TypeGoalkeeper.PLAYER)
                    transform.position = Vector2.MoveTowards(transform.position, Pos1, Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
                else
                    transform.position = Vector2.MoveTowards(transform.position, Pos1, Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
                transform.SetLocalScaleX(-scaleBot);
                if (Vector2.Distance(transform.position, Pos1) < minDst)
                    isRight = !isRight;
            }
        }
        else
        {
            if (GameManagers.instance.ball.transform.position.x > transform.position.x)
                transform.SetLocalScaleX(scaleBot);
            else
                transform.SetLocalScaleX(-scaleBot);

            if (type == TypeGoalkeeper.PLAYER)
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(GameManagers.instance.ball.transform.position.x, transform.position.y), Time.deltaTime * GameManagers.instance.goalkeeperSpeed);
            else
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(GameManagers.instance.ball.transform.position.x, transform.position.y), Time.deltaTime * GameManagers.instance.goalkeeperEnemySpeed);
        }
    }

    /// <summary>
    /// Goalkeepers never pass; the coroutine only waits one frame.
    /// </summary>
    protected override IEnumerator Pass(GameObject obj)
    {
        yield return null;
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // Player keepers always kick; enemy keepers kick only when no freeze is active.
        if ((!isFreeze && type == TypeGoalkeeper.ENEMY) || type == TypeGoalkeeper.PLAYER)
        {
            if (other.CompareTag("Ball"))
            {
                if (other.transform.position.x > transform.position.x)
                    transform.SetLocalScaleX(scaleBot);
                else
                    transform.SetLocalScaleX(-scaleBot);

                // The kick goes to the side the ball is on, with directionPass.y as the vertical
                // part, normalised and then scaled; for example directionPass.y = 1 with the ball
                // on the right gives about (0.707, 0.707) times ballSpeed.
                if (other.transform.position.x > transform.position.x)
                    other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(1, directionPass.y).normalized * GameManagers.instance.ballSpeed;
                else
                    other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(-1, directionPass.y).normalized * GameManagers.instance.ballSpeed;

                // The "Top" animation is set to loop, and on each completion the handler switches
                // back to "Run".
                anim.state.SetAnimation(0, "Top", true).Complete += a =>
                {
                    anim.state.SetAnimation(0, "Run", true);
                };


                AkSoundEngine.PostEvent("Kick", gameObject);
            }
        }
        else if (isFreeze && type == TypeGoalkeeper.ENEMY)
        {
            if (other.CompareTag("Ball"))
            {
                Vector2 direction = GameManagers.instance.ball.GetVelocity();
                // A frozen keeper acts as a wall: it casts 5 units along the ball's velocity and
                // reflects that velocity off the normal of each layer-10 hit.
                RaycastHit2D[] hit = Physics2D.RaycastAll(GameManagers.instance.ball.transform.position, direction, 5f);
                foreach (RaycastHit2D raycastHit in hit)
                {
                    if (raycastHit.collider.gameObject.layer == 10)
                        GameManagers.instance.ball.SetVelocity(Vector2.Reflect(direction, raycastHit.normal));
                }
            }
        }
        // Runs for every trigger contact, whatever its tag and whichever branch ran.
        GameManagers.instance.IsEnemyBall = false;
    }

    private void StopMoving()
    {
        isMove = false;
        anim.state.SetAnimation(0, "Idle", true);
    }

    /// <summary>
    /// Resumes patrolling. Only Endless mode reapplies the skins here, since that mode reads the
    /// enemy team from GameManagers.
    /// </summary>
    private void NextRound()
    {
        isMove = true;
        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
        {
            if (type == TypeGoalkeeper.PLAYER)
                TeamUniform.ChangePlayerSkinKeeperBottom(MainRoot.Instance.userConfig.currentPlayerTeam, anim);
            else
                TeamUniform.ChangePlayerSkinKeeperTop(GameManagers.instance.enemyTeam, anim);
        }
        anim.state.SetAnimation(0, "Run", true);
    }
}
