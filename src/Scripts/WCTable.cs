/*
 * Fills the World Cup table screen from the saved tournament state in
 * MainRoot.Instance.userConfig, using either group standings or the play-off bracket. wcStage runs
 * from 0 to 2 for the three group matchdays, 3 to 5 for the round of 16 to the semi-finals, and 6
 * for the final and third-place games, and anything above 6 means the tournament is over.
 * TogglePanel opens the screen and calls RefreshUI with showPlayer set, which lets
 * SetPlayerGroupAndStage pick the view and the scroll pages around the player's team. The stage
 * button then flips currentState and redraws. Both scroll components page horizontally, with one
 * page per group or per play-off round.
 */
using UnityEngine;
using TMPro;
using Lean.Localization;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class WCTable : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private GameObject groupStagePanel;

    [SerializeField]
    private GameObject playOffStagePanel;

    [SerializeField]
    private RateUs rateUs;


    [SerializeField]
    private TextMeshProUGUI stageTxt;

    [SerializeField]
    private TextMeshProUGUI nextMatchTxt;

    [SerializeField]
    private TextMeshProUGUI champOverTxt;

    [SerializeField]
    private Button btnChangeStage;

    [SerializeField]
    private Button btnStart;

    [SerializeField]
    private Sprite toGroupsSpr;

    [SerializeField]
    private Sprite toPlayOffSpr;

    [SerializeField, Header("Group Stage")]
    private List<GroupView> groupViews;

    [SerializeField]
    private WCTableScroll scrollGroupStage;

    [SerializeField, Header("Play-Off Stage")]
    private List<GameView> gameViews;

    [SerializeField]
    private WCPlayOffScroll scrollPlayOffStage;

    [SerializeField]
    private ChampionView finalGameWinnerView;

    [SerializeField]
    private ChampionView thirdPlaceGameWinnerView;

    [SerializeField]
    private ChampionView firstPlaceView;

    [SerializeField]
    private ChampionView secondPlaceView;

    [SerializeField]
    private ChampionView thirdPlaceView;

    /// <summary>
    /// Index into groupLetters and the group-stage scroll pages. SetPlayerGroupAndStage sets it.
    /// </summary>
    private int playerGroup = 0;

    /// <summary>
    /// Play-off scroll page, computed as wcStage minus 3, so round of 16 is 0 and the final or
    /// third-place round is 3.
    /// </summary>
    private int playerPlayOffStage = 0;

    private State currentState = State.group;

    enum State
    {
        group,
        playOff,
    };

    /// <summary>
    /// Character j names the group shown by groupViews[j], so groupViews must not hold more entries
    /// than there are letters here.
    /// </summary>
    private string groupLetters = "ABCDEFGH";

    /// <summary>
    /// Indexed by wcStage, so indices 0 to 2 share the group-stage label. RefreshUI uses index 6
    /// for the final and index 7 for the third-place game, both at stage 6.
    /// </summary>
    private List<string> stageTxts = new List<string>()
    {
        "GroupStage",
        "GroupStage",
        "GroupStage",
        "RounfOf16",
        "Quarter-Finals",
        "Semi-Finals",
        "Final",
        "3RDPlace",
    };

    private void Start()
    {
    }


    /// <summary>
    /// Adding the listener here and removing it in OnDisable keeps ChangeStage from being
    /// registered twice after the object is re-enabled.
    /// </summary>
    private void OnEnable()
    {
        this.btnChangeStage.onClick.AddListener(ChangeStage);
    }

    private void OnDisable()
    {
        this.btnChangeStage.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Plays the UI click through the Wwise sound engine and flips between the two views. It
    /// redraws without showPlayer, so both scroll positions stay where the user left them.
    /// </summary>
    private void ChangeStage()
    {
        AkSoundEngine.PostEvent("ButtonUI", this.gameObject);

        if (currentState == State.group)
        {
            currentState = State.playOff;
        }
        else
        {
            currentState = State.group;
        }
        RefreshUI();
    }

    /// <summary>
    /// Rebuilds every visible label from userConfig. With showPlayer it first recomputes the
    /// player's group and play-off round, snaps both scrolls there, and may switch currentState.
    /// The header, the next-match line and the results text are always updated, but only the active
    /// panel's rows are refreshed.
    /// </summary>
    public void RefreshUI(bool showPlayer = false)
    {
        string playerTeamId = MainRoot.Instance.userConfig.wcPlayerTeamId;
        string enemyTeamId = MainRoot.Instance.userConfig.wcEnemyTeamId;
        List<Game> wcPlayOffGames = MainRoot.Instance.userConfig.wcPlayOffGames;
        int stage = MainRoot.Instance.userConfig.wcStage;

        if (showPlayer)
        {
            SetPlayerGroupAndStage();
            this.scrollGroupStage.MoveTo(playerGroup);
            this.scrollPlayOffStage.MoveTo(playerPlayOffStage);
        }
        // The play-off view has nothing to show until the group stage ends. Before that the button
        // is disabled and drawn at alpha 150 of 255.
        if (stage > 2)
        {
            this.btnChangeStage.interactable = true;
            Color32 color = Color.white;
            this.btnChangeStage.image.color = color;
        } else
        {
            this.btnChangeStage.interactable = false;
            Color32 color = Color.white;
            color.a = 150;
            this.btnChangeStage.image.color = color;
        }

        // Once wcStage reaches 7 there are no matches left, so the start button is hidden.
        btnStart.gameObject.SetActive(stage < 7);

        // If a team id is not found, its name stays null, which string concatenation turns into an
        // empty string in the next-match line.
        string playerNameWithFlag = null;
        Team playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == playerTeamId);
        if (playerTeam != null)
        {
            playerNameWithFlag = "<sprite name=" + playerTeam.id + "> " + playerTeam.name;
        }

        string enemyNameWithFlag = null;
        Team enemyTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == enemyTeamId);
        if (enemyTeam != null)
        {
            enemyNameWithFlag = "<sprite name=" + enemyTeam.id + "> " + enemyTeam.name;
        }

        var nextMatch = LeanLocalization.GetTranslationText("NextMatch");
        var VS = LeanLocalization.GetTranslationText("VS");
        this.nextMatchTxt.text = nextMatch + " " + playerNameWithFlag + " " + VS + " " + enemyNameWithFlag;
  
        
        Team champion = null;
        Team second = null;
        Team third = null;
        Team fourth = null;

        if (stage < 6)
        {
            this.stageTxt.gameObject.SetActive(true);
            this.nextMatchTxt.gameObject.SetActive(true);
            this.champOverTxt.gameObject.SetActive(false);

            this.stageTxt.text = LeanLocalization.GetTranslationText(stageTxts[stage]);
            // For stages 0 to 2 the matchday number is stage plus 1, so stage 1 reads as Matchday
            // 2.
            if (stage == 0)
            {
                this.stageTxt.text += ", " + LeanLocalization.GetTranslationText("Matchday") + " 1";
            }
            if (stage == 1)
            {
                this.stageTxt.text += ", " + LeanLocalization.GetTranslationText("Matchday") + " 2";
            }
            if (stage == 2)
            {
                this.stageTxt.text += ", " + LeanLocalization.GetTranslationText("Matchday") + " 3";
            }
        } else if (stage == 6)
        {
            this.stageTxt.gameObject.SetActive(true);
            this.nextMatchTxt.gameObject.SetActive(true);
            this.champOverTxt.gameObject.SetActive(false);
            // The player's team being at index 0 or 1 of wcPlayOffTeams picks the final label. Any
            // other position picks the third-place label.
            if (MainRoot.Instance.userConfig.wcPlayOffTeams[0].id == playerTeamId ||
                MainRoot.Instance.userConfig.wcPlayOffTeams[1].id == playerTeamId)
            {
                this.stageTxt.text = LeanLocalization.GetTranslationText(stageTxts[6]);
            }
            else
            {
                this.stageTxt.text = LeanLocalization.GetTranslationText(stageTxts[7]);
            }
        } else if (stage > 6)
        {
            // The last two play-off games must be the final and then the third-place game.
            // Placings are read from those two positions only.
            var final = wcPlayOffGames[wcPlayOffGames.Count - 2];
            var thirdPlaceGame = wcPlayOffGames[wcPlayOffGames.Count - 1];
            this.stageTxt.gameObject.SetActive(false);
            this.nextMatchTxt.gameObject.SetActive(false);
            this.champOverTxt.gameObject.SetActive(true);
            Team winnerFinal = final.GetWinner();
            if (winnerFinal.id == final.team1.id)
            {
                champion = final.team1;
                second = final.team2;
            }
            else
            {
                champion = final.team2;
                second = final.team1;
            }
            Team winnerThird = thirdPlaceGame.GetWinner();
            if (winnerThird.id == thirdPlaceGame.team1.id)
            {
                third = thirdPlaceGame.team1;
                fourth = thirdPlaceGame.team2;
            }
            else
            {
                third = thirdPlaceGame.team2;
                fourth = thirdPlaceGame.team1;
            }
            // Only champion, second and third get their own message. Every other placing, fourth
            // included, shows the loss text.
            if (playerTeamId == champion.id)
            {
                this.champOverTxt.text = LeanLocalization.GetTranslationText("YouWon");
            } else if (playerTeamId == second.id)
            {
                this.champOverTxt.text = LeanLocalization.GetTranslationText("You've placed 2");
            } else if (playerTeamId == third.id)
            {
                this.champOverTxt.text = LeanLocalization.GetTranslationText("You've placed 3");
            } else
            {
                this.champOverTxt.text = LeanLocalization.GetTranslationText("World Cup Lose");
            }

        }

        // Group view: shows the four top-ranked teams of each group for every entry in groupViews.
        if (currentState == State.group)
        {
            this.groupStagePanel.SetActive(true);
            this.playOffStagePanel.SetActive(false);
            this.btnChangeStage.image.sprite = this.toPlayOffSpr;
            var teams = MainRoot.Instance.userConfig.wcTeams;

            for (int j = 0; j < this.groupViews.Count; j++)
            {
                // Each group must hold at least four teams, because the row loop below reads
                // indices 0 to 3 without checking.
                List<Team> groupTeams = teams.FindAll(t => t.group == this.groupLetters[j].ToString());
                // Ranks by points, then goal difference, then rating, all descending. Two teams
                // level on points are therefore separated by goal difference before rating.
                groupTeams = groupTeams.OrderByDescending(t => t.CalculatePoints()).ThenByDescending(t => t.goalsDiff).ThenByDescending(t => t.rating).ToList();

                for (int i=0; i<4; i++)
                {
                    this.groupViews[j].teamViews[i].teamName.text = groupTeams[i].name;
                    this.groupViews[j].teamViews[i].won.text = groupTeams[i].wins.ToString();
                    this.groupViews[j].teamViews[i].draw.text = groupTeams[i].draws.ToString();
                    this.groupViews[j].teamViews[i].lost.text = groupTeams[i].loses.ToString();
                    this.groupViews[j].teamViews[i].goalDifference.text = groupTeams[i].goalsDiff.ToString();
                    this.groupViews[j].teamViews[i].points.text = groupTeams[i].CalculatePoints().ToString();
                    // The highlight image is turned on only on the player's own row.
                    this.groupViews[j].teamViews[i].image.enabled = groupTeams[i].id == playerTeamId;
                    this.groupViews[j].teamViews[i].flag.sprite = ServiceSprites.Instance.GetFlag(groupTeams[i].id);
                    // Rows 2 and 3 are the teams that do not go through. After the group stage
                    // they are faded to alpha 150, keeping their existing RGB. Earlier they are
                    // reset to white so fading from another state does not linger.
                    if (i > 1)
                    {
                        if (stage > 2)
                        {
                            Color32 color = this.groupViews[j].teamViews[i].teamName.color;
                            color.a = 150;
                            this.groupViews[j].teamViews[i].teamName.color = color;
                            this.groupViews[j].teamViews[i].won.color = color;
                            this.groupViews[j].teamViews[i].draw.color = color;
                            this.groupViews[j].teamViews[i].lost.color = color;
                            this.groupViews[j].teamViews[i].goalDifference.color = color;
                            this.groupViews[j].teamViews[i].points.color = color;
                        } else
                        {
                            Color32 color = Color.white;
                            this.groupViews[j].teamViews[i].teamName.color = color;
                            this.groupViews[j].teamViews[i].won.color = color;
                            this.groupViews[j].teamViews[i].draw.color = color;
                            this.groupViews[j].teamViews[i].lost.color = color;
                            this.groupViews[j].teamViews[i].goalDifference.color = color;
                            this.groupViews[j].teamViews[i].points.color = color;
                        }
                    }

                }
            }
        }
        else if (currentState == State.playOff)
        {
            // Play-off view: gameViews[i] shows wcPlayOffGames[i], so gameViews needs at least as
            // many entries as there are games. Each view's stage field decides whether its score
            // is pending, final or left alone.
            this.groupStagePanel.SetActive(false);
            this.playOffStagePanel.SetActive(true);
            this.btnChangeStage.image.sprite = this.toGroupsSpr;
            for (int i = 0; i < wcPlayOffGames.Count; i++)
            {
                this.gameViews[i].team1Name.text = wcPlayOffGames[i].team1.name;
                this.gameViews[i].team2Name.text = wcPlayOffGames[i].team2.name;
                // The game being played at the current stage shows dashes. Games of later rounds
                // (a view stage above wcStage) keep whatever score text they already have.
                if (stage == this.gameViews[i].stage)
                {
                    this.gameViews[i].team1Score.text = "-";
                    this.gameViews[i].team2Score.text = "-";
                } else if (stage > this.gameViews[i].stage)
                {
                    // In a decided game the losing side's name and score are faded to alpha 150.
                    if (wcPlayOffGames[i].team1Score > wcPlayOffGames[i].team2Score)
                    {
                        Color32 color = this.gameViews[i].team2Name.color;
                        color.a = 150;
                        this.gameViews[i].team2Name.color = color;
                        Color32 color2 = this.gameViews[i].team2Score.color;
                        color2.a = 150;
                        this.gameViews[i].team2Score.color = color2;
                        this.gameViews[i].team1Score.text = wcPlayOffGames[i].team1Score.ToString();
                        this.gameViews[i].team2Score.text = wcPlayOffGames[i].team2Score.ToString();
                    } else if (wcPlayOffGames[i].team2Score > wcPlayOffGames[i].team1Score)
                    {
                        Color32 color = this.gameViews[i].team1Name.color;
                        color.a = 150;
                        this.gameViews[i].team1Name.color = color;
                        Color32 color2 = this.gameViews[i].team1Score.color;
                        color2.a = 150;
                        this.gameViews[i].team1Score.color = color2;
                        this.gameViews[i].team1Score.text = wcPlayOffGames[i].team1Score.ToString();
                        this.gameViews[i].team2Score.text = wcPlayOffGames[i].team2Score.ToString();
                    } else
                    {
                        // A drawn game shows the shootout in brackets. For example, 1-1 with a 4-3
                        // shootout reads "1(4)" against "1(3)", and team2 is faded. If the
                        // shootout scores are also equal, team1 is the one faded.
                        this.gameViews[i].team1Score.text = wcPlayOffGames[i].team1Score.ToString() + "(" + wcPlayOffGames[i].team1ShootOutScore + ")";
                        this.gameViews[i].team2Score.text = wcPlayOffGames[i].team2Score.ToString() + "(" + wcPlayOffGames[i].team2ShootOutScore + ")";

                        if (wcPlayOffGames[i].team1ShootOutScore > wcPlayOffGames[i].team2ShootOutScore)
                        {
                            Color32 color = this.gameViews[i].team2Name.color;
                            color.a = 150;
                            this.gameViews[i].team2Name.color = color;
                            Color32 color2 = this.gameViews[i].team2Score.color;
                            color2.a = 150;
                            this.gameViews[i].team2Score.color = color2;
                        } else
                        {
                            Color32 color = this.gameViews[i].team1Name.color;
                            color.a = 150;
                            this.gameViews[i].team1Name.color = color;
                            Color32 color2 = this.gameViews[i].team1Score.color;
                            color2.a = 150;
                            this.gameViews[i].team1Score.color = color2;
                        }
                    }
                }
                this.gameViews[i].playerHighLight1.enabled = playerTeamId == wcPlayOffGames[i].team1.id;
                this.gameViews[i].playerHighLight2.enabled = playerTeamId == wcPlayOffGames[i].team2.id;

                this.gameViews[i].team1Flag.enabled = true;
                this.gameViews[i].team1Flag.sprite = ServiceSprites.Instance.GetFlag(wcPlayOffGames[i].team1.id);
                this.gameViews[i].team2Flag.enabled = true;
                this.gameViews[i].team2Flag.sprite = ServiceSprites.Instance.GetFlag(wcPlayOffGames[i].team2.id);



            }

            // champion, second and third are set only in the stage > 6 branch above, so this fills
            // the winner and podium views only after the tournament ends.
            if (stage > 6 && champion != null && second != null && third != null)
            {
                finalGameWinnerView.teamName.text = champion.name;
                thirdPlaceGameWinnerView.teamName.text = third.name;

                firstPlaceView.teamName.text = champion.name;
                secondPlaceView.teamName.text = second.name;
                thirdPlaceView.teamName.text = third.name;

                finalGameWinnerView.playerHighLight.enabled = playerTeamId == champion.id;
                thirdPlaceGameWinnerView.playerHighLight.enabled = playerTeamId == third.id;

                firstPlaceView.playerHighLight.enabled = playerTeamId == champion.id;
                secondPlaceView.playerHighLight.enabled = playerTeamId == second.id;
                thirdPlaceView.playerHighLight.enabled = playerTeamId == third.id;

                finalGameWinnerView.flag.enabled = true;
                finalGameWinnerView.flag.sprite = ServiceSprites.Instance.GetFlag(champion.id);

                thirdPlaceGameWinnerView.flag.enabled = true;
                thirdPlaceGameWinnerView.flag.sprite = ServiceSprites.Instance.GetFlag(third.id);

                firstPlaceView.flag.enabled = true;
                firstPlaceView.flag.sprite = ServiceSprites.Instance.GetFlag(champion.id);

                secondPlaceView.flag.enabled = true;
                secondPlaceView.flag.sprite = ServiceSprites.Instance.GetFlag(second.id);

                thirdPlaceView.flag.enabled = true;
                thirdPlaceView.flag.sprite = ServiceSprites.Instance.GetFlag(third.id);

            }

        }
    }

    /// <summary>
    /// Finds which group page and play-off page to open for the player's team, and which view to
    /// start in. The player's team must exist in wcTeams, because its group is read without a null
    /// check. If no letter matches, playerGroup ends at groupLetters.Length.
    /// </summary>
    private void SetPlayerGroupAndStage()
    {
        currentState = State.group;
        string playerTeamId = MainRoot.Instance.userConfig.wcPlayerTeamId;
        Team playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == playerTeamId);
        playerGroup = 0;
        while (playerGroup < this.groupLetters.Length)
        {
            if (playerTeam.group == this.groupLetters[playerGroup].ToString())
            {
                break;
            }
            playerGroup++;
        }

        // During the play-offs the current round is shown. For example, wcStage 4 (quarter-finals)
        // gives page 1.
        if (MainRoot.Instance.userConfig.wcStage > 2)
        {
            currentState = State.playOff;
            playerPlayOffStage = MainRoot.Instance.userConfig.wcStage - 3;
            // Once the tournament is over, the scan starts at the last game and looks backwards,
            // so it opens the round of the player's last match. A quarter-final exit (game stage
            // 4) gives page 1. A team that never reached the play-offs keeps -1, which falls back
            // to the last page and the group view.
            if (MainRoot.Instance.userConfig.wcStage > 6)
            {
                playerPlayOffStage = -1;
                for (int i = MainRoot.Instance.userConfig.wcPlayOffGames.Count - 1; i >= 0; i--)
                {
                    var game = MainRoot.Instance.userConfig.wcPlayOffGames[i];
                    if (game.team1.id == playerTeamId || game.team2.id == playerTeamId)
                    {
                        playerPlayOffStage = game.stage - 3;
                        break;
                    }
                }
                if (playerPlayOffStage == -1)
                {
                    playerPlayOffStage = 3;
                    currentState = State.group;
                }
            }
        }

    }

    /// <summary>
    /// RefreshUI runs before the panel becomes active, so the content is already up to date on the
    /// first frame it is shown.
    /// </summary>
    public void TogglePanel(bool _state = true)
    {
        if (_state == true)
        {
            RefreshUI(true);
            // The rate-us prompt opens only after the tournament, only when it has not been turned
            // off and no reward is pending, and only if the player's team is in wcPlayOffTeams.
            if (MainRoot.Instance.userConfig.stopShowingRateUs == false &&
                MainRoot.Instance.userConfig.wcRewardIsReady == false &&
                MainRoot.Instance.userConfig.wcStage > 6)
            {
                Team playerChampTeam = MainRoot.Instance.userConfig.wcPlayOffTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
                if (playerChampTeam != null)
                {
                    rateUs.OpenPanel();
                }
            }
        }

        this.panel.SetActive(_state);
    }
}
