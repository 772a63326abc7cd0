/*
 * Drives the shootout screen. Three buttons send a direction of -1, 0 or 1 through
 * PlayerMadeChoice to ShootOutManager, and the manager's score and Finish events update the score
 * text, each side's row of goal icons and the button art. Buttons are hidden after a choice and
 * shown again when a score event arrives, which limits input to one choice per kick. Icon slots
 * are indexed by round, and the first child of a slot is switched on to mark the next kick; after
 * five rounds only slot 0 is used. The UI keeps its own score counts, raised on each unsaved kick.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShootOutUI : MonoBehaviour
{
    [SerializeField]
    private GameObject centerButtons;
    [SerializeField]
    private Button leftShot;
    [SerializeField]
    private Button middleShot;
    [SerializeField]
    private Button rightShot;
    [SerializeField]
    private List<Image> playerGoals;
    [SerializeField]
    private List<Image> enemyGoals;
    [SerializeField]
    private Image playerPreview;
    [SerializeField]
    private Image enemyPreview;
    [SerializeField]
    private TextMeshProUGUI scoreTxt;
    [SerializeField]
    private TextMeshProUGUI centerTxt;
    [SerializeField]
    private GameObject openingSplash;

    [Header("Sprites")] [SerializeField] private Sprite scoreSprite;
    [SerializeField] private Sprite missedSprite;
    [SerializeField] private Sprite emptySprite;

    [SerializeField] private Sprite attackLTSprite;
    [SerializeField] private Sprite attackMIDSprite;
    [SerializeField] private Sprite attackRTSprite;

    [SerializeField] private Sprite defendLTSprite;
    [SerializeField] private Sprite defendMIDSprite;
    [SerializeField] private Sprite defendRTSprite;
   
    

    private int playerScore;
    private int enemyScore;
    /// <summary>
    /// Set by Finish; it stops AnimateTextInstructions from showing any pending prompt.
    /// </summary>
    private bool shootOutDone;

    public delegate void PlayerChoice(int direction);

    public static event PlayerChoice PlayerMadeChoice;

    private void OnEnable()
    {
        // These lambdas have no stored reference, so OnDisable clears them with
        // RemoveAllListeners.
        leftShot.onClick.AddListener(() => ChoiceMade(-1));
        middleShot.onClick.AddListener(() => ChoiceMade(0));
        rightShot.onClick.AddListener(() => ChoiceMade(1));

        ShootOutManager.UpdateEnemyScore += UpdateEnemyScore;
        ShootOutManager.UpdatePlayerScore += UpdatePlayerScore;
        ShootOutManager.Finish += Finish;
    }

    private void OnDisable()
    {
        leftShot.onClick.RemoveAllListeners();
        middleShot.onClick.RemoveAllListeners();
        rightShot.onClick.RemoveAllListeners();

        ShootOutManager.UpdateEnemyScore -= UpdateEnemyScore;
        ShootOutManager.UpdatePlayerScore -= UpdatePlayerScore;        
        ShootOutManager.Finish -= Finish;        
    }

    private void Start()
    {
        
        if (MainRoot.Instance.gameMode == GAMEMODE.WC)
        {
            playerPreview.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcPlayerTeamId);
            enemyPreview.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.wcEnemyTeamId);
        }
        else if (MainRoot.Instance.gameMode == GAMEMODE.CRAZY)
        {
            playerPreview.sprite = ServiceSprites.Instance.GetFlag(MainRoot.Instance.userConfig.ccPlayerTeamId);
            var conf = ServiceXML.Instance.GetCCConfigInfo(MainRoot.Instance.userConfig.levelStage);
            if (MainRoot.Instance.userConfig.ccPlayerTeamId != conf.teamId)
            {
                enemyPreview.sprite = ServiceSprites.Instance.GetFlag(conf.teamId);
            }
            else
            {
                enemyPreview.sprite = ServiceSprites.Instance.GetFlag(conf.teamId + "Alt");
            }
        }

        // Marks player slot 0 as the next kick before the first round.
        playerGoals[0].transform.GetChild(0).gameObject.SetActive(true);

        scoreTxt.text = "0:0";
        centerButtons.SetActive(false);
        openingSplash.SetActive(true);
        // SetUpdate(true) makes the sequence ignore Time.timeScale: a 0.5 s pause, a 0.5 s punch
        // of the splash's first child, a 1.5 s pause, then the buttons and the Attack prompt
        // appear.
        DG.Tweening.DOTween.Sequence().SetUpdate(true).AppendInterval(.5f).Append(openingSplash.transform.GetChild(0).DOPunchScale(.1f * Vector3.one, .5f, 10)).AppendInterval(1.5f).AppendCallback(() =>
        {
            centerButtons.SetActive(true);
            openingSplash.SetActive(false);
            StartCoroutine
                (AnimateTextInstructions(Lean.Localization.LeanLocalization.GetTranslationText("Attack")));
        });


    }

    /// <summary>
    /// Called after the player's kick, so the next action is defending and the marker moves to the
    /// enemy slot of the same round; for example, a goal in round 0 gives "1:0".
    /// </summary>
    private void UpdatePlayerScore(int turn, bool deflected)
    {
        centerButtons.SetActive(true);
        if (!deflected)
        {
            playerScore++;
        }

        scoreTxt.text = playerScore + ":" + enemyScore;
        // Rounds 0 to 4 each have their own slot, and later sudden-death rounds reuse slot 0.
        if (turn <= 4)
        {
            if (!deflected)
            {
                playerGoals[turn].sprite = scoreSprite;
            }
            else
            {
                playerGoals[turn].sprite = missedSprite;
            }

            playerGoals[turn].transform.GetChild(0).gameObject.SetActive(false);
            enemyGoals[turn].transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            if (!deflected)
            {
                playerGoals[0].sprite = scoreSprite;
            }
            else
            {
                playerGoals[0].sprite = missedSprite;
            }

            playerGoals[0].transform.GetChild(0).gameObject.SetActive(false);
            enemyGoals[0].transform.GetChild(0).gameObject.SetActive(true);
        }

        StartCoroutine
            (AnimateTextInstructions(Lean.Localization.LeanLocalization.GetTranslationText("Defend")));
        leftShot.GetComponent<Image>().sprite = defendLTSprite;
        middleShot.GetComponent<Image>().sprite = defendMIDSprite;
        rightShot.GetComponent<Image>().sprite = defendRTSprite;

    }

    /// <summary>
    /// Called after the enemy's kick, which ends a round, so the marker moves on to the player's
    /// slot for the next round.
    /// </summary>
    private void UpdateEnemyScore(int turn, bool deflected)
    {
        centerButtons.SetActive(true);
        if (!deflected)
        {
            enemyScore++;
        }

        scoreTxt.text = playerScore + ":" + enemyScore;
        if (turn <= 4)
        {
            if (!deflected)
            {
                enemyGoals[turn].sprite = scoreSprite;
            }
            else
            {
                enemyGoals[turn].sprite = missedSprite;
            }

            enemyGoals[turn].transform.GetChild(0).gameObject.SetActive(false);
            // Slots run only from 0 to 4, so after round 4 no next marker is set here.
            if (turn < 4)
                playerGoals[turn + 1].transform.GetChild(0).gameObject.SetActive(true);
        }

        else
        {
            if (!deflected)
            {
                enemyGoals[0].sprite = scoreSprite;
            }
            else
            {
                enemyGoals[0].sprite = missedSprite;
            }

            playerGoals[0].transform.GetChild(0).gameObject.SetActive(true);
            enemyGoals[0].transform.GetChild(0).gameObject.SetActive(false);
        }


        // A level score after round 4, such as 3:3, starts sudden death: slots 1 to 4 are hidden
        // and slot 0 is blanked and marked for the player.
        if (turn == 4 && playerScore == enemyScore)
        {
            for (var i = 1; i <= 4; i++)
            {
                playerGoals[i].gameObject.SetActive(false);
                enemyGoals[i].gameObject.SetActive(false);
                playerGoals[0].sprite = emptySprite;
                enemyGoals[0].sprite = emptySprite;
                playerGoals[0].transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        // A level sudden-death round clears slot 0 for the next one, while a decided round keeps
        // its icons.
        if (turn > 4 && playerScore == enemyScore)
        {
            playerGoals[0].sprite = emptySprite;
            enemyGoals[0].sprite = emptySprite;
        }

        StartCoroutine
            (AnimateTextInstructions(Lean.Localization.LeanLocalization.GetTranslationText("Attack")));
        leftShot.GetComponent<Image>().sprite = attackLTSprite;
        middleShot.GetComponent<Image>().sprite = attackMIDSprite;
        rightShot.GetComponent<Image>().sprite =attackRTSprite;
    }

    private void ChoiceMade(int choice)
    {
        // The buttons hide only when a listener has received the choice.
        if (PlayerMadeChoice != null)
        {
            PlayerMadeChoice(choice);
            centerButtons.SetActive(false);
        }
    }

    /// <summary>
    /// The winner and scores are ignored; only input and later prompts are stopped.
    /// </summary>
    private void Finish(int winner, int score0, int score1)
    {
        centerButtons.SetActive(false);
        shootOutDone = true;
    }
    
    private IEnumerator AnimateTextInstructions(string text)
    {
        // The manager raises Finish in the same step right after a score event, so this 0.1 s wait
        // lets shootOutDone be set before the prompt would show.
        yield return new WaitForSeconds(.1f);
        if (!shootOutDone)
        {
            centerTxt.text = text;
            centerTxt.gameObject.SetActive(true);
            centerTxt.transform.DOPunchScale(.1f * Vector3.one, .5f, 10);
            yield return new WaitForSeconds(.5f);
            centerTxt.gameObject.SetActive(false);
        }
    }
}
