/*
 * Drives an enemy bot that patrols a loop of waypoint transforms and relays the ball along the
 * bots in GameManagers.listBots. Start sets the mode's team skin, subscribes to wall-hit and
 * round-start events, plays Appearance then Idle, and places the bot on the first point. Once a
 * round-start event sets isStartRound, Update runs Moving every frame. When the ball reaches the
 * bot, the Pass coroutine stops it, counts the pass against a mode-specific limit, and kicks it to
 * the next bot, toward gatePlayer, or away along lastPassEnemyBot. A moving receiver is led by
 * simulating its walk with CalculatePredefinePath.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyMoveBot : Bot 
{

	/// <summary>
	/// Flips at each waypoint reached; StartMove makes it true when the first leg heads left or is
	/// vertical.
	/// </summary>
	[HideInInspector]
	public bool isRight;
	/// <summary>
	/// Set by Freeze, and by Start when the bot begins frozen; cleared by UnFreeze. It stops
	/// Snowfall3 from replaying and decides isMove once Appearance ends.
	/// </summary>
	bool isFreezed = false;
	const float partSize = 9.48f;
	/// <summary>
	/// Distance below which a waypoint counts as reached, both for the bot itself and for the
	/// simulated point in CalculatePredefinePath.
	/// </summary>
	const float minDst = 0.1f;
	[SerializeField]
	List<Transform> points = new List<Transform> ();
	[SerializeField]
	Transform movingPoint;
	[SerializeField]
	Transform pointLeg;
	SkeletonAnimation freezeBuffAnim;

	int _currentNumber;
	public int CurrentNumber 
	{
		// Wrap example with 3 points: NextNumber++ at 2 stores 3, the next read gives 0, and the
		// following ++ stores 1, so the route loops 0,1,2,0. With an empty list every getter
		// returns 0, and points[0] then throws.
		get { return (_currentNumber > points.Count -1) ? 0 : _currentNumber; }
		set { _currentNumber = value; }
	}

	int _nextNumber;
	public int NextNumber 
	{
		get { return (_nextNumber > points.Count -1) ? 0 : _nextNumber; }
		set { _nextNumber = value; }
	}

	/// <summary>
	/// Same wrap rule, kept separate so a prediction never disturbs the bot's own route indices.
	/// </summary>
	int _movingPointCurrentNumber;
	public int MovingPointCurrentNumber 
	{
		get { return (_movingPointCurrentNumber > points.Count -1) ? 0 : _movingPointCurrentNumber; }
		set { _movingPointCurrentNumber = value; }
	}

	int _movingPointNextNumber;
	public int MovingPointNextNumber 
	{
		get { return (_movingPointNextNumber > points.Count -1) ? 0 : _movingPointNextNumber; }
		set { _movingPointNextNumber = value; }
	}

	/// <summary>
	/// Gates Moving; cleared while frozen or holding the ball, set again by MovingBot, UnFreeze or
	/// the end of Appearance.
	/// </summary>
	bool isMove = false;
	/// <summary>
	/// Mirrors isRight for the simulated walk.
	/// </summary>
	bool isRightPoint;
	/// <summary>
	/// Stays false until a round-start event, so the bot stands still before kickoff.
	/// </summary>
	bool isStartRound;

	void Start () 
	{
		base.Start ();

		// Needs a child named FreezeBuff with a SkeletonAnimation; without one, Find returns null
		// and this line throws.
		freezeBuffAnim = transform.Find ("FreezeBuff").GetComponent<SkeletonAnimation> ();

		CurrentNumber = 0;
		NextNumber = 1;
		MovingPointCurrentNumber = 0;
		MovingPointNextNumber = 1;

		// These handlers are removed again in OnDisable.
		GameManagers.ballCollisionWall += SetZeroNumberPass;
		EndlessManager.StartRoundGame += StartRound;
		WCManager.StartRoundGame += StartRound;
		CCManager.StartRoundGame += StartRound;
		NEManager.StartRoundGame += StartRound;
		EPLManager.StartRoundGame += StartRound;

        // WC and EPL also hide the freeze overlay; the frozen start further down skips those two
        // modes.
        if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
            TeamUniform.ChangePlayerSkin(GameManagers.instance.enemyTeam, anim);
        else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            freezeBuffAnim.gameObject.SetActive(false);
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            // In CRAZY mode the Alt skin is used when the stage's team is the player's own team.
            CCConfig ccConfig = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
            if (MainRoot.Instance.userConfig.ccPlayerTeamId == ccConfig.teamId)
            {
                TeamUniform.ChangePlayerSkin(ccConfig.teamId + "Alt", anim);
            }
            else
            {
                TeamUniform.ChangePlayerSkin(ccConfig.teamId, anim);
            }
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            TeamUniform.ChangePlayerSkin(GameManagers.instance.enemyTeam, anim);
        else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
        {
            freezeBuffAnim.gameObject.SetActive(false);
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.eplEnemyTeamId, anim);
        }

        // Patrol is enabled only when Appearance completes. isMoving, which passers read to decide
        // whether to lead a pass, also turns true here.
        anim.state.SetAnimation(0, "Appearance", false).Complete += delegate
        {
            anim.state.SetAnimation (0, "Idle", true);
            isMove = !isFreezed;
            isMoving = true;
        };

        movingPoint.position = points[0].position;

        // A frozen start outside WC and EPL blocks movement, shows the overlay already 0.7 into
        // its animation, and uses a 5.4x6.4 collider.
        if (isFreeze)
        {
            if (MainRoot.Instance.gameMode != GAMEMODE.WC)
            {
                if (MainRoot.Instance.gameMode != GAMEMODE.EPL)
                {
                    isMove = false;

                    freezeBuffAnim.gameObject.SetActive(true);

                    freezeBuffAnim.state.GetCurrent(0).TrackTime = 0.7f;

                    coll.size = new Vector2(5.4f, 6.4f);
                    isFreezed = true;
                }
            }
        }

        StartMove ();
	}

    void StartRound()
    {
        isStartRound = true;
        anim.state.SetAnimation (0, "Run", true);
    }

    /// <summary>
    /// Unlike StartRound, this also enables movement itself. It waits for anim to be non-null
    /// before switching to Run.
    /// </summary>
    public void StartRoundFromNE()
    {
        isMove = !isFreezed;
        isMoving = true;
        
        StartCoroutine(WaitForAnimAndStart());
    }

    IEnumerator WaitForAnimAndStart()
    {
        yield return new WaitWhile(()=> anim == null);
        isStartRound = true;
        anim.state.SetAnimation(0, "Run", true);
    }

	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	protected override void OnDisable ()
	{

		// Removes the handlers Start added, so a disabled or destroyed bot stops receiving the
		// static events.
		base.OnDisable ();

		GameManagers.ballCollisionWall -= SetZeroNumberPass;
		EndlessManager.StartRoundGame -= StartRound;
		WCManager.StartRoundGame -= StartRound;
		CCManager.StartRoundGame -= StartRound;
        NEManager.StartRoundGame -= StartRound;
        EPLManager.StartRoundGame -= StartRound;
	}

	/// <summary>
	/// RemovePoints followed by AddPoint rebuilds the route; the index getters stay valid as long
	/// as at least one point remains.
	/// </summary>
	public void RemovePoints()
	{
		points.Clear ();
	}

	public void AddPoint(Transform point)
	{
		points.Add (point);
	}

	protected override void Freeze ()
	{
		base.Freeze ();

		// Freeze stops the patrol and shows the overlay. Snowfall3 plays only on the first freeze,
		// so repeated freezes don't restart it. The collider grows to 5x6.
		isMove = false;

		freezeBuffAnim.gameObject.SetActive (true);
		if (!isFreezed)
		{
			freezeBuffAnim.state.SetAnimation (0, "Snowfall3", false);
		}
		coll.size = new Vector2 (5f, 6f);
		isFreezed = true;
	}

	protected override void UnFreeze ()
	{
		base.UnFreeze ();

		// The overlay is hidden only after Disappear ends, and only if isFreeze has not been set
		// again meanwhile. The collider returns to 2.45x3.38.
		isMove = true;

		freezeBuffAnim.state.SetAnimation (0, "Disappear", false).Complete += delegate 
		{
			if (!isFreeze)
				freezeBuffAnim.gameObject.SetActive (false);
		};

		coll.size = new Vector2 (2.45f, 3.38f);
		isFreezed = false;
	}

	void Update()
	{
		if (isStartRound)
			Moving ();
	}

	void StartMove()
	{
		// A tie in x counts as heading left.
		if (points [CurrentNumber].position.x < points [NextNumber].position.x) 
		{
			isRight = false;
			isRightPoint = false;
		} 
		else 
		{
			isRight = true;
			isRightPoint = true;
		}
		transform.position = points [CurrentNumber].position;
	}

	protected override void Moving ()
	{
		if (isMove) {
			// MoveTowards advances at enemyBotSpeed units per second and never overshoots the
			// waypoint.
			transform.position = Vector2.MoveTowards (transform.position, points [NextNumber].position, Time.deltaTime * GameManagers.instance.enemyBotSpeed);

            // Positive scale faces right, toward a target on that side.
            if (transform.position.x < points[NextNumber].position.x)
                CSTransform.SetLocalScaleX(transform, scaleBot);
            else
                CSTransform.SetLocalScaleX(transform, -scaleBot);

			if (Vector2.Distance (transform.position, points [NextNumber].position) < minDst) 
			{
				isRight = !isRight;

				NextNumber++;

			}
            // Lower bots draw in front: with y 3 above sortingOrderStaicPos the order is -300, and
            // with y 1 above it is -100. The overlay at order+1 stays above its bot.
            int order = Mathf.RoundToInt((transform.position.y - NewCameraController.sortingOrderStaicPos) * 100) * -1;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = order;
            freezeBuffAnim.gameObject.GetComponent<MeshRenderer>().sortingOrder = order + 1;
        }
	}

    protected override IEnumerator Pass(GameObject obj) 
	{ 
		// The incoming velocity goes into lastVelocity before the ball is stopped, so OnDestroy
		// can restore it if the bot is destroyed mid-hold.
		Rigidbody2D rb = obj.GetComponent<Rigidbody2D> ();
		GameManagers.instance.lastVelocity = rb.velocity;
		rb.velocity = Vector2.zero;

		isMove = false;

        // Turn to face the ball while receiving it.
        if (obj.transform.position.x >= this.transform.position.x)
            CSTransform.SetLocalScaleX(transform, scaleBot);
        else
            CSTransform.SetLocalScaleX(transform, -scaleBot);

        anim.state.SetAnimation (0, "BallReceive", false);

		// Every bot but the last in listBots passes on. The last one shoots at gatePlayer, or in
		// NEWENDLESS redirects when it is far away.
		int pos = GameManagers.instance.listBots.IndexOf (gameObject);
        if (pos < GameManagers.instance.listBots.Count - 1) 
		{
			GameManagers.instance.IsEnemyBall = true;

			GameManagers.instance.listNamesBotsForPass.Add (this.gameObject.name);
			// numberPass is static and counts the passes in the current chain. It resets on wall
			// hits, on shots and when the limit is reached.
			GameManagers.numberPass++;

			int countPass = 0;
			// The pass limit comes from mode-specific config keyed by countCollisionBots. WC
			// stages from 3 on use levelPass() instead of team complexity.
			if (MainRoot.Instance.gameMode == GAMEMODE.ENDLESS)
			{
				countPass = ServiceXML.Instance.GetCountPass (EndlessManager.instance.countGoal, GameManagers.instance.countCollisionBots);
			}
			else if (MainRoot.Instance.gameMode == GAMEMODE.WC)
			{
                if (MainRoot.Instance.userConfig.wcStage < 3)
                {
                    int complexity = ServiceXML.Instance.GetWCComplexity(MainRoot.Instance.userConfig.wcEnemyTeamId);
                    countPass = ServiceXML.Instance.WCGetCountPass(complexity, GameManagers.instance.countCollisionBots);
                }
                else
                    countPass = ServiceXML.Instance.WCGetCountPass(levelPass(), GameManagers.instance.countCollisionBots);
			}
			else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
            {
                int complexity = MainRoot.Instance.userConfig.levelStage;
                countPass = ServiceXML.Instance.CCGetCountPass(complexity, GameManagers.instance.countCollisionBots);
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
            {
                // Uses the entry whose collisionNumber matches; if none matches, it falls back to
                // the last entry.
                var pass = NewCameraController.configPasses.Find(p => p.collisionNumber == GameManagers.instance.countCollisionBots);
                if(pass != null)
                    countPass = pass.pass;
                else
                {
                    countPass = NewCameraController.configPasses[NewCameraController.configPasses.Count - 1].pass;
                }
            }
            else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
            {
                int complexity = ServiceXML.Instance.GetEPLComplexity(MainRoot.Instance.userConfig.eplEnemyTeamId);
                countPass = ServiceXML.Instance.EPLGetCountPass(complexity, GameManagers.instance.countCollisionBots);
            }

			// Below the limit the ball goes to listBots[pos+1]. It is led only if that bot is
			// moving and this one isn't frozen, and the dynamic path expects an EnemyMoveBot on
			// the receiver.
			if (GameManagers.numberPass < countPass) 
			{
				bool isMovingNextBot = GameManagers.instance.listBots [pos + 1].GetComponent<Bot> ().isMoving;

				Vector2 calcutePass = Vector2.zero;

				if (isMovingNextBot && !isFreeze) 
				{
					calcutePass = CalculateDynamicBotPass (pos, obj);
                    if (calcutePass.x > 0f)
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    else
                        CSTransform.SetLocalScaleX(transform, -scaleBot);

                    // When the two bots are within 0.1 in x, the bot faces by field half instead:
                    // right of x=0 it faces left.
                    if (Mathf.Abs (transform.position.x - GameManagers.instance.listBots [pos + 1].transform.position.x) < 0.1f) 
					{
                        if (transform.position.x > 0f)
                            CSTransform.SetLocalScaleX(transform, -scaleBot);
                        else
                            CSTransform.SetLocalScaleX(transform, scaleBot);
                    }

					// The ball slides to pointLeg over 0.2s. After a 0.3s realtime wait, which
					// ignores timeScale, the pass is recomputed because both the ball and the
					// receiver have moved. Velocity is the raw displacement, not normalized, and
					// is applied only while isMoveBall is set.
					rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

                    yield return new WaitForSecondsRealtime(0.3f);

					calcutePass = CalculateDynamicBotPass (pos, obj);
					if (GameManagers.instance.isMoveBall)
						rb.velocity = calcutePass;
				}
                else 
				{
					calcutePass = CalculateStaticBotPass (pos, obj);
                    if (calcutePass.x > 0f)
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    else
                        CSTransform.SetLocalScaleX(transform, -scaleBot);

                    if (Mathf.Abs (transform.position.x - GameManagers.instance.listBots [pos + 1].transform.position.x) < 0.1f) 
					{
                        if (transform.position.x > 0f)
                            CSTransform.SetLocalScaleX(transform, -scaleBot);
                        else
                            CSTransform.SetLocalScaleX(transform, scaleBot);
                    }

					rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

					yield return new WaitForSecondsRealtime (0.3f);

					calcutePass = CalculateStaticBotPass (pos, obj);

					if (GameManagers.instance.isMoveBall)
						rb.velocity = calcutePass;
				}

			}
            else 
			{
				// Limit reached: the chain resets and the ball leaves at speed 10 along
				// lastPassEnemyBot. For example, (3,4) becomes (6,8), or (-6,8) when this bot
				// stands at x>=0.
				GameManagers.numberPass = 0;

				GameManagers.instance.listNamesBotsForPass.Clear ();

				Vector2 calcutePass = Vector2.zero;

				if (transform.position.x >= 0f) 
				{
					calcutePass = new Vector2 (-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

                    if (calcutePass.x > 0f)
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    else
                        CSTransform.SetLocalScaleX(transform, -scaleBot);

                    rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

					yield return new WaitForSecondsRealtime (0.3f);

					calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

					if (GameManagers.instance.isMoveBall)
						rb.velocity = calcutePass;
				} 
				else 
				{
					calcutePass = new Vector2 (GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

                    if (calcutePass.x > 0f)
                        CSTransform.SetLocalScaleX(transform, scaleBot);
                    else
                        CSTransform.SetLocalScaleX(transform, -scaleBot);

                    rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

					yield return new WaitForSecondsRealtime (0.3f);

					calcutePass = new Vector2 (GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

					if (GameManagers.instance.isMoveBall)
						rb.velocity = calcutePass;
				}


			}
		}
		else if(Vector2.Distance(gatePlayer.transform.position, transform.position) > 25f && MainRoot.Instance.gameMode == GAMEMODE.NEWENDLESS)
        {
			// Last bot in NEWENDLESS more than 25 units from gatePlayer: same reset and redirect
			// as when the limit is reached.
			GameManagers.numberPass = 0;

			GameManagers.instance.listNamesBotsForPass.Clear ();

			Vector2 calcutePass = Vector2.zero;

			if (transform.position.x >= 0f) 
			{
				calcutePass = new Vector2 (-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

				if (calcutePass.x > 0f)
					CSTransform.SetLocalScaleX(transform, scaleBot);
				else
					CSTransform.SetLocalScaleX(transform, -scaleBot);

                rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

				yield return new WaitForSecondsRealtime (0.3f);

				calcutePass = new Vector2(-GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

				if (GameManagers.instance.isMoveBall)
					rb.velocity = calcutePass;
			} 
			else 
			{
				calcutePass = new Vector2 (GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

				if (calcutePass.x > 0f)
					CSTransform.SetLocalScaleX(transform, scaleBot);
				else
					CSTransform.SetLocalScaleX(transform, -scaleBot);

				rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

				yield return new WaitForSecondsRealtime (0.3f);

				calcutePass = new Vector2 (GameManagers.instance.lastPassEnemyBot.x, GameManagers.instance.lastPassEnemyBot.y).normalized * 10;

				if (GameManagers.instance.isMoveBall)
					rb.velocity = calcutePass;
			}
        }
        else
        {
			GameManagers.instance.IsEnemyBall = true;

			GameManagers.instance.listNamesBotsForPass.Clear ();

			GameManagers.numberPass = 0;

			// Shot at speed 10 from the ball toward gatePlayer.
			Vector2 calcutePass = ((gatePlayer.transform.position - GameManagers.instance.ball.transform.position).normalized * 10);

			if (calcutePass.x > 0f)
				CSTransform.SetLocalScaleX(transform, scaleBot);
			else
				CSTransform.SetLocalScaleX(transform, -scaleBot);

			rb.transform.DOMove (pointLeg.position, 0.2f).SetEase (Ease.Linear);

			yield return new WaitForSecondsRealtime (0.3f);

			calcutePass = ((gatePlayer.transform.position - GameManagers.instance.ball.transform.position).normalized * 10);

			if (GameManagers.instance.isMoveBall)
				rb.velocity = calcutePass;
        }

		// After the kick: Bottom then Run, patrol resumes 0.2s later through MovingBot, and
		// IsEnemyBall is cleared.
		anim.state.SetAnimation (0, "Bottom", true).Complete += delegate 
		{
			anim.state.SetAnimation (0, "Run", true);
		};

        AkSoundEngine.PostEvent("Kick", gameObject);

        CustomInvoke.Invoke (this, MovingBot, 0.2f);

		GameManagers.instance.IsEnemyBall = false;
	}

	/// <summary>
	/// The target distance is time times enemyBotSpeed, walked in steps of 0.01 units. For example,
	/// time 0.5 at speed 4 gives about 200 steps, with the waypoint index advancing inside minDst.
	/// It resets from the bot's current position and index, so back-to-back calls return the same
	/// point.
	/// </summary>
	public Vector2 CalculatePredefinePath(float time)
	{
		float distance = time * GameManagers.instance.enemyBotSpeed;
		movingPoint.position = transform.position;
		MovingPointNextNumber = NextNumber;
		isRightPoint = isRight;
		while (distance > 0.01f)
		{
			movingPoint.position += (points [MovingPointNextNumber].position - movingPoint.position).normalized / 100;
			if (Vector2.Distance (movingPoint.position, points [MovingPointNextNumber].position) < minDst) 
			{
				isRightPoint = !isRightPoint;

				MovingPointNextNumber++;
			}
			distance -= 0.01f;
		}

		return movingPoint.position;
	}

	void MovingBot()
	{
		// Movement resumes only if the bot isn't frozen.
		if (!isFreeze)
			isMove = true;
	}

	Vector2 CalculateDynamicBotPass(int pos, GameObject ball)
	{
		// Flight time is the receiver-to-ball distance over ballSpeed; the receiver's predicted
		// position after that time becomes the target.
		float time = Vector2.Distance(GameManagers.instance.listBots[pos + 1].transform.position, GameManagers.instance.ball.transform.position) / GameManagers.instance.ballSpeed;
		EnemyMoveBot emb = GameManagers.instance.listBots [pos + 1].GetComponent<EnemyMoveBot> ();
		Vector2 calcutePass = emb.CalculatePredefinePath (time) - (Vector2)GameManagers.instance.ball.transform.position;

		// LookRotation2D gets the ball's transform and the same predicted point.
		LookRotation2D (GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, emb.CalculatePredefinePath (time));

		return calcutePass;
	}

	Vector2 CalculateStaticBotPass(int pos, GameObject ball)
	{
		// A standing receiver is aimed at where it is now.
		Vector2 calcutePass = GameManagers.instance.listBots [pos + 1].transform.position - GameManagers.instance.ball.transform.position;
		LookRotation2D (GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, GameManagers.instance.listBots [pos + 1].transform.position);
		return calcutePass;
	}

	void SetZeroNumberPass()
	{
		// A wall hit ends the current pass chain.
		GameManagers.numberPass = 0;
		GameManagers.instance.listNamesBotsForPass.Clear ();
	}

	void OnDestroy()
	{
		// If the bot is destroyed while the ball is still stopped during a running game, the ball
		// gets its saved velocity back.
		if (GameManagers.instance != null && GameManagers.instance.ball != null && GameManagers.instance.ball.GetVelocity() == Vector2.zero && GameManagers.instance.IsStartGame) 
		{
			GameManagers.instance.ball.SetVelocity (GameManagers.instance.lastVelocity);
			GameManagers.instance.IsEnemyBall = false;
		}
	}
}
