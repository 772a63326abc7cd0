using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class CrazyCupTests
    {
        private static GameManagers GM => GameManagers.instance;
        /// <summary>
        /// Takes the first CCManager found, so the tests count on one being loaded in the Crazy Cup
        /// scene.
        /// </summary>
        private static CCManager CC => EngineHost.FindAll<CCManager>().First();
        /// <summary>
        /// Reads a container by field name through SceneKit, so renaming the field breaks these
        /// tests.
        /// </summary>
        private static Transform Container(string field) => SceneKit.Get<Transform>(CC, field);

        // A player past the first match scrolls to the Pirates in the chooser, buys them and comes to the level selection.
        private static Play ToLevels()
        {
            var play = new Play();
            // isTutorial true counts the first match as played; without it the Crazy Cup button
            // only asks for that match.
            Play.UC.isTutorial = true;
            // A 200 drag moves two teams left, from the Astronauts to the Pirates; the first
            // confirm buys them, the second starts the cup.
            play.Do("click MainMenu.crazyBtn", "drag ChooseTeam.teamCrazyPreviewScroll 200 0", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 1");
            Assert.Equal("CrazyCupMenu", SceneManager.GetActiveScene().name);
            return play;
        }

        // A saved Crazy Cup at a stage, continued from the menu into its match.
        private static Play AtStage(int levelStage)
        {
            var play = ToLevels();
            // The stage is set after the purchase, so the cup continued below starts at it.
            Play.UC.levelStage = levelStage;
            // Going back to the menu and continuing reloads the cup with the stage set above.
            play.Do("key escape", "wait 1", "click MainMenu.crazyBtn", "click MainMenu.continueBtn", "wait 1", "click CrazyModeLevelSelection.confirmBtn", "wait 3");
            Assert.True(GM.IsStartGame);
            return play;
        }

        // Enemy goals redraw the rows until one holds the named buff.
        private static GameObject Roll(Play play, string buff, string container = "buffContainer")
        {
            // At most 40 enemy goals; each one redraws the rows, and the 4 s wait lets the next
            // round start before the rows are read again.
            for (int i = 0; i < 40; i++)
            {
                // Spawned copies carry Unity's "(Clone)" suffix on their names.
                var found = Container(container).Cast<Transform>().FirstOrDefault(t => t.name == buff + "(Clone)");
                if (found != null) return found.gameObject;
                play.Do("trigger Ball PlayerGate", "wait 4");
            }
            // Failing after 40 rounds keeps a buff that never spawns from hanging the test.
            throw new Xunit.Sdk.XunitException("no " + buff);
        }

        [Fact]
        public void C1_ACrazyTeamIsBoughtAndItsFirstLevelStarts()
        {
            var play = new Play();
            Play.UC.isTutorial = true;
            // The chooser opens on the Astronauts; the Pirates are two to the left.
            Assert.Contains("teamNameTXT: Astronauts", play.Do("click MainMenu.crazyBtn"));
            play.Do("drag ChooseTeam.teamCrazyPreviewScroll 200 0", "click ChooseTeam.confirmChoiceBTN");
            Assert.Contains("Pirate", Play.UC.purchasedTeams);
            // Buying the Pirates spends every coin.
            Assert.Equal(0, Play.UC.softCurrency);
            var screen = play.Do("click ChooseTeam.confirmChoiceBTN", "wait 1");
            Assert.Equal("CrazyCupMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("Pirate", Play.UC.ccPlayerTeamId);
            Assert.True(Play.UC.isCrazyModeInProgress);
            Assert.Contains("leveltxt: LEVEL 1", screen);
            Assert.Contains("stageTxt: Stage 1", screen);
            Assert.Contains("Name: Pirates (away kit) <sprite name=PirateAlt>", screen);

            play.Do("click CrazyModeLevelSelection.confirmBtn", "wait 3");
            Assert.Equal("CrazyCup", SceneManager.GetActiveScene().name);
            Assert.Equal(GAMEMODE.CRAZY, MainRoot.Instance.gameMode);
            Assert.True(GM.IsStartGame);
            // Stage 1 uses the first field and the listPoints slots; stage 2 below uses the second
            // field and listPointsHard.
            Assert.True(SceneKit.Get<List<GameObject>>(CC, "fields")[0].activeSelf);
            Assert.Equal(GM.listPoints.Count, GM.dynamicObjectContainer.GetChild(0).childCount);
        }

        [Fact]
        public void C2_AWonStageMovesOnAndALostOneGoesBackToTheLevelsFirst()
        {
            var play = AtStage(0);
            Assert.Contains("pausePopup", play.Do("key escape"));
            // The first Escape pauses and the second resumes; a goal into EnemyGate is the
            // player's, giving 1:0.
            Assert.Contains("scoreGoalText: 1:0", play.Do("key escape", "wait 2", "trigger Ball EnemyGate"));
            // The enemy kicks off to a bot below the centre line.
            play.Do("wait 4.5");
            Assert.True(GM.ball.transform.position.y < 0);
            // Holding the 1:0 lead until the clock runs out wins.
            Assert.Contains("titleEndMatch: Victory!", play.Do("wait 61"));
            var screen = play.Do("wait 3", "click CCManager.backMenu", "wait 1");
            // A win moves levelStage from 0 to 1, shown as "Stage 2".
            Assert.Equal(1, Play.UC.levelStage);
            Assert.Contains("stageTxt: Stage 2", screen);

            play.Do("click CrazyModeLevelSelection.confirmBtn", "wait 3");
            Assert.True(SceneKit.Get<List<GameObject>>(CC, "fields")[1].activeSelf);
            Assert.Equal(GM.listPointsHard.Count, GM.dynamicObjectContainer.GetChild(0).childCount);
            play.Do("trigger Ball PlayerGate");
            Assert.Contains("titleEndMatch: Defeat", play.Do("wait 65"));
            screen = play.Do("wait 11", "click CCManager.backMenu", "wait 1");
            // A loss sends levelStage back to 0, the level's first stage.
            Assert.Equal(0, Play.UC.levelStage);
            Assert.Contains("stageTxt: Stage 1", screen);
        }

        [Fact]
        public void C2_TheBackKeyOnADefeatGoesToTheMenuAndBackToTheLevelsFirstStage()
        {
            var play = AtStage(1);
            play.Do("trigger Ball PlayerGate");
            Assert.Contains("titleEndMatch: Defeat", play.Do("wait 65"));
            play.Do("key escape", "wait 1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // Leaving a defeat with Escape still resets the stage to 0.
            Assert.Equal(0, Play.UC.levelStage);
        }

        [Fact]
        public void C2_TheBuffsAreTheLevelsSetForTheStage()
        {
            // With three stages to a level, stage 7 is in level index 2 (7 / 3 = 2), the layouts
            // GetBuffMiddle(2) returns.
            AtStage(7);
            // The enemy passes more at this stage than at the earlier ones.
            Assert.True(ServiceXML.Instance.CCGetCountPass(Play.UC.levelStage, 1) > ServiceXML.Instance.CCGetCountPass(5, 1));
            var layouts = ServiceXML.Instance.GetBuffMiddle(2).Select(c => c.typeBuff.Select(b => b.place + b.buff).OrderBy(s => s));
            var spawned = Container("buffContainer").Cast<Transform>().Select(t =>
                GM.listPointsHard.FindIndex(p => Vector2.Distance(p.position + new Vector3(1.5f, 0.5f), t.position) < 0.01f) + t.name.Replace("(Clone)", ""));
            // Both sides are sorted, so spawn order does not matter.
            Assert.Contains(layouts, l => l.SequenceEqual(spawned.OrderBy(s => s)));
            Assert.Contains(Container("obstacleContainer").Cast<Transform>(), o => o.CompareTag("Obstacle"));
        }

        [Fact]
        public void C2_EachBuffTakenByTheBallShowsItsEffect()
        {
            var play = AtStage(1);
            var coins = Play.UC.softCurrency;
            var coin = Roll(play, "CoinsBuff", "coinsContainer");
            // A CoinsBuff pays 3 coins; the second trigger finds its collider off, so it pays only
            // once.
            Assert.Contains("softCurrency: " + (coins + 3), play.Do("trigger Ball " + coin.name));
            Assert.Contains("nothing touched: CoinsBuff(Clone)'s collider is off", play.Do("trigger Ball " + coin.name));
            Assert.Equal(coins + 3, Play.UC.softCurrency);

            play.Do("trigger Ball " + Roll(play, "SpeedUpBuff").name);
            // The speed buff brings the ball to 14.2, compared to 3 decimals.
            Assert.Equal(14.2f, GM.ballSpeed, 3);
            Assert.True(GM.ball.transform.Find("SpeedUpTrail").gameObject.activeSelf);

            play.Do("trigger Ball " + Roll(play, "FreezeBuff").name);
            Assert.True(Bot.isFreeze);
            Assert.Contains(GM.listBots, b => b.transform.Find("FreezeBuff").gameObject.activeSelf);

            play.Do("wait 0.5", "trigger Ball " + Roll(play, "MultiplierBuff").name);
            // The multiplier adds exactly one active ball clone, and 11 s later it is gone.
            Assert.Equal(2, EngineHost.AllGameObjects().Count(g => g.tag == "BallClone" && g.activeInHierarchy));
            play.Do("wait 11");
            Assert.Equal(0, EngineHost.AllGameObjects().Count(g => g.tag == "BallClone" && g.activeInHierarchy));
        }

        [Fact]
        public void C2_TheBombBreaksTheBotsAndObstaclesWithinItsRadius()
        {
            var play = AtStage(2);
            var bomb = Roll(play, "Bomb");
            play.Do("wait 0.5");
            // Measures from the closest point of the collider's bounds, so a body only partly
            // inside the 2-unit radius counts as hit.
            bool Near(GameObject g) => Vector2.Distance(g.GetComponent<Collider2D>().bounds.ClosestPoint(bomb.transform.position), bomb.transform.position) <= 2;
            var hit = GM.listBots.Where(Near).ToList();
            var spared = GM.listBots.Except(hit).ToList();
            // Splits the obstacles into those within the radius (true) and the rest (false).
            var obstacles = Container("obstacleContainer").Cast<Transform>().Select(t => t.gameObject).ToLookup(Near);
            // Both sides must be non-empty, or the checks after the blast prove nothing.
            Assert.NotEmpty(hit);
            Assert.NotEmpty(obstacles[true]);

            play.Do("trigger Ball " + bomb.name, "wait 1");
            // Unity's == gives true for a destroyed object, so b == null means the bomb destroyed
            // it.
            Assert.All(hit, b => Assert.True(b == null));
            Assert.All(spared, b => Assert.True(b != null && GM.listBots.Contains(b)));
            Assert.All(obstacles[true], o => Assert.True(o == null));
            Assert.All(obstacles[false], o => Assert.True(o != null));
        }

        [Fact]
        public void C2_ADrawGoesToTheGoldenBallThenToTheShootOut()
        {
            var play = AtStage(0);
            // At 0:0 when the 60 s run out, the Golden Ball follows.
            Assert.Contains("Title: Golden Ball", play.Do("wait 60.5"));
            play.Do("wait 6");
            Assert.True(GM.IsStartGame);
            // Polls every 0.5 s, up to 30 s, for the Golden Ball's end.
            Assert.Contains(Enumerable.Range(0, 60).Select(_ => play.Do("wait 0.5")), s => s.Contains("Title: Time's up!"));
            play.Do("wait 2");
            // Checks that the ShootOut scene is loaded, not that it is the active scene.
            Assert.True(SceneManager.GetSceneByName("ShootOut").isLoaded);
        }

        [Fact]
        public void C3_TheRewardIsRolledAfterTheThirdLevel()
        {
            // Stage 8 is the last of the third level; winning it readies the reward.
            var play = AtStage(8);
            play.Do("trigger Ball EnemyGate", "wait 65");
            Assert.True(Play.UC.ccRewardisReady);
            int owned = Play.UC.purchasedTeams.Count + Play.UC.purchasedBalls.Count + Play.UC.purchasedFields.Count;
            var coins = Play.UC.softCurrency;
            // No video is ready while the roll turns; one that loads after it stopped offers the second roll.
            ServiceIronSource.AdsAvailable = false;
            try { play.Do("wait 3", "click CCManager.backMenu", "wait 6"); }
            finally { ServiceIronSource.AdsAvailable = true; }
            Assert.False(Play.UC.ccRewardisReady);
            // The first roll gives either exactly one new team, ball or field, or coins.
            Assert.True(Play.UC.purchasedTeams.Count + Play.UC.purchasedBalls.Count + Play.UC.purchasedFields.Count == owned + 1 || Play.UC.softCurrency > coins);
            var wealth = (Play.UC.softCurrency, Play.UC.purchasedTeams.Count + Play.UC.purchasedBalls.Count + Play.UC.purchasedFields.Count);
            Assert.DoesNotContain("not interactable", play.Do("click CCRewardPanel.secondRollBtn"));
            play.Do("wait 6");
            // The second roll must change the coins or the owned items.
            Assert.NotEqual(wealth, (Play.UC.softCurrency, Play.UC.purchasedTeams.Count + Play.UC.purchasedBalls.Count + Play.UC.purchasedFields.Count));
            Assert.Contains("rateUsPanel", play.Do("click CCRewardPanel.claimBtn"));
            play.Do("click RateUs.closeBtn", "click CCManager.backMenu", "wait 1");
            Assert.Equal("CrazyCupMenu", SceneManager.GetActiveScene().name);
            // Claiming moves the cup on to stage 9, the next level's first.
            Assert.Equal(9, Play.UC.levelStage);
        }
    }
}
