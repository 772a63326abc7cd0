/*
 * Acts as a goal trigger: a ball or ball clone entering while the match runs clears IsStartGame,
 * then raises the current mode's player-goal or enemy-goal event, chosen by this gate's type.
 */
using UnityEngine;

public class GateController : MonoBehaviour
{
    public enum TypeGate { ENEMY, PLAYER }

    [SerializeField] private TypeGate type;

    // The ball in the enemy's gate is the player's goal; in the player's own gate, the enemy's.
    void OnTriggerEnter2D(Collider2D other)
    {
        // Clones count as goals too.
        if (!other.CompareTag("Ball") && !other.CompareTag("BallClone")) return;
        if (!GameManagers.instance.IsStartGame) return;
        // Cleared before the events, so only the first ball in counts until something sets
        // IsStartGame again.
        GameManagers.instance.IsStartGame = false;
        bool isPlayerGoal = type == TypeGate.ENEMY;
        // Modes without a case here, such as ZOMBIE, raise nothing, yet IsStartGame is still
        // cleared; INF shares ENDLESS's value and takes that case.
        switch (MainRoot.Instance.gameMode)
        {
            case GAMEMODE.ENDLESS:
                // Each event is checked for subscribers first; in ENDLESS an enemy goal raises
                // gameOver, which EndlessTutorial listens to.
                if (isPlayerGoal) { if (EndlessManager.goalPlayer != null) EndlessManager.goalPlayer(); }
                else if (EndlessManager.gameOver != null) EndlessManager.gameOver();
                break;
            case GAMEMODE.WC:
                if (isPlayerGoal) { if (WCManager.ScoreGoalPlayer != null) WCManager.ScoreGoalPlayer(); }
                else if (WCManager.ScoreGoalEnemy != null) WCManager.ScoreGoalEnemy();
                break;
            case GAMEMODE.CRAZY:
                if (isPlayerGoal) { if (CCManager.ScoreGoalPlayer != null) CCManager.ScoreGoalPlayer(); }
                else if (CCManager.ScoreGoalEnemy != null) CCManager.ScoreGoalEnemy();
                break;
            case GAMEMODE.NEWENDLESS:
                if (isPlayerGoal) { if (NEManager.goalPlayer != null) NEManager.goalPlayer(); }
                else if (NEManager.gameOver != null) NEManager.gameOver();
                break;
            case GAMEMODE.EPL:
                if (isPlayerGoal) { if (EPLManager.ScoreGoalPlayer != null) EPLManager.ScoreGoalPlayer(); }
                else if (EPLManager.ScoreGoalEnemy != null) EPLManager.ScoreGoalEnemy();
                break;
        }
    }
}
