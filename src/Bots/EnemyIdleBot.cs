using System.Collections;
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

/// <summary>
/// This is an enemy bot that stays in place and, on receiving the ball, passes it along listBots,
/// clears it, or shoots at gatePlayer.
/// </summary>
public class EnemyIdleBot : Bot
{
    [SerializeField] private Transform pointLeg;
    private SkeletonAnimation freezeBuffAnim;
    private bool isFreezed = false;

    private void Start()
    {
        base.Start();
        freezeBuffAnim = transform.Find("FreezeBuff").GetComponent<SkeletonAnimation>();
        // An idle bot never moves, so a bot passing to it takes the static-target path.
        isMoving = false;
        // The pass chain is reset whenever the ball hits a wall. The handler is removed in
        // OnDisable.
        GameManagers.ballCollisionWall += SetZeroNumberPass;
        if (MainRoot.Instance.gameMode == GAMEMODE.INF)
        {
            TeamUniform.ChangePlayerSkin(GameManagers.instance.enemyTeam, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            freezeBuffAnim.gameObject.SetActive(false);
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            CCConfig ccConfig = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
            if (MainRoot.Instance.userConfig.ccPlayerTeamId == ccConfig.teamId)
            {
                // The "Alt" kit is used when this enemy shares the player's team id, so the two
                // sides look different.
                TeamUniform.ChangePlayerSkin(ccConfig.teamId + "Alt", anim);
            }
            else
                TeamUniform.ChangePlayerSkin(ccConfig.teamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
            TeamUniform.ChangePlayerSkin(GameManagers.instance.enemyTeam, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
        {
            freezeBuffAnim.gameObject.SetActive(false);
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.eplEnemyTeamId, anim);
        }
        anim.state.SetAnimation(0, "Appearance", false).Complete += delegate (TrackEntry a) { anim.state.SetAnimation(0, "Idle", true); };
        if (isFreeze)
        {
            // WC and EPL never start a bot frozen; the freeze effect was already hidden for them
            // above.
            if (MainRoot.Instance.gameMode != GAMEMODE.WC && MainRoot.Instance.gameMode != GAMEMODE.EPL)
            {
                anim.state.SetAnimation(0, "Idle", true);
                anim.timeScale = 0f;
                freezeBuffAnim.gameObject.SetActive(true);
                // This skips 0.7 s into the effect's current animation, so a bot that starts
                // frozen shows the effect already settled rather than its intro.
                freezeBuffAnim.state.GetCurrent(0).TrackTime = .7f;
                coll.size = new Vector2(5f, 6f);
                isFreezed = true;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManagers.ballCollisionWall -= SetZeroNumberPass;
    }

    protected override void Freeze()
    {
        base.Freeze();
        anim.state.SetAnimation(0, "Idle", true);
        anim.timeScale = 0f;
        freezeBuffAnim.gameObject.SetActive(true);
        // isFreezed stops Snowfall3 from replaying when the bot is already frozen, for example
        // from Start.
        if (!isFreezed)
        {
            freezeBuffAnim.state.SetAnimation(0, "Snowfall3", false);
        }
        // The frozen collider is larger than the normal 2.45 x 3.38 set in UnFreeze, and a little
        // larger than the 5 x 6 used when starting frozen.
        coll.size = new Vector2(5.4f, 6.4f);
        isFreezed = true;
    }

    protected override void UnFreeze()
    {
        base.UnFreeze();
        anim.timeScale = 1f;
        freezeBuffAnim.state.SetAnimation(0, "Disappear", false).Complete += delegate (TrackEntry a)
        {
            // isFreeze is checked again when Disappear ends, so a freeze that arrives during the
            // fade keeps the effect visible.
            if (!isFreeze)
            {
                freezeBuffAnim.gameObject.SetActive(false);
            }
        };
        coll.size = new Vector2(2.45f, 3.38f);
        isFreezed = false;
    }

    /// <summary>
    /// This bot has no movement of its own.
    /// </summary>
    protected override void Moving()
    {
        
    }

    protected override IEnumerator Pass(GameObject obj)
    {
        Rigidbody2D rb = obj.GetComponent<Rigidbody2D>();
        // The incoming velocity is saved before the ball is stopped, so OnDestroy can give it back
        // if this bot is destroyed while holding the ball.
        GameManagers.instance.lastVelocity = rb.velocity;
        rb.velocity = Vector2.zero;
        if (obj.transform.position.x >= transform.position.x)
        {
            CSTransform.SetLocalScaleX(transform, scaleBot);
        }
        else
        {
            CSTransform.SetLocalScaleX(transform, -scaleBot);
        }
        if (anim != null)
        {
            anim.state.SetAnimation(0, "BallReceive", false);
        }
        int pos = GameManagers.instance.listBots.IndexOf(gameObject);
        // The last bot in listBots shoots at gatePlayer, and every other bot passes to the bot at
        // pos + 1. If this bot is not in the list, IndexOf gives -1 and the pass goes to
        // listBots[0].
        if (pos < (GameManagers.instance.listBots.Count - 1))
        {
            GameManagers.instance.IsEnemyBall = true;
            GameManagers.instance.listNamesBotsForPass.Add(gameObject.name);
            GameManagers.numberPass++;
            int countPass = 0;
            if (MainRoot.Instance.gameMode == GAMEMODE.INF && EndlessManager.instance != null)
            {
                countPass = ServiceXML.Instance.GetCountPass(EndlessManager.instance.countGoal, GameManagers.instance.countCollisionBots);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
            {
                if (MainRoot.Instance.userConfig.wcStage < 3)
                {
                    int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
                    countPass = ServiceXML.Instance.WCGetCountPass(complexity, GameManagers.instance.countCollisionBots);
                }
                else
                {
                    countPass = ServiceXML.Instance.WCGetCountPass(levelPass(), GameManagers.instance.countCollisionBots);
                }
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                int complexity = MainRoot.Instance.userConfig.levelStage;
                countPass = ServiceXML.Instance.CCGetCountPass(complexity, GameManagers.instance.countCollisionBots);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                NEEnemyPass pass = NewCameraController.configPasses.Find(p => p.collisionNumber == GameManagers.instance.countCollisionBots);
                if (pass != null)
                {
                    countPass = pass.pass;
                }
                else
                {
                    // When no entry matches the collision count, the last entry is used. An empty
                    // configPasses throws here.
                    countPass = NewCameraController.configPasses[NewCameraController.configPasses.Count - 1].pass;
                }
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                int complexity = ServiceXML.Instance.GetEPLComplexity(MainRoot.Instance.userConfig.eplEnemyTeamId);
                countPass = ServiceXML.Instance.EPLGetCountPass(complexity, GameManagers.instance.countCollisionBots);
            }

            // Once numberPass reaches countPass, the chain is reset and the ball is cleared along
            // lastPassEnemyBot instead of passed on. In a mode with no branch above, countPass
            // stays 0, so this reset path is always taken.
            if (GameManagers.numberPass < countPass)
            {
                bool isMovingNextBot = GameManagers.instance.listBots[pos + 1].GetComponent<Bot>().isMoving;
                Vector2 calcutePass = Vector2.zero;
                if (isMovingNextBot)
                {
                    calcutePass = CalculateDynamicBotPass(pos, obj);
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    // When the next bot is within 0.1 units in x, the sign of the pass x does not
                    // give a clear facing, so it is chosen from the side of x = 0 this bot stands
                    // on.
                    if (System.Math.Abs(transform.position.x - GameManagers.instance.listBots[(pos + 1)].transform.position.x) < 0.1f)
                    {
                        if (transform.position.x > 0)
                        {
                            CSTransform.SetLocalScaleX(transform, -scaleBot);
                        }
                        else
                        {
                            CSTransform.SetLocalScaleX(transform, scaleBot);
                        }
                    }
                    // The ball is tweened onto the leg over 0.2 s, and the realtime 0.3 s wait
                    // lets that finish regardless of Time.timeScale before the kick.
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    // This is recomputed after the wait because the ball and the next bot have
                    // moved. The first result only decides which way this bot faces.
                    calcutePass = CalculateDynamicBotPass(pos, obj);
                    // If isMoveBall is false after the wait, the ball is left at zero velocity.
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
                else
                {
                    calcutePass = CalculateStaticBotPass(pos, obj);
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    if (System.Math.Abs(transform.position.x - GameManagers.instance.listBots[(pos + 1)].transform.position.x) < 0.1f)
                    {
                        if (transform.position.x > 0)
                        {
                            CSTransform.SetLocalScaleX(transform, -scaleBot);
                        }
                        else
                        {
                            CSTransform.SetLocalScaleX(transform, scaleBot);
                        }
                    }
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    calcutePass = CalculateStaticBotPass(pos, obj);
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
            }
            else
            {
                GameManagers.numberPass = 0;
                GameManagers.instance.listNamesBotsForPass.Clear();
                Vector2 calcutePass = Vector2.zero;
                if (transform.position.x >= 0)
                {
                    // On the x >= 0 side the stored direction is mirrored in x. For example,
                    // lastPassEnemyBot (3, 4) normalizes to (0.6, 0.8), giving velocity (-6, 8)
                    // here and (6, 8) on the other side.
                    calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
                else
                {
                    calcutePass = new Vector2(GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    calcutePass = new Vector2(GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
            }
        }
        else
        {
            // In NEWENDLESS, the last bot only shoots within 25 units of gatePlayer. Farther away
            // it clears the ball the same way as the chain reset.
            if(Vector2.Distance(gatePlayer.transform.position, transform.position) > 25 && MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                GameManagers.numberPass = 0;
                GameManagers.instance.listNamesBotsForPass.Clear();
                Vector2 calcutePass = Vector2.zero;
                if (transform.position.x >= 0)
                {
                    calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
                else
                {
                    calcutePass = new Vector2(GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (calcutePass.x > 0)
                    {
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    }
                    else
                    {
                        CSTransform.SetLocalScaleX(transform, -scaleBot);
                    }
                    rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                    yield return new WaitForSecondsRealtime(.3f);
                    calcutePass = new Vector2(GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10f;
                    if (GameManagers.instance.isMoveBall)
                    {
                        rb.velocity = calcutePass;
                    }
                }
            }
            else
            {
                GameManagers.instance.IsEnemyBall = true;
                GameManagers.instance.listNamesBotsForPass.Clear();
                GameManagers.numberPass = 0;
                Vector2 calcutePass = Vector2.zero;
                // The shot goes from the ball toward gatePlayer at speed 10.
                calcutePass = (gatePlayer.transform.position - GameManagers.instance.ball.transform.position).normalized * 10f;
                if (calcutePass.x > 0)
                {
                    CSTransform.SetLocalScaleX(transform, scaleBot);
                }
                else
                {
                    CSTransform.SetLocalScaleX(transform, -scaleBot);
                }
                rb.transform.DOMove(pointLeg.position, .2f).SetEase(Ease.Linear);
                yield return new WaitForSecondsRealtime(.3f);
                calcutePass = (gatePlayer.transform.position - GameManagers.instance.ball.transform.position).normalized * 10f;
                if (GameManagers.instance.isMoveBall)
                {
                    rb.velocity = calcutePass;
                }
            }
        }
        // A looping entry raises Complete at the end of each loop, so "Bottom" plays once before
        // returning to Idle.
        anim.state.SetAnimation(0, "Bottom", true).Complete += delegate (TrackEntry a) { anim.state.SetAnimation(0, "Idle", true); };
        AkSoundEngine.PostEvent("Kick", gameObject);
        // The enemy-ball flag is cleared only after the kick, so it stays set through the 0.3 s
        // hold.
        GameManagers.instance.IsEnemyBall = false;
    }

    private Vector2 CalculateDynamicBotPass(int pos, GameObject ball)
    {
        // This is the flight time to the next bot's current spot at ballSpeed; for example, 5
        // units at speed 10 gives 0.5 s. The pass aims where that bot's path puts it after that
        // time.
        float timeToBot = Vector2.Distance(GameManagers.instance.listBots[pos + 1].transform.position,
            GameManagers.instance.ball.transform.position) / GameManagers.instance.ballSpeed;
        EnemyMoveBot nextMove = GameManagers.instance.listBots[pos + 1].GetComponent<EnemyMoveBot>();
        // The offset is not normalized, and Pass uses it directly as velocity, so the ball's speed
        // equals this distance per second.
        Vector2 point = nextMove.CalculatePredefinePath(timeToBot) - (Vector2)GameManagers.instance.ball.transform.position;
        LookRotation2D(GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, nextMove.CalculatePredefinePath(timeToBot));
        return point;
    }

    private Vector2 CalculateStaticBotPass(int pos, GameObject ball)
    {
        Vector2 point = (GameManagers.instance.listBots[pos + 1].transform.position - GameManagers.instance.ball.transform.position);
        LookRotation2D(GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, GameManagers.instance.listBots[pos + 1].transform.position);
        return point;
    }

    private void SetZeroNumberPass()
    {
        GameManagers.numberPass = 0;
        GameManagers.instance.listNamesBotsForPass.Clear();
    }

    private void OnDestroy()
    {
        // A zero ball velocity after the game has started means the ball is held mid-pass, so the
        // saved velocity is restored.
        if(GameManagers.instance != null  && GameManagers.instance.ball != null && GameManagers.instance.ball.GetVelocity() == Vector2.zero 
            && GameManagers.instance.IsStartGame)
        {
            GameManagers.instance.ball.SetVelocity(GameManagers.instance.lastVelocity);
            GameManagers.instance.IsEnemyBall = false;
        }
    }
}
