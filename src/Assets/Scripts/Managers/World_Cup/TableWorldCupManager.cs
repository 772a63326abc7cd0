/*
 * Runs a saved World Cup tournament on the table screen. All tournament state lives in
 * MainRoot.Instance.userConfig: the team lists, playoff teams and games, the stage counter, and
 * the player and enemy ids. Start either builds a fresh tournament and calls SetUpWorldCup, or,
 * after the player's match has finished, calls GenerateGames. GenerateGames simulates the other
 * matches of that round through PlayGame, Win and Draw, advances the stage, has GeneratePlayOff
 * seed the next knockout round and has SetEnemyTeam store the player's next opponent. Stages 0 to
 * 2 are group rounds, 3 to 6 knockout rounds, and 7 means the tournament is over.
 */
using Firebase.Analytics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TableWorldCupManager : MonoBehaviour 
{
    [SerializeField] private WCTable tableUI;
    [SerializeField] private Button btnStart;
    [SerializeField] private Button btnNewWorldCup;
    [SerializeField] private PopUpUI popUp;
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject popUpPanel;
    [SerializeField] private GameObject rateUsPanel;

    /// <summary>
    /// These point at the lists held in userConfig, so changes made here are part of the saved
    /// config; playOffTeams is re-pointed whenever GeneratePlayOff stores a new round list there.
    /// </summary>
    private List<Team> teams;
    private List<Game> playOffGames;
    private List<Team> playOffTeams;

    /// <summary>
    /// Number of groups; GROUPS gives their one-letter names by index 0 to MAX_GROUP - 1, so its
    /// length must match.
    /// </summary>
    private const int MAX_GROUP = 8;
    private const string GROUPS = "ABCDEFGH";

    /// <summary>
    /// Stage 3 is the round of 16 (GeneratePlayOff builds 16 slots for it), 4 the quarterfinals, 5
    /// the semifinals and 6 the final plus third-place match.
    /// </summary>
    public int stage
    {
        get { return MainRoot.Instance.userConfig.wcStage; }
        private set { MainRoot.Instance.userConfig.wcStage = value; }
    }

    private void OnEnable()
    {
        // The start button is wired only while matches remain; NewWorldCup wires it again when a
        // finished tournament is restarted.
        if(stage < 7)
        {
            btnStart.onClick.AddListener(StartGame);
        }

        btnNewWorldCup.onClick.AddListener(NewWorldCup);
    }

    private void OnDisable() 
	{
        btnStart.onClick.RemoveAllListeners();
        btnNewWorldCup.onClick.RemoveAllListeners();
    }

    private void Start()
    {
        // Makes the table run at normal speed whatever time scale the previous scene left behind.
        Time.timeScale = 1.0f;

        //если первый запуск турнира
        teams = MainRoot.Instance.userConfig.wcTeams;
        playOffGames = MainRoot.Instance.userConfig.wcPlayOffGames;
        playOffTeams = MainRoot.Instance.userConfig.wcPlayOffTeams;

        // Fresh tournament: only XML teams with a group other than NONE are copied, the playoff
        // slots are pre-filled with null so GeneratePlayOff can place seeds by index, and the
        // stage restarts at 0.
        if (MainRoot.Instance.userConfig.isWorldCupInProgress == false)
        {
            MainRoot.Instance.userConfig.wcTeams = new List<Team>();
            teams = MainRoot.Instance.userConfig.wcTeams;
            for (int i = 0; i < ServiceXML.Instance.teams.Count; i++)
            {
                if(ServiceXML.Instance.teams[i].group != "NONE")
                {
                    teams.Add(new Team(ServiceXML.Instance.teams[i]));
                }
            }
            playOffGames.Clear();
            playOffTeams.Clear();
            // 16 slots, two qualifiers from each of the MAX_GROUP groups.
            for (int i = 0; i < MAX_GROUP * 2; i++)
            {
                playOffTeams.Add(null);
            }

            stage = 0;
            MainRoot.Instance.userConfig.wcIsMatchFinished = false;

            SetUpWorldCup();
        }
        else
        {
            // The player's match of the current round has been played, so the rest of that round
            // is simulated and the stage moves on.
            if(MainRoot.Instance.userConfig.wcIsMatchFinished)
            {
                GenerateGames();
                MainRoot.Instance.userConfig.wcIsMatchFinished = false;

                // If the player's team is not among the teams of the new knockout round, it is
                // out, and every remaining round up to stage 7 is simulated at once.
                if (stage > 2 && stage < 7)
                {
                    Team playerTeam = playOffTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
                    if (playerTeam == null)
                    {
                        GenerateNotFinishedGames();
                    }
                }
            }

            tableUI.TogglePanel();
        }
    }

    private void SetUpWorldCup()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        //получаем id командыигрока
        Team playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId);
        if (playerTeam == null)
        {
            playerTeam = MainRoot.Instance.userConfig.wcTeams.Find(t => t.id == "Panama");
            playerTeam.SetId(MainRoot.Instance.userConfig.wcPlayerTeamId);
            string localizedName = ServiceXML.Instance.crazyTeams.Find(t => t.id == MainRoot.Instance.userConfig.wcPlayerTeamId).name;
            playerTeam.SetLocalizedName(localizedName);
        }
        playerTeam.SetPlayerRating();

        // Each distinct chosen team counts once toward the achievement; nothing is tracked while
        // wcChoosenTeams is null.
        if (MainRoot.Instance.userConfig.wcChoosenTeams != null && !MainRoot.Instance.userConfig.wcChoosenTeams.Contains(playerTeam.id))
        {
            ServiceGooglePlay.Instance.IncrementAchievement("YOUR_WC_TEAMS_ACHIEVEMENT_ID", 1);
            MainRoot.Instance.userConfig.wcChoosenTeams.Add(playerTeam.id);
        }

        MainRoot.Instance.userConfig.isWorldCupInProgress = true;

        // Runs after the player team exists under the player's id, because SetEnemyTeam finds the
        // player's group by that id.
        SetEnemyTeam();

        mainPanel.SetActive(true);
        tableUI.TogglePanel();

        // Falls back to the default ball and field names when none were chosen for the World Cup.
        if(MainRoot.Instance.userConfig.currentBallWC == null)
        {
            MainRoot.Instance.userConfig.currentBallWC = "DefaultBall";
        }

        if(MainRoot.Instance.userConfig.currentFieldWC == null)
        {
            MainRoot.Instance.userConfig.currentFieldWC = "DefaultField";
        }
    }

    private void StartGame()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        // Loads the match scene in World Cup mode; an interstitial is shown only when isTutorial
        // is set and the ads rate is above 1, and the banner is destroyed in every case.
        Preloader.tutorialMode = TutorialMode.WC;
        Preloader.Instance.LoadNewScene("WorldCup", 2);
        FirebaseAnalytics.SetCurrentScreen("WorldCup", "WorldCup");
        Fabric.Crashlytics.Crashlytics.Log("start_wc_match");
        if (MainRoot.Instance.userConfig.isTutorial && ServiceFirebaseAnalytics.Instance.GetAdsRate() > 1)
        {
            ServiceIronSource.Instance.CallShowInterstitial();
        }
        ServiceIronSource.Instance.CallDestroyBanner();
    }

    /// <summary>
    /// Stores the player's next opponent in wcEnemyTeamId. In group rounds it follows the same
    /// schedule by position in the group as GenerateGames (round 0: 0-1 and 2-3, round 1: 0-2 and
    /// 1-3, round 2: 0-3 and 1-2), so the two must stay in step. In knockout rounds it takes the
    /// other side of the player's game at the current stage, and the id stays null when the player
    /// has no game there.
    /// </summary>
    private void SetEnemyTeam()
    {
        string userTeamId = MainRoot.Instance.userConfig.wcPlayerTeamId;
        string userEnemyTeamId = null;
        // group phase
        if(stage < 3)
        {
            string playerGroup = teams.Find(t => t.id == userTeamId).group;
            // Group positions come from the order of the teams list, which GenerateGames reads the
            // same way.
            List<Team> groupTeams = teams.FindAll(t => t.group == playerGroup);
            
            if (stage == 0)
            {
                if (userTeamId == groupTeams[0].id)//0 -> 1
                {
                    userEnemyTeamId = groupTeams[1].id;
                }
                else if (userTeamId == groupTeams[1].id)//1 -> 0
                {
                    userEnemyTeamId = groupTeams[0].id;
                }
                else if (userTeamId == groupTeams[2].id)//2 -> 3
                {
                    userEnemyTeamId = groupTeams[3].id;
                }
                else if (userTeamId == groupTeams[3].id)//3 -> 2
                {
                    userEnemyTeamId = groupTeams[2].id;
                }
            }

            if (stage == 1)
            {
                if (userTeamId == groupTeams[0].id)//0 -> 2
                {
                    userEnemyTeamId = groupTeams[2].id;
                }
                else if (userTeamId == groupTeams[1].id)//1 -> 3
                {
                    userEnemyTeamId = groupTeams[3].id;
                }
                else if (userTeamId == groupTeams[2].id)//2 -> 0
                {
                    userEnemyTeamId = groupTeams[0].id;
                }
                else if (userTeamId == groupTeams[3].id)//3 -> 1
                {
                    userEnemyTeamId = groupTeams[1].id;
                }
            }

            if (stage == 2)
            {
                if (userTeamId == groupTeams[0].id)//0 -> 3
                {
                    userEnemyTeamId = groupTeams[3].id;
                }
                else if (userTeamId == groupTeams[1].id)//1 -> 2
                {
                    userEnemyTeamId = groupTeams[2].id;
                }
                else if (userTeamId == groupTeams[2].id)//2 -> 1
                {
                    userEnemyTeamId = groupTeams[1].id;
                }
                else if (userTeamId == groupTeams[3].id)//3 -> 0
                {
                    userEnemyTeamId = groupTeams[0].id;
                }
            }
        }
        else // play off
        {
            // playOffGames keeps the games of every knockout round, so the lookup filters by stage
            // as well as by team.
            Game currentGame = playOffGames.Find(g => g.stage == stage && ((g.team1.id == userTeamId) || (g.team2.id == userTeamId)));
            if (currentGame != null)
            {
                if (userTeamId == currentGame.team1.id)
                {
                    userEnemyTeamId = currentGame.team2.id;
                }
                else if (userTeamId == currentGame.team2.id)
                {
                    userEnemyTeamId = currentGame.team1.id;
                }
            }
        }
        MainRoot.Instance.userConfig.wcEnemyTeamId = userEnemyTeamId;
    }

    private void NewWorldCup()
    {
        AkSoundEngine.PostEvent("ButtonUI", gameObject);
        // On confirm the progress flags are cleared and Start runs again, which then takes its
        // fresh-tournament path.
        popUp.OpenQuestion(Lean.Localization.LeanLocalization.GetTranslationText("WCProgress lost"), () => 
        {
            MainRoot.Instance.userConfig.isWorldCupInProgress = false;
            MainRoot.Instance.userConfig.wcRewardIsReady = false;
            Fabric.Crashlytics.Crashlytics.Log("start_wc");
            // OnEnable skipped the start button at stage 7, so it is wired here; removing
            // listeners first avoids adding StartGame twice.
            if (stage >= 7)
            {
                btnStart.onClick.RemoveAllListeners();
                btnStart.onClick.AddListener(StartGame);
            }
            Start();
        });
    }

    /// <summary>
    /// Simulates every remaining round once the player is out, then refreshes the table.
    /// </summary>
    private void GenerateNotFinishedGames()
    {
        while (stage < 7)
        {
            GenerateGames();
        }
        tableUI.RefreshUI(true);
    }

    /// <summary>
    /// Simulates one round for every match except the player's, then increments stage, reports the
    /// level, seeds the next knockout round and updates the enemy. Does nothing once stage is past
    /// 6.
    /// </summary>
    private void GenerateGames()
    {
        if(stage > 6)
        {
            return;
        }
        // 1 2 3 - group phase
        if (stage < 3)
        {
            // Each group is read by its letter, and four teams are indexed in list order.
            for(int i = 0; i < MAX_GROUP; i++)
            {
                List<Team> localTeams = teams.FindAll(t => t.group == GROUPS[i].ToString());
                switch (stage)
                {
                    case 0:
                        PlayGame(localTeams[0], localTeams[1]);
                        PlayGame(localTeams[2], localTeams[3]);
                        break;
                    case 1:
                        PlayGame(localTeams[0], localTeams[2]);
                        PlayGame(localTeams[1], localTeams[3]);
                        break;
                    case 2:
                        PlayGame(localTeams[0], localTeams[3]);
                        PlayGame(localTeams[1], localTeams[2]);
                        break;
                }
            }
        }

        //  4 1/8, 5 1/4, 6 1/2 отборочные раунды, 7 - финал
        List<Team> winners = null; 
        if(stage > 2)
        {
            winners = new List<Team>();
            // Knockout pairs are consecutive slots (0 against 1, 2 against 3, and so on), so
            // winners keeps bracket order.
            for (int i = 0; i < playOffTeams.Count; i += 2)
            {
                Team winner = PlayGame(playOffTeams[i], playOffTeams[i + 1]);
                winners.Add(winner);
            }

            // In the semifinal round the two losers are appended after the two winners, giving
            // winner, winner, loser, loser, which stage 6 turns into a final and a third-place
            // match.
            if (stage == 5)
            {
                foreach(Team team in playOffTeams)
                {
                    if(!winners.Contains(team))
                    {
                        winners.Add(team);
                    }
                }
            }
        }

        stage++;

        // The level combines difficulty and stage: complexity 1 and new stage 4 give 1 * 7 + 4 =
        // 11.
        ServiceFirebaseAnalytics.Instance.LogLevelUpWC(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + stage);
        ServiceGameAnalytics.Instance.LogLevelUpWC(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + stage);
        ServiceFacebook.Instance.LogLevelUpWC(MainRoot.Instance.userConfig.wcCurrentComplexity * 7 + stage);

        // stage is already incremented here, so GeneratePlayOff works on the round about to be
        // played.
        if (stage > 2 && stage < 7)
        {
            GeneratePlayOff(winners);
        }

        if (stage < 7)
        {
            SetEnemyTeam();
        }
    }

    /// <summary>
    /// Builds the bracket for the round that stage now names and appends one Game per consecutive
    /// pair of playOffTeams to playOffGames. winners is read only for stages 4 to 6 and must be in
    /// the order GenerateGames produced.
    /// </summary>
    private void GeneratePlayOff(List<Team> winners = null)
    {
        // play off
        if (stage == 3) // group stage to 1/8
        {
            for (int i = 0; i < MAX_GROUP; i++)
            {
                List<Team> localTeams = teams.FindAll(t => t.group == GROUPS[i].ToString());

                // Group ranking is by points, then goal difference, then rating, all descending,
                // and the top two qualify.
                localTeams = localTeams.OrderByDescending(t => t.CalculatePoints()).ThenByDescending(t => t.goalsDiff).ThenByDescending(t => t.rating).ToList();
                // Winners and runners-up of neighbouring groups cross. Group A's winner in slot 2
                // meets group B's runner-up in slot 3, and group C's winner in slot 0 meets group
                // D's runner-up in slot 1.
                switch (i)
                {
                    case 0:
                        playOffTeams[2] = localTeams[0];
                        playOffTeams[5] = localTeams[1];
                        break;
                    case 1:
                        playOffTeams[4] = localTeams[0];
                        playOffTeams[3] = localTeams[1];
                        break;
                    case 2:
                        playOffTeams[0] = localTeams[0];
                        playOffTeams[7] = localTeams[1];
                        break;
                    case 3:
                        playOffTeams[6] = localTeams[0];
                        playOffTeams[1] = localTeams[1];
                        break;
                    case 4:
                        playOffTeams[8] = localTeams[0];
                        playOffTeams[13] = localTeams[1];
                        break;
                    case 5:
                        playOffTeams[12] = localTeams[0];
                        playOffTeams[9] = localTeams[1];
                        break;
                    case 6:
                        playOffTeams[10] = localTeams[0];
                        playOffTeams[15] = localTeams[1];
                        break;
                    case 7:
                        playOffTeams[14] = localTeams[0];
                        playOffTeams[11] = localTeams[1];
                        break;
                }
            }
        }
        if (stage == 4) // 1/8 to 1/4
        {
            // A new list is stored back in userConfig, so the saved bracket holds only this round;
            // quarterfinal pairs are winners 1-0, 4-5, 6-7 and 2-3.
            MainRoot.Instance.userConfig.wcPlayOffTeams = new List<Team>();
            playOffTeams = MainRoot.Instance.userConfig.wcPlayOffTeams;
            playOffTeams.Add(winners[1]);
            playOffTeams.Add(winners[0]);
            playOffTeams.Add(winners[4]);
            playOffTeams.Add(winners[5]);
            playOffTeams.Add(winners[6]);
            playOffTeams.Add(winners[7]);
            playOffTeams.Add(winners[2]);
            playOffTeams.Add(winners[3]);
        }
        if (stage == 5) // 1/4 to 1/2
        {
            MainRoot.Instance.userConfig.wcPlayOffTeams = new List<Team>();
            playOffTeams = MainRoot.Instance.userConfig.wcPlayOffTeams;
            // Semifinals pair quarterfinal winners 0-1 and 3-2.
            playOffTeams.Add(winners[0]);
            playOffTeams.Add(winners[1]);
            playOffTeams.Add(winners[3]);
            playOffTeams.Add(winners[2]);
        }
        if (stage == 6) // 1/2 to final
        {
            MainRoot.Instance.userConfig.wcPlayOffTeams = new List<Team>();
            playOffTeams = MainRoot.Instance.userConfig.wcPlayOffTeams;
            // Entries 0 and 1 are the semifinal winners (final); entries 2 and 3 are the losers
            // (third-place match).
            playOffTeams.Add(winners[0]);
            playOffTeams.Add(winners[1]);
            playOffTeams.Add(winners[2]);
            playOffTeams.Add(winners[3]);
        }

        for (int i = 0; i < playOffTeams.Count; i += 2)
        {
            playOffGames.Add(new Game(playOffTeams[i], playOffTeams[i + 1], stage));
        }
    }

    /// <summary>
    /// Returns the winner or null. The player's game is not simulated: in group rounds it returns
    /// null, and in knockout rounds it reads the winner from the player's Game for this stage.
    /// Other group games are drawn with chance 1 in 5, since Random.Range(0, 5) yields 0 to 4.
    /// Otherwise team1 wins with probability rating1 / (rating1 + rating2), so ratings 60 and 40
    /// give team1 a 60% chance.
    /// </summary>
    private Team PlayGame(Team team1, Team team2)
    {
        Team winner = null;

        if (team1.id == MainRoot.Instance.userConfig.wcPlayerTeamId || team2.id == MainRoot.Instance.userConfig.wcPlayerTeamId)
        {
            if (stage > 2)
                winner = playOffGames.Find(g => (g.team1.id == MainRoot.Instance.userConfig.wcPlayerTeamId || g.team2.id == MainRoot.Instance.userConfig.wcPlayerTeamId) && g.stage == stage).GetWinner();
            return winner;
        }
        else
        {
            if(stage < 3 &&  UnityEngine.Random.Range(0, 5) == 0)
            {
                Draw(team1, team2);
                return null;
            }
            int pickWinner = UnityEngine.Random.Range(0, team1.rating + team2.rating);
            if (pickWinner < team1.rating)
            {
                Score score = Win(team1, team2);
                if(stage > 2)
                {
                    // The score is stored on the Game holding these same team references, with
                    // team1's goals first, which is why the other branch swaps the score.
                    playOffGames.Find(g => g.stage == stage && g.team1 == team1 && g.team2 == team2).SetScore(score.team1, score.team2, 0, 0);
                }
                return team1;
            }
            else
            {
                Score score = Win(team2, team1);
                if (stage > 2)
                {
                    playOffGames.Find(t => t.stage == stage && t.team1 == team1 && t.team2 == team2).SetScore(score.team2, score.team1, 0, 0);
                }
                return team2;
            }
        }
    }

    /// <summary>
    /// Results are recorded only in group rounds; PlayGame calls this only there.
    /// </summary>
    private void Draw(Team team1, Team team2)
    {
        Score score = ServiceXML.Instance.GetRandomScore(true);
        if (stage < 3)
        {
            team1.SetResult(score.team1, score.team2);
            team2.SetResult(score.team1, score.team2);
        }
    }

    /// <summary>
    /// Takes a random non-draw score and credits score.team1 to the winner. In knockout rounds no
    /// team record changes, and the returned score is stored on the Game by the caller.
    /// </summary>
    private Score Win(Team winner, Team loser)
    {
        
        Score score = ServiceXML.Instance.GetRandomScore(false);

        if (stage < 3)
        {
            winner.SetResult(score.team1, score.team2);
            loser.SetResult(score.team2, score.team1);
        }

        return score;
    }

    void Update()
    {
        // On Android the back button arrives as KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {               
            HardWareBtn();
        }
    }

    /// <summary>
    /// Back closes any open overlay first (settings, pop-up, rate-us and daily reward); only when
    /// none is open does it return to the menu scene.
    /// </summary>
    private void HardWareBtn()
    {
        if(!settingsPanel.activeSelf && !popUpPanel.activeSelf && !rateUsPanel.activeSelf)
        {
            Preloader.Instance.LoadNewScene("Menu", 2);
        }
        else
        {
            settingsPanel.SetActive(false);
            popUp.Close();
            rateUsPanel.SetActive(false);
            DailyRewardManager.Instance.ClosePanel();
        }
    }
}
