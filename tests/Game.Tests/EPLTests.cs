using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The English league's jobs (L1..L4): the table scene "EPLTable" and its match scene "EPL".
    public class EPLTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it after, so the static
        /// tutorialMode is restored after every test.
        /// </summary>
        private readonly TutorialMode tutorialMode = Preloader.tutorialMode;

        public void Dispose() => Preloader.tutorialMode = tutorialMode;

        private static string Scene => SceneManager.GetActiveScene().name;
        private static UserConfig UC => Play.UC;
        /// <summary>
        /// The current season is found by id; Season is null if no season has that id.
        /// </summary>
        private static EPLSeason Season => UC.eplSeasons.Find(s => s.id == UC.eplCurrentSeasonId);
        private static EPLTeam Team(string id) => Season.teams.Find(t => t.id == id);
        private static string Name(string id) => ServiceXML.Instance.GetEPLLocalizedName(id);
        /// <summary>
        /// The player's team may be either side of the match.
        /// </summary>
        private static EPLMatch PlayerMatch(int day) =>
            Season.matchdays.Find(d => d.matchdayNumber == day).matches.Find(m => m.team1.id == UC.eplPlayerTeamId || m.team2.id == UC.eplPlayerTeamId);

        // The first EPL press leads through the tutorial match to the table, with a new season of the default team.
        private static Play ToTable()
        {
            var play = new Play();
            // The tutorial match ends on a goal against; 3.5 s lets the table scene load.
            play.Do("click MainMenu.ePLBtn", "wait 2", "trigger Ball PlayerGate", "wait 3.5");
            Assert.Equal("EPLTable", Scene);
            return play;
        }

        // Plays the matchday's match from the table: the player's and the enemy's goals, the end, back to the table.
        private static string PlayMatch(Play play, int goals, int against, bool back = true)
        {
            // 2.5 s lets the match scene load and kick off.
            play.Do("click EPLTableManager.playBtn", "wait 2.5");
            Assert.Equal("EPL", Scene);
            // EnemyGate takes the player's goals, PlayerGate the enemy's; 4 s after each covers
            // the restart.
            for (int i = 0; i < goals; i++) play.Do("trigger Ball EnemyGate", "wait 4");
            for (int i = 0; i < against; i++) play.Do("trigger Ball PlayerGate", "wait 4");
            // 66 s takes the match past its clock to the end popup.
            var screen = play.Do("wait 66");
            Assert.Contains("endMatchPopup", screen);
            // back: false stays on the end popup, where the rematch button is.
            return back ? play.Do("click EPLManager.backMenu") : screen;
        }

        // The rows as shown: "place. name  games  scored:conceded  points".
        private static List<string> Rows(string screen) =>
            screen.Split('\n').Where(l => l.TrimStart().StartsWith("Row")).Select(l => l.Substring(l.IndexOf(':') + 2).TrimEnd()).ToList();

        /// <summary>
        /// Must match the row format exactly, with two spaces between the fields.
        /// </summary>
        private static string Row(EPLTeam t, int place) =>
            $"{place}. {Name(t.id)}  {t.games}  {t.goalsScored}:{t.goalsConceded}  {t.points}";

        [Fact]
        public void L1_ANewSeasonShowsTheTableAndTheFirstMatchday()
        {
            var play = ToTable();
            var screen = play.Do("screen");
            Assert.False(UC.eplStartNew);
            Assert.Equal((1, 1), (UC.eplSeasons.Count, UC.eplCurrentDay));
            Assert.Equal(ServiceXML.Instance.eplTeams.Select(t => t.id), Season.teams.Select(t => t.id));
            Assert.Equal(ServiceXML.Instance.eplMatchdays.Count, Season.matchdays.Count);
            Assert.Equal("Liverpool", Season.playerTeamId);
            Assert.Equal(20, Rows(screen).Count);
            // With every team on 0 points, Liverpool is listed first.
            Assert.Contains("1. Liverpool  0  0:0  0", Rows(screen));
            Assert.Contains("matchdayNumber: 1", screen);
            foreach (var m in ServiceXML.Instance.eplMatchdays[0].matches)
            {
                Assert.Contains("team1Name: " + Name(m.team1), screen);
                Assert.Contains("team2Name: " + Name(m.team2), screen);
            }
            // Matches not yet played show no score.
            Assert.DoesNotContain("Goals: 0", screen);
            // The player's match is highlighted.
            var views = SceneKit.Get<List<EPLMatchView>>(EngineHost.FindAll<EPLMatchdayView>().First(), "matchViews");
            // Of the matchday's 10 matches, only the first view, the player's, is highlighted.
            Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, 9)), views.Select(v => v.GetComponent<Image>().enabled));
        }

        [Fact]
        public void L2_AWonMatchAndTheSimulatedOthersFillTheTable_TheNextMatchdayComes_AndItContinuesAfterARestart()
        {
            var play = ToTable();
            var coins = UC.softCurrency;
            var screen = PlayMatch(play, 1, 0);
            Assert.Equal("EPLTable", Scene);
            Assert.Equal(coins + 3, UC.softCurrency);
            // The matchday moves on to 2 and the match is no longer marked finished.
            Assert.Equal((2, false, true), (UC.eplCurrentDay, UC.eplMatchIsFinished, UC.eplIsPlaying));
            Assert.Equal((1, 0), (PlayerMatch(1).team1Goals, PlayerMatch(1).team2Goals));
            // The other matches of the day are simulated, so every team has played once.
            Assert.All(Season.teams, t => Assert.Equal(1, t.games));
            Assert.Contains(Rows(screen), r => r.EndsWith(". Liverpool  1  1:0  3"));
            Assert.Contains("matchdayNumber: 2", screen);
            // On matchday 2 Liverpool plays away, as team2.
            Assert.Contains("team2Name: Liverpool", screen);

            play.Restart();
            play.Do("click MainMenu.ePLBtn");
            screen = play.Do("click MainMenu.continueBtn");
            Assert.Equal("EPLTable", Scene);
            Assert.Equal((1, 2), (UC.eplSeasons.Count, UC.eplCurrentDay));
            Assert.Equal(3, Team("Liverpool").points);
            Assert.Contains("matchdayNumber: 2", screen);
        }

        [Fact]
        public void L2_ALostMatchIsReplacedByTheRematch()
        {
            var play = ToTable();
            PlayMatch(play, 0, 1, back: false);
            // The loss counts at once: Norwich gets the 3 points.
            Assert.Equal((0, 3), (Team("Liverpool").points, Team("Norwich").points));
            // The rematch starts at 0:0 without the team intro text.
            var screen = play.Do("click EPLManager.playADS", "wait 3");
            Assert.Contains("scoreGoalText: 0:0", screen);
            Assert.DoesNotContain("team1Txt", screen);
            Assert.Contains("pausePopup", play.Do("key escape"));
            play.Do("key escape", "wait 2", "trigger Ball EnemyGate", "wait 4.5");
            // The enemy kicks off to a bot below the centre line.
            Assert.True(GameManagers.instance.ball.transform.position.y < 0);
            Assert.Contains("Victory", play.Do("wait 62"));
            play.Do("click EPLManager.backMenu");
            // The rematch's win replaces the loss: Norwich loses its 3 points, and Liverpool's
            // games stay at 1.
            Assert.Equal((3, 0, 1), (Team("Liverpool").points, Team("Norwich").points, Team("Liverpool").games));
            Assert.Equal((1, 0), (Team("Liverpool").goalsScored, Team("Liverpool").goalsConceded));

            // A match left by the pause menu carries neither into the next matchday's match nor into a new season's.
            PlayMatch(play, 0, 1, back: false);
            // The rematch is left through the pause menu after a goal.
            play.Do("click EPLManager.playADS", "wait 3", "trigger Ball EnemyGate", "wait 4", "click EPLManager.pauseBtn", "click EPLManager.backBtnPause");
            play.Do("click MainMenu.ePLBtn", "click MainMenu.continueBtn");
            Assert.Equal(3, UC.eplCurrentDay);
            // Leaving by pause counts the day as played (day 3), and the next match still starts
            // at 0:0.
            Assert.Contains("scoreGoalText: 0:0", play.Do("click EPLTableManager.playBtn"));
            play.Do("wait 2.5", "trigger Ball EnemyGate", "wait 4", "click EPLManager.pauseBtn", "click EPLManager.backBtnPause");
            play.Do("click MainMenu.ePLBtn", "click MainMenu.newEPLGameBtn", "click PopUpUI.yesBtn");
            // Confirms at most 5 times, stopping once the scene has left Menu.
            for (int i = 0; i < 5 && Scene == "Menu"; i++) play.Do("click ChooseTeam.confirmChoiceBTN", "wait 0.1");
            Assert.Equal(2, UC.eplSeasons.Count);
            Assert.Contains("scoreGoalText: 0:0", play.Do("click EPLTableManager.playBtn"));
        }

        [Fact]
        public void L2_TheTeamFollowsTheDrag_AndABottomLegKicksTheBallOnce()
        {
            var play = ToTable();
            play.Do("click EPLTableManager.playBtn", "wait 2.5");
            var team = GameObject.Find("PlayerTeam").transform;
            var x = team.position.x;
            play.Do("drag DragArea 100 0");
            // A 100 drag moves the team 1 unit to the right.
            Assert.Equal(x + 1, team.position.x, 3);

            var posted = AkSoundEngine.Posted.Count;
            play.Do("trigger Ball Player1/BottomLeg");
            // Exactly one Kick sound event is posted since the count was taken.
            Assert.Single(AkSoundEngine.Posted.Skip(posted), p => p.eventName == "Kick");
        }

        [Fact]
        public void L3_TheSeasonEndsWithTheRewardForFirstPlace_ThenANewSeason()
        {
            var play = ToTable();
            // 20 teams meet each other once: 19 matchdays, each won 1:0 here.
            for (int day = 1; day <= 19; day++) PlayMatch(play, 1, 0);
            Assert.True(Season.isFinished);
            // After day 19 the counter reads 20, play stops and the first-place reward is ready.
            Assert.Equal((20, false, true), (UC.eplCurrentDay, UC.eplIsPlaying, UC.eplRewardReady));
            var coins = UC.softCurrency;
            Assert.Contains("RewardPanel", play.Do("screen"));
            var screen = play.Do("wait 6");
            Assert.False(UC.eplRewardReady);
            var won = UC.softCurrency - coins;
            // The reward is 0 or 400 to 700 coins in steps of 100.
            Assert.True(new[] { 0, 400, 500, 600, 700 }.Contains(won), "coins won: " + won);
            Assert.False(SceneKit.Get<Button>(EngineHost.FindAll<EPLTableManager>().First(), "playBtn").gameObject.activeSelf);
            // 19 wins at 3 points: 57 points, 19:0 goals.
            Assert.Contains("1. Liverpool  19  19:0  57", Rows(screen));
            Assert.DoesNotContain("RewardPanel", play.Do("click EPLRewardPanel.claimBtn"));

            // A new season: the menu's EPL button opens the chooser; its confirm loads the table, which starts season 2.
            play.Do("click TableMain.homeBtn", "click MainMenu.ePLBtn");
            Assert.True(UC.eplStartNew);
            for (int i = 0; i < 5 && SceneManager.GetActiveScene().name == "Menu"; i++)
                screen = play.Do("click ChooseTeam.confirmChoiceBTN", "wait 0.1");
            // Season ids start at 0, so the second season has id 1.
            Assert.Equal((2, 1, 1), (UC.eplSeasons.Count, UC.eplCurrentSeasonId, UC.eplCurrentDay));
            Assert.Contains("1. Liverpool  0  0:0  0", Rows(screen));
        }

        [Fact]
        public void L4_TheLeagueBallIsBoughtAndChosenInTheCustomization_AndPlaysAtHome()
        {
            var play = ToTable();
            play.Do("click EPLTableManager.customizeBtn", "wait 0.1");
            // A -100 drag shows the FireBall at 300 coins.
            Assert.Contains("buttonForCoinsTxt: 300", play.Do("drag EPLCustomize.ballPreviewScroll -100 0"));
            play.Do("click EPLCustomize.confirmChoiceBTN", "click EPLCustomize.confirmChoiceBTN");
            // 300 coins spent leave 200, so the player had 500.
            Assert.Equal(("FireBall", 200), (UC.eplBallId, UC.softCurrency));
            Assert.DoesNotContain("CustomizePanel", play.Do("click EPLCustomize.backBtn"));

            play.Do("click EPLTableManager.playBtn");
            Assert.Equal("FireBall", GameManagers.instance.ball.GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void Rules_WinThreeDrawOneLossNone_TheTableIsSortedByPointsThenGoals_NoRewardBelowThirdPlace()
        {
            var play = ToTable();
            PlayMatch(play, 0, 0);
            var draw = PlayerMatch(1);
            // A 0:0 draw gives each side 1 point.
            Assert.Equal((1, 1), (draw.team1.points, draw.team2.points));
            var loss = PlayerMatch(2);
            // The enemy may be either side of the match.
            var enemy = loss.team1.id == "Liverpool" ? loss.team2 : loss.team1;
            var enemyPoints = enemy.points;
            PlayMatch(play, 0, 1);
            // The loss leaves Liverpool at 1 point and gives the enemy 3.
            Assert.Equal((1, enemyPoints + 3), (Team("Liverpool").points, enemy.points));
            Assert.Equal(1, Team("Liverpool").goalsConceded);
            string screen = null;
            for (int day = 3; day <= 19; day++) screen = PlayMatch(play, 0, 1);

            // Points, then goal difference, then goals scored; LINQ's sort is stable, so the game
            // must break further ties by the same list order.
            var table = Season.teams.OrderByDescending(t => t.points).ThenByDescending(t => t.goalsScored - t.goalsConceded)
                .ThenByDescending(t => t.goalsScored).ToList();
            Assert.Equal(table.Select((t, i) => Row(t, i + 1)), Rows(screen));
            var rows = Rows(screen);
            Assert.Equal(20, rows.Count);
            // One draw and 18 losses at 0:1: 0:18 and 1 point, last of 20.
            Assert.StartsWith("20. Liverpool  19  0:18  1", rows[19]);
            Assert.True(Season.isFinished);
            // 20th place gets no reward.
            Assert.False(UC.eplRewardReady);
            Assert.DoesNotContain("RewardPanel", screen);
        }
    }
}
