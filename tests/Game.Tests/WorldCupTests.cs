using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class WorldCupTests
    {
        // T1 leads on to the Table: a new World Cup with the player's team.
        private static Play ToTable()
        {
            var play = new Play();
            play.Do("click MainMenu.worldCupBtn", "wait 2", "trigger Ball PlayerGate", "wait 3.5");
            Assert.Equal("Table", SceneManager.GetActiveScene().name);
            return play;
        }

        private static WCTable Table => EngineHost.FindAll<WCTable>().First();

        private static UserConfig UC => Play.UC;
        private static Team Player => UC.wcTeams.Find(t => t.id == UC.wcPlayerTeamId);
        /// <summary>
        /// -1 when the player has no game in the current stage.
        /// </summary>
        private static int PlayerGame => UC.wcPlayOffGames.FindIndex(g => g.stage == UC.wcStage && (g.team1.id == UC.wcPlayerTeamId || g.team2.id == UC.wcPlayerTeamId));

        // A match from the Table: kick-off, goals by `trigger`, the whistle.
        private static string Match(Play play, int scored, int conceded)
        {
            // 2.5 s for the kick-off, 4.5 s after each goal for the restart, and 65 s to outlast
            // what is left on the clock.
            play.Do("click TableWorldCupManager.btnStart", "wait 2.5");
            for (int i = 0; i < scored; i++) play.Do("trigger Ball EnemyGate", "wait 4.5");
            for (int i = 0; i < conceded; i++) play.Do("trigger Ball PlayerGate", "wait 4.5");
            return play.Do("wait 65");
        }

        private static Play ToPlayOff()
        {
            var play = ToTable();
            // Three 2:0 group wins reach stage 3, the round of 16.
            for (int i = 0; i < 3; i++)
            {
                Match(play, 2, 0);
                play.Do("click WCManager.backMenu", "wait 1");
            }
            Assert.Equal(3, UC.wcStage);
            return play;
        }

        // From a drawn play-off match: golden ball, then the shoot-out scene, the player kicking first.
        private static void ToShootOut(Play play)
        {
            // No goals in 64 s brings the golden ball; 4 s later one second is on the clock.
            Assert.Contains("Title: Golden Ball!", play.Do("click TableWorldCupManager.btnStart", "wait 64"));
            Assert.Contains("matchTimerText: 1", play.Do("wait 4"));
            play.Do("wait 22");
            // The shoot-out is loaded alongside, so it is checked with isLoaded rather than as the
            // active scene.
            Assert.True(SceneManager.GetSceneByName("ShootOut").isLoaded);
            play.Do("wait 3");
        }

        // Kicks until the shoot-out ends, scoring and saving (or not) by the enemy's choice.
        private static int ShootOut(Play play, bool playerWins)
        {
            int kicks = 0;
            // currentTurn 0 means the player kicks; both values are private fields read by name.
            for (; !SceneKit.Get<bool>(EngineHost.FindAll<ShootOutUI>().First(), "shootOutDone"); kicks++)
            {
                var manager = EngineHost.FindAll<ShootOutManager>().First();
                int enemy = SceneKit.Get<int>(manager, "enemyChoice");
                bool attacking = SceneKit.Get<int>(manager, "currentTurn") == 0;
                // enemy + 1 copies the enemy's side and (enemy + 2) % 3 always picks another, so
                // enemyChoice must be -1..1: for 0, middleShot matches and rightShot differs.
                // Differing scores when kicking; matching saves when keeping.
                play.Do("click ShootOutUI." + new[] { "leftShot", "middleShot", "rightShot" }[attacking == playerWins ? (enemy + 2) % 3 : enemy + 1], "wait 3");
            }
            return kicks;
        }

        private static void AssertTableShowsGroupsAndNextMatch(string screen)
        {
            Assert.True(UC.isWorldCupInProgress);
            // 32 teams in eight groups of four.
            Assert.Equal((0, 32), (UC.wcStage, UC.wcTeams.Count));
            var groupViews = SceneKit.Get<List<GroupView>>(Table, "groupViews");
            for (int g = 0; g < 8; g++)
                Assert.Equal(UC.wcTeams.Where(t => t.group == "ABCDEFGH"[g].ToString()).Select(t => t.name).OrderBy(n => n),
                    groupViews[g].teamViews.Select(v => v.teamName.text).OrderBy(n => n));
            var enemy = UC.wcTeams.Find(t => t.id == UC.wcEnemyTeamId);
            Assert.Equal(Player.group, enemy.group);
            Assert.Contains("stageTxt: Group Stage, Matchday 1", screen);
            Assert.Contains(Player.name + " VS <sprite name=" + enemy.id + "> " + enemy.name, screen);
            Assert.True(SceneKit.Get<UnityEngine.UI.Button>(Table, "btnStart").gameObject.activeInHierarchy);
        }

        [Fact]
        public void W2_AfterTheTutorialTheTableShowsTheGroupsAndTheNextOpponent()
        {
            var play = ToTable();
            AssertTableShowsGroupsAndNextMatch(play.Do("screen"));
        }

        [Fact]
        public void W3_AGroupMatchStartsAGoalCountsAndTheVictoryIsSavedToTheTable()
        {
            var play = ToTable();
            var coins = UC.softCurrency;
            Assert.Contains("scoreGoalText: 0:0", play.Do("click TableWorldCupManager.btnStart"));
            Assert.Equal(GAMEMODE.WC, MainRoot.Instance.gameMode);
            play.Do("wait 2.5");
            Assert.True(GameManagers.instance.IsStartGame);
            Assert.NotEmpty(GameManagers.instance.listBots);
            Assert.Contains("pausePopup", play.Do("key escape"));
            Assert.DoesNotContain("pausePopup", play.Do("key escape", "wait 2"));
            Assert.Contains("scoreGoalText: 1:0", play.Do("wait 28", "trigger Ball EnemyGate"));
            Assert.Equal(coins + 3, UC.softCurrency);
            // The enemy kicks off to a bot below the centre line, and the clock goes on from the time left.
            Assert.Contains("matchTimerText: 30", play.Do("wait 4.5"));
            Assert.True(GameManagers.instance.ball.transform.position.y < 0);
            Assert.Contains("titleEndMatch: Victory!", play.Do("wait 65"));
            Assert.Equal(1, Player.wins);
            Assert.True(UC.wcIsMatchFinished);
        }

        [Fact]
        public void W1_NewAtEasyFromTheMenuNormalRefusedWhileLockedAndContinue()
        {
            var play = ToTable();
            Match(play, 1, 0);
            play.Do("click WCManager.backMenu", "wait 1", "click WCMainPanel.btnHome", "wait 1");
            Assert.True(UC.isTutorial);
            Assert.Contains("continuePanel", play.Do("click MainMenu.worldCupBtn"));
            // Normal stays locked until a cup is won on Amateur.
            Assert.Contains("messageTxt: Win the World Cup on Amateur to unlock.", play.Do("click MainMenu.newNormalGameBtn"));
            play.Do("click PopUpUI.okBtn");
            // Answering "no" to a new cup at another level keeps the running cup's level.
            UC.isOpenNormalModeWC = true;
            play.Do("click MainMenu.newNormalGameBtn", "click PopUpUI.noBtn");
            Assert.Equal(0, UC.wcCurrentComplexity);

            var screen = play.Do("click MainMenu.continueBtn", "wait 1");
            Assert.Contains("stageTxt: Group Stage, Matchday 2", screen);
            Assert.Equal(1, Player.wins);

            play.Do("click WCMainPanel.btnHome", "wait 1", "click MainMenu.worldCupBtn", "click MainMenu.newEasyGameBtn");
            Assert.Contains("worldCupPanel", play.Do("click PopUpUI.yesBtn"));
            // Clicks confirm until the scene leaves the Menu, at most four times.
            for (int i = 0; i < 4 && SceneManager.GetActiveScene().name == "Menu"; i++)
                screen = play.Do("wait 0.5", "click ChooseTeam.confirmChoiceBTN", "wait 0.5");
            Assert.Equal("Table", SceneManager.GetActiveScene().name);
            Assert.Equal((0, MainMenu.WCComplexity.EASY), (Player.wins, MainMenu.wCComplexity));
            AssertTableShowsGroupsAndNextMatch(screen);
        }

        [Fact]
        public void W3_DrawRematchByAdDefeatSavedThenRematchForCoins()
        {
            var play = ToTable();
            var screen = Match(play, 0, 0);
            Assert.Contains("titleEndMatch: Draw", screen);
            Assert.Equal(1, Player.draws);
            Assert.DoesNotContain("endMatchPopup", play.Do("click WCManager.playADS", "wait 1"));
            play.Do("wait 1.5", "trigger Ball PlayerGate");
            Assert.Contains("titleEndMatch: Defeat", play.Do("wait 70"));
            screen = play.Do("click WCManager.backMenu", "wait 1");
            // The ad rematch replays the drawn match, and the defeat then replaces the draw in the
            // record.
            Assert.Equal((0, 1), (Player.draws, Player.loses));
            Assert.Contains("stageTxt: Group Stage, Matchday 2", screen);

            Assert.Contains("titleEndMatch: Defeat", Match(play, 0, 1));
            // Coins are not offered while a video is ready.
            Assert.Contains("playForCoins is not shown", play.Do("click WCManager.playForCoins"));
            ServiceIronSource.AdsAvailable = false;
            try
            {
                var coins = UC.softCurrency;
                screen = play.Do("wait 10", "click WCManager.playForCoins", "wait 1");
                // A rematch for coins costs 200.
                Assert.Equal(coins - 200, UC.softCurrency);
                Assert.Contains("scoreGoalText: 0:0", screen);
            }
            finally { ServiceIronSource.AdsAvailable = true; }
            play.Do("wait 1.5", "trigger Ball EnemyGate", "wait 70", "click WCManager.backMenu", "wait 1");
            Assert.Equal((1, 1), (Player.wins, Player.loses));
            // Two matchdays settled, so stage 2.
            Assert.Equal(2, UC.wcStage);
        }

        [Fact]
        public void W3_PauseQuitMidwayAndResumeTheSavedMatch()
        {
            var play = ToTable();
            Match(play, 1, 0);
            play.Do("click WCManager.backMenu", "wait 1", "click TableWorldCupManager.btnStart", "wait 2.5", "trigger Ball EnemyGate", "wait 10");
            Assert.Contains("pausePopup", play.Do("click WCManager.pauseBtn", "wait 2"));
            // The pause stops time.
            Assert.Equal(0f, Time.timeScale);
            play.Do("click WCManager.backBtnPause", "wait 1");
            Assert.Equal(("Menu", 1), (SceneManager.GetActiveScene().name, UC.saveScorePlayerWC));
            // The range leaves room for the waits around the goal and the pause.
            Assert.InRange(UC.saveTimeWC, 45f, 55f);
            play.Restart();

            play.Do("click MainMenu.worldCupBtn", "click MainMenu.continueBtn", "wait 1");
            var screen = play.Do("click TableWorldCupManager.btnStart");
            Assert.Contains("scoreGoalText: 1:0", screen);
            // The time left is shown as two digits, as saved.
            Assert.Contains("matchTimerText: " + UC.saveTimeWC.ToString("00"), screen);
            Assert.Contains("titleEndMatch: Victory!", play.Do("wait 60"));
            Assert.Equal(2, Player.wins);
        }

        [Fact]
        public void W4_OtherResultsAreSimulatedGroupsSortedAndTheRoundOf16Paired()
        {
            var play = ToPlayOff();
            var screen = play.Do("click WCTable.btnChangeStage");
            Assert.Contains("stageTxt: Round of 16", screen);
            // Every team has played all three group matches, the player's and the simulated.
            Assert.All(UC.wcTeams, t => Assert.Equal(3, t.wins + t.draws + t.loses));
            // Sorted by points, goal difference, rating; paired as in 2018: C1-D2, A1-B2, B1-A2, D1-C2, E1-F2, G1-H2, F1-E2, H1-G2.
            var views = SceneKit.Get<List<GroupView>>(Table, "groupViews");
            List<Team> Sorted(char g) => UC.wcTeams.Where(t => t.group == g.ToString())
                .OrderByDescending(t => t.CalculatePoints()).ThenByDescending(t => t.goalsDiff).ThenByDescending(t => t.rating).ToList();
            for (int g = 0; g < 8; g++) Assert.Equal(Sorted("ABCDEFGH"[g]).Select(t => t.name), views[g].teamViews.Select(v => v.teamName.text));
            // Each letter is the group and each digit the 1-based place: C1 is Sorted('C')[0].
            var seeds = "C1D2A1B2B1A2D1C2E1F2G1H2F1E2H1G2";
            Assert.Equal(Enumerable.Range(0, 16).Select(i => Sorted(seeds[2 * i])[seeds[2 * i + 1] - '1']),
                UC.wcPlayOffGames.SelectMany(g => new[] { g.team1, g.team2 }));
            // Unplayed games show "-".
            Assert.Equal("-", SceneKit.Get<List<GameView>>(Table, "gameViews")[PlayerGame].team1Score.text);
        }

        [Fact]
        public void W4_AnEliminatedPlayersCupIsPlayedToTheEndAndANewOneStartsItsMatchOnce()
        {
            var play = ToPlayOff();
            Assert.Contains("titleEndMatch: Defeat", Match(play, 0, 1));
            play.Do("wait 10", "click WCManager.backMenu", "wait 1");
            // After the player's exit, the rest of the cup is simulated to the end: stage 7.
            Assert.Equal(7, UC.wcStage);
            play.Do("click TableWorldCupManager.btnNewWorldCup", "click PopUpUI.yesBtn");
            // Only sounds posted after this point count, so one ButtonUI means one start.
            var posted = AkSoundEngine.Posted.Count;
            play.Do("click TableWorldCupManager.btnStart");
            Assert.Single(AkSoundEngine.Posted.Skip(posted), p => p.eventName == "ButtonUI");
        }

        [Fact]
        public void W5_ADrawnPlayOffGoesToGoldenBallThenTheShootOutWhichThePlayerWins()
        {
            var play = ToPlayOff();
            ToShootOut(play);
            ShootOut(play, true);
            Assert.Contains("titleEndMatch: Victory!", play.Do("wait 3"));
            var game = UC.wcPlayOffGames[PlayerGame];
            Assert.Equal(0, game.team1Score + game.team2Score);
            Assert.Equal(UC.wcPlayerTeamId, game.GetWinner().id);
            play.Do("click WCManager.backMenu", "wait 1");
            Assert.Equal(4, UC.wcStage);
            // A goalless game shows its shoot-out score in brackets, as 0(n).
            Assert.Equal("0(" + game.team1ShootOutScore + ")", SceneKit.Get<List<GameView>>(Table, "gameViews")[UC.wcPlayOffGames.IndexOf(game)].team1Score.text);
        }

        [Fact]
        public void ShootOutEndsOnceTheLoserCannotCatchUp()
        {
            var play = ToPlayOff();
            ToShootOut(play);
            // Missing and conceding gives 0:3 after six kicks; with two player kicks left, 2 < 3
            // ends it.
            Assert.Equal(6, ShootOut(play, false));
            Assert.Contains("scoreTxt: 0:3", play.Do("wait 3"));
        }

        [Fact]
        public void W6_TheChampionGetsTheRouletteRewardNormalUnlockedAndShares()
        {
            var play = ToPlayOff();
            // Stages 3 to 6 are the round of 16, quarter, semi and final; the final's screen is
            // not checked, and no return to the table follows it.
            for (int stage = 3; stage < 7; stage++)
            {
                Assert.Contains(UC.wcPlayOffTeams, t => t.id == UC.wcPlayerTeamId);
                var screen = Match(play, 1, 0);
                if (stage < 6) Assert.Contains("titleEndMatch: Victory!", screen);
                if (stage < 6) play.Do("click WCManager.backMenu", "wait 1");
            }
            Assert.True(UC.wcRewardIsReady);
            Assert.True(UC.isOpenNormalModeWC);
            var shared = NativeShare.Shared.Count;
            play.Do("click WCManager.shareChBtn", "wait 1");
            Assert.Equal(shared + 1, NativeShare.Shared.Count);

            // Each purchase counts as 10000, so either an item or coins from the reward raises the
            // sum.
            int Wealth() => UC.softCurrency + 10000 * (UC.purchasedTeams.Count + UC.purchasedBalls.Count + UC.purchasedFields.Count);
            var before = Wealth();
            Assert.Contains("RewardPanel", play.Do("click WCWinAnimation.okBtn", "wait 6"));
            Assert.False(UC.wcRewardIsReady);
            Assert.True(Wealth() > before);
            Assert.Contains("champOverTxt: You won the World Cup!", play.Do("click WCRewardPanel.claimBtn"));
            Assert.Equal(7, UC.wcStage);

            // The final pairs the semi-final winners.
            var games = UC.wcPlayOffGames;
            // Games 0-7 are the round of 16, 8-11 the quarters, 12-13 the semis, 14 the final.
            Assert.Equal((games[12].GetWinner(), games[13].GetWinner()), (games[14].team1, games[14].team2));
            Assert.Equal(UC.wcPlayerTeamId, games[14].GetWinner().id);

            // The Table's new cup after the finished one: a fresh table with the player's team, and its start.
            var team = UC.wcPlayerTeamId;
            play.Restart();
            play.Do("click MainMenu.worldCupBtn", "click MainMenu.continueBtn", "wait 1");
            AssertTableShowsGroupsAndNextMatch(play.Do("click TableWorldCupManager.btnNewWorldCup", "click PopUpUI.yesBtn"));
            Assert.Equal((team, 0), (UC.wcPlayerTeamId, Player.wins));
            play.Do("click TableWorldCupManager.btnStart");
            Assert.Equal("WorldCup", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheSaveKeepsTeamsSharedAcrossARestart()
        {
            var play = ToPlayOff();
            play.Restart();
            // After loading, play-off teams are the same objects as in wcTeams, so a result
            // written to one shows in the other.
            Assert.All(UC.wcPlayOffGames.SelectMany(g => new[] { g.team1, g.team2 }).Concat(UC.wcPlayOffTeams),
                t => Assert.Same(UC.wcTeams.Find(x => x.id == t.id), t));
            play.Do("click MainMenu.worldCupBtn", "click MainMenu.continueBtn", "wait 1");
            Match(play, 1, 0);
            play.Do("click WCManager.backMenu", "wait 1");
            // One round played: eight teams left and 8 + 4 games listed.
            Assert.Equal((4, 8, 12), (UC.wcStage, UC.wcPlayOffTeams.Count, UC.wcPlayOffGames.Count));
        }
    }
}
