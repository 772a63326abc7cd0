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

        private static void AssertTableShowsGroupsAndNextMatch(string screen)
        {
            var uc = Play.UC;
            Assert.True(uc.isWorldCupInProgress);
            Assert.Equal(0, uc.wcStage);
            Assert.Equal(32, uc.wcTeams.Count);
            var groupViews = SceneKit.Get<System.Collections.Generic.List<GroupView>>(Table, "groupViews");
            Assert.Equal(8, groupViews.Count);
            for (int g = 0; g < 8; g++)
            {
                var names = uc.wcTeams.Where(t => t.group == "ABCDEFGH"[g].ToString()).Select(t => t.name).OrderBy(n => n);
                Assert.Equal(names, groupViews[g].teamViews.Select(v => v.teamName.text).OrderBy(n => n));
            }
            var player = uc.wcTeams.Find(t => t.id == uc.wcPlayerTeamId);
            var enemy = uc.wcTeams.Find(t => t.id == uc.wcEnemyTeamId);
            Assert.NotNull(player);
            Assert.NotNull(enemy);
            Assert.Equal(player.group, enemy.group);
            Assert.Contains("stageTxt: Group Stage, Matchday 1", screen);
            Assert.Contains(player.name + " VS", screen);
            Assert.Contains("VS <sprite name=" + enemy.id + "> " + enemy.name, screen);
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
            var coins = Play.UC.softCurrency;
            var screen = play.Do("click TableWorldCupManager.btnStart");
            Assert.Equal("WorldCup", SceneManager.GetActiveScene().name);
            Assert.Equal(GAMEMODE.WC, MainRoot.Instance.gameMode);
            Assert.Contains("scoreGoalText: 0:0", screen);
            play.Do("wait 2.5");
            Assert.True(GameManagers.instance.IsStartGame);
            Assert.NotEmpty(GameManagers.instance.listBots);

            screen = play.Do("trigger Ball EnemyGate");
            Assert.Contains("scoreGoalText: 1:0", screen);
            Assert.Equal(coins + 3, Play.UC.softCurrency);

            screen = play.Do("wait 65");
            Assert.Contains("endMatchPopup", screen);
            Assert.Contains("titleEndMatch: Victory!", screen);
            var uc = Play.UC;
            var player = uc.wcTeams.Find(t => t.id == uc.wcPlayerTeamId);
            Assert.Equal(1, player.wins);
            Assert.True(uc.wcIsMatchFinished);
        }
    }
}
