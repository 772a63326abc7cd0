/*
 * Runs a penalty shootout between the player and a computer side, with the two sides taking turns
 * to kick. The UI raises PlayerMadeChoice with a direction of -1, 0 or 1. ChoiceMade compares that
 * direction with a random enemy choice, animates the kick and the keeper, and starts
 * AfterKickCoroutine. After a delay, the coroutine credits the score, raises UpdatePlayerScore or
 * UpdateEnemyScore, calls SwitchTurn and then checks for a winner, raising Finish with 0 for the
 * player or 1 for the enemy. currentTurn is shared state and must still name the side that just
 * kicked when the score is credited, so scoring comes before SwitchTurn.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Serialization;

public class ShootOutManager : MonoBehaviour
{
    [SerializeField] private ShootOutBall ball;
    [SerializeField] private ShootOutPlayer player;
    [SerializeField] private ShootOutPlayer enemy;
    [SerializeField] private ShootOutGoalkeeper playerGoalKeeper;
    [SerializeField] private ShootOutGoalkeeper enemyGoalKeeper;
    /// <summary>
    /// Start writes indices 0 to 2 in WC and CRAZY modes, so the list needs at least three entries;
    /// indices 1 and 2 both take the middle sprite.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> field;

    private int playerScore;
    private int enemyScore;
    /// <summary>
    /// Holds -1, 0 or 1 and is redrawn at Start and on every SwitchTurn; it is the enemy's keeper
    /// dive on the player's turn and the enemy's kick direction on its own turn.
    /// </summary>
    private int enemyChoice;
    /// <summary>
    /// 0 while the player kicks, 1 while the enemy kicks.
    /// </summary>
    private int currentTurn;
    /// <summary>
    /// Round index passed to the score events; it rises only when the enemy's kick ends a round, so
    /// both kicks of a round share the same value.
    /// </summary>
    private int totalTurns;
    // kick 5 turns for player , 5 turns for enemy
    private int turnsLeftPlayer = 5;
    /// <summary>
    /// These counts go below zero in sudden death, for example -1 each after one extra round, and
    /// the winner check relies on that.
    /// </summary>
    private int turnsLeftEnemy = 5;

    /// <summary>
    /// The bool argument receives the deflected value, which is true when the kick was saved.
    /// </summary>
    public delegate void ScoreChanged(int totalTurns, bool scored);

    public static event ScoreChanged UpdatePlayerScore;
    public static event ScoreChanged UpdateEnemyScore;

    /// <summary>
    /// winner is 0 for the player and 1 for the enemy.
    /// </summary>
    public delegate void ShootOutDone(int winner, int playerScore, int enemyScore);

    public static event ShootOutDone Finish;

    private void OnEnable()
    {
        ShootOutUI.PlayerMadeChoice += ChoiceMade;
    }

    private void OnDisable()
    {
        ShootOutUI.PlayerMadeChoice -= ChoiceMade;
    }

    /// <summary>
    /// The player kicks first, so the enemy keeper and the player kicker are shown and their
    /// counterparts hidden.
    /// </summary>
    private void Start()
    {
        currentTurn = 0;
        enemyGoalKeeper.gameObject.SetActive(true);
        enemy.gameObject.SetActive(false);

        playerGoalKeeper.gameObject.SetActive(false);
        player.gameObject.SetActive(true);

        totalTurns = 0;

        GenerateEnemyChoice();


        if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            
            field[0].sprite = EndlessCustomizeManager.instance.GetTopFieldSprite(MainRoot.Instance.userConfig.currentFieldWC);
            field[1].sprite = EndlessCustomizeManager.instance.GetMiddleFieldSprite(MainRoot.Instance.userConfig.currentFieldWC);
            field[2].sprite = EndlessCustomizeManager.instance.GetMiddleFieldSprite(MainRoot.Instance.userConfig.currentFieldWC);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            var crazyConfig = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
            field[0].sprite = EndlessCustomizeManager.instance.GetTopFieldSprite(crazyConfig.fieldId);
            field[1].sprite = EndlessCustomizeManager.instance.GetMiddleFieldSprite(crazyConfig.fieldId);
            field[2].sprite = EndlessCustomizeManager.instance.GetMiddleFieldSprite(crazyConfig.fieldId);
        }
    }

    private void ChoiceMade(int choice)
    {
        // One choice serves both roles: on the player's turn it is the kick direction, on the
        // enemy's turn it is the keeper's dive, so a match with enemyChoice always means a save.
        var deflected = choice == enemyChoice;

        if (currentTurn == 0)
        {
            player.Kick();
            turnsLeftPlayer--;
            // A value outside -1..1 matches no case, so ball and keeper are not animated while the
            // coroutine below still runs.
            switch (choice)
            {
                case -1:
                    ball.LeftKick(deflected);
                    break;
                case 0:
                    ball.FrontKick(deflected);
                    break;
                case 1:
                    ball.RightKick(deflected);
                    break;
            }

            switch (enemyChoice)
            {
                case -1:
                    enemyGoalKeeper.MoveLeft(deflected);
                    break;
                case 0:
                    enemyGoalKeeper.StayInTheMiddle(deflected);
                    break;
                case 1:
                    enemyGoalKeeper.MoveRight(deflected);
                    break;
            }
        }
        else if (currentTurn == 1)
        {
            enemy.Kick();
            turnsLeftEnemy--;

            switch (enemyChoice)
            {
                case -1:
                    ball.LeftKick(deflected);
                    break;
                case 0:
                    ball.FrontKick(deflected);
                    break;
                case 1:
                    ball.RightKick(deflected);
                    break;
            }

            switch (choice)
            {
                case -1:
                    playerGoalKeeper.MoveLeft(deflected);
                    break;
                case 0:
                    playerGoalKeeper.StayInTheMiddle(deflected);
                    break;
                case 1:
                    playerGoalKeeper.MoveRight(deflected);
                    break;
            }
        }

        // Scoring and the turn switch happen after the animation delay, not here.
        StartCoroutine(AfterKickCoroutine(deflected));
    }

    private void GenerateEnemyChoice()
    {
        // could be a number in the range of -1(left), 0(center), 1(right)
        enemyChoice = Random.Range(-1, 2);
    }

    private void SwitchTurn()
    {
        ball.ResetPosition();
        if (currentTurn == 0)
        {
            currentTurn = 1;
            enemyGoalKeeper.gameObject.SetActive(false);
            enemy.gameObject.SetActive(true);

            playerGoalKeeper.gameObject.SetActive(true);
            player.gameObject.SetActive(false);

            enemyGoalKeeper.ResetGoalKeeper();
        }
        else if (currentTurn == 1)
        {
            currentTurn = 0;
            enemyGoalKeeper.gameObject.SetActive(true);
            enemy.gameObject.SetActive(false);

            playerGoalKeeper.gameObject.SetActive(false);
            player.gameObject.SetActive(true);

            playerGoalKeeper.ResetGoalKeeper();
            totalTurns++;
        }

        GenerateEnemyChoice();
    }

    /// <summary>
    /// A goal waits 1.5 seconds before its score event, a saved kick 2.5 seconds in total.
    /// </summary>
    private IEnumerator AfterKickCoroutine(bool deflected)
    {
        yield return new WaitForSeconds(1.5f);
        if (!deflected)
        {
            // currentTurn still names the kicker here because SwitchTurn runs afterwards.
            if (currentTurn == 0)
            {
                playerScore++;
                if (UpdatePlayerScore != null)
                    UpdatePlayerScore(totalTurns, deflected);
            }
            else
            {
                enemyScore++;
                if (UpdateEnemyScore != null)
                    UpdateEnemyScore(totalTurns, deflected);
            }
        }
        else
        {
            yield return new WaitForSeconds(1f);
            if (currentTurn == 0)
            {
                if (UpdatePlayerScore != null)
                    UpdatePlayerScore(totalTurns, deflected);
            }
            else
            {
                if (UpdateEnemyScore != null)
                    UpdateEnemyScore(totalTurns, deflected);
            }
        }

        // The turn flips and a new enemy choice is drawn even when Finish is raised just after.
        SwitchTurn();


        // calculation of shoutout winner
        // if, it is not end, we have remained amount of ball(e.g. player.amount,  enemy.amount) and player.score - enemy.score > enemy.amount, so enemy can not wim , and finish the shootout 
        if (turnsLeftEnemy > 0 || turnsLeftPlayer > 0)
        {
            // Ends early when the enemy cannot catch up; for example, player 3 and enemy 0 after
            // the enemy's third kick leave turnsLeftEnemy at 2, and 3 > 2 gives the player the
            // win.
            if (playerScore - enemyScore > turnsLeftEnemy)
            {
                if (Finish != null) Finish(0, playerScore, enemyScore);
            }

            if (enemyScore - playerScore > turnsLeftPlayer)
            {
                if (Finish != null) Finish(1, playerScore, enemyScore);
            }


        }

            // first calculate the shootout winner in the classic method.
            else if (turnsLeftEnemy == 0 && turnsLeftPlayer == 0)
            {
                // A tie after five kicks each raises nothing, so play goes on into sudden death
                // with both counts dropping below zero.
                if (playerScore < enemyScore)
                {
                    if (Finish != null)
                        Finish(1, playerScore, enemyScore);
                }

                if (playerScore > enemyScore)
                {
                    if (Finish != null)
                        Finish(0, playerScore, enemyScore);
                }
            }
            else if (turnsLeftEnemy == turnsLeftPlayer)
            {
                // Reached only once both counts are negative; equal values mean each side has
                // taken the same number of extra kicks (for example -1 and -1), so a lead decides
                // it, while after only the player's extra kick (-1 against 0) nothing is decided.
                if (playerScore < enemyScore)
                {
                    if (Finish != null)
                        Finish(1, playerScore, enemyScore);
                }

                if (playerScore > enemyScore)
                {
                    if (Finish != null)
                        Finish(0, playerScore, enemyScore);
                }
            }
        }
    }
