/*
 * Drives a stationary enemy bot used around a player goal. When the ball starts moving it plays
 * Bottom, runs upward for 4 seconds, then returns to startPos. On a player goal, StartPass sends
 * the ball to the first bot in listBots below y=0, leading it if that bot moves. NextRoundGame
 * events restore Idle on the Player layer after a player goal. Moving and Pass do nothing.
 */
using UnityEngine;
using System.Collections;

public class EnemyStartPassBot : Bot 
{

	MeshRenderer mesh;
	/// <summary>
	/// Restored by StopMoving after each run.
	/// </summary>
	Vector2 startPos;

	void Start () 
	{
        base.Start();

        mesh = gameObject.GetComponent<MeshRenderer> ();

		startPos = transform.position;

		// These handlers are removed in OnDestroy.
		WCManager.NextRoundGame += EnableBot;
		CCManager.NextRoundGame += EnableBot;

		BallController.startMoving += StartMovingUP;
		BallController.playerGoal += StartPass;
        EPLManager.NextRoundGame += EnableBot;

        if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.wcEnemyTeamId, anim);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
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
        else if (MainRoot.Instance.gameMode == GAMEMODE.EPL)
        {
            TeamUniform.ChangePlayerSkin(MainRoot.Instance.userConfig.eplEnemyTeamId, anim);
        }
    }

	void OnDestroy()
	{
		WCManager.NextRoundGame -= EnableBot;
		CCManager.NextRoundGame -= EnableBot;

		BallController.startMoving -= StartMovingUP;
		BallController.playerGoal -= StartPass;
        EPLManager.NextRoundGame -= EnableBot;
    }

	void Update()
	{
		// Runs up in local space at 10 units per second; the 4-second run covers about 40 units.
		if (isMoving)
			transform.Translate (Vector3.up * Time.deltaTime * 10);
	}

	void EnableBot()
	{
		// Acts only after a player goal.
		if (GameManagers.instance.IsPlayerGoal) {
			mesh.sortingLayerName = "Player";
			anim.state.SetAnimation (0, "Idle", true);
		}
	}

	void StartMovingUP()
	{
		// The 4-second stop timer starts only once Bottom completes and the run begins.
		anim.state.SetAnimation (0, "Bottom", true).Complete += delegate 
		{
			anim.state.SetAnimation (0, "Run", true);
			isMoving = true;
			CustomInvoke.Invoke (this, StopMoving, 4f);
		};
	}

	void StopMoving()
	{
		isMoving = false;
		mesh.sortingLayerName = "Default";
		transform.position = startPos;

		anim.state.SetAnimation (0, "Idle", true);
	}

	void StartPass()
	{
		// The first bot below y=0 gets the ball and IsPlayerGoal is cleared. If none qualifies,
		// the ball is untouched and the flag stays set.
		for (int i = 0; i < GameManagers.instance.listBots.Count; i++) 
		{
			if (GameManagers.instance.listBots [i].transform.position.y < 0f) 
			{
				int pos = GameManagers.instance.listBots.IndexOf (GameManagers.instance.listBots [i]);

				bool isMovingNextBot = GameManagers.instance.listBots [i].GetComponent<Bot> ().isMoving;

				if (!isMovingNextBot) 
				{

					GameManagers.instance.ball.SetVelocity (CalculateStaticBotPass (pos, GameManagers.instance.ball.gameObject));

					GameManagers.instance.IsPlayerGoal = false;
					break;
				}
				else 
				{
					GameManagers.instance.ball.SetVelocity (CalculateDynamicBotPass (pos, GameManagers.instance.ball.gameObject));

					GameManagers.instance.IsPlayerGoal = false;
					break;
				}
			}
		}
	}

	protected override void Moving() {}

	protected override IEnumerator Pass(GameObject obj) {yield return null;}

	Vector2 CalculateDynamicBotPass(int pos, GameObject ball)
	{
		// Same lead calculation as in EnemyMoveBot, but aimed at listBots[pos] itself rather than
		// the next bot.
		float time = Vector2.Distance(GameManagers.instance.listBots[pos].transform.position, GameManagers.instance.ball.transform.position) / GameManagers.instance.ballSpeed;
		EnemyMoveBot emb = GameManagers.instance.listBots [pos].GetComponent<EnemyMoveBot> ();
		Vector2 calcutePass = emb.CalculatePredefinePath (time) - (Vector2)GameManagers.instance.ball.transform.position;

		LookRotation2D (GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, emb.CalculatePredefinePath (time));

		return calcutePass;
	}

	Vector2 CalculateStaticBotPass(int pos, GameObject ball)
	{
		Vector2 calcutePass = GameManagers.instance.listBots [pos].transform.position - GameManagers.instance.ball.transform.position;
		LookRotation2D (GameManagers.instance.ball.transform, 90, GameManagers.instance.ball.transform.position, GameManagers.instance.listBots [pos].transform.position);
		return calcutePass;
	}
}
