using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EndlessTests
    {
        private static GameManagers GM => GameManagers.instance;
        /// <summary>
        /// Throws if the screen shows no matchTimerText number.
        /// </summary>
        private static int Clock(string screen) => int.Parse(Regex.Match(screen, @"matchTimerText: (\d+)").Groups[1].Value);

        [Fact]
        public void T1_WorldCupOnFirstStartLeadsThroughTheTutorialMatchToTheWorldCup()
        {
            var play = new Play();
            var coins = Play.UC.softCurrency;
            Assert.False(Play.UC.isTutorial);

            play.Do("click MainMenu.worldCupBtn");
            Assert.Equal("Endless", SceneManager.GetActiveScene().name);
            Assert.Equal(TutorialMode.WC, Preloader.tutorialMode);

            // The countdown, then the ball flies sideways and the enemy team stands, built from level 0 of the data.
            Assert.Contains("timerText3: 3", play.Do("wait 0.6"));
            play.Do("wait 1.4");
            Assert.True(GM.IsStartGame);
            var ball = GM.ball.GetComponent<Rigidbody2D>();
            // The ball starts horizontally, at ballSpeed to either side.
            Assert.Equal(0, ball.velocity.y, 3);
            Assert.Equal(GM.ballSpeed, Mathf.Abs(ball.velocity.x), 3);
            Assert.NotEmpty(GM.listBots);
            Assert.All(GM.listBots, b => Assert.NotNull(b.GetComponent<Bot>()));
            var slots = GM.dynamicObjectContainer.GetChild(0);
            Assert.Equal(6, slots.childCount);
            // Of the 6 slots, as many are empty as CountZeroBot gives for level 0.
            Assert.Equal(ServiceXML.Instance.CountZeroBot(0, "20"), Enumerable.Range(0, 6).Count(i => slots.GetChild(i).GetComponentInChildren<Bot>() == null));

            // Escape pauses, and again resumes.
            Assert.Contains("pausePopup", play.Do("key escape"));
            // Pausing stops time by setting timeScale to 0.
            Assert.Equal(0, Time.timeScale);
            Assert.DoesNotContain("pausePopup", play.Do("key escape", "wait 1.5"));
            Assert.Equal(1, Time.timeScale);

            // The ball reaches a bot: at level 0 the first catch is cleared (one pass allowed), the second is passed on.
            var first = GM.listBots[0];
            play.Do("trigger Ball " + first.name);
            Assert.Equal(1, GM.countCollisionBots);
            // The first catch counts a collision but no pass.
            Assert.Equal(0, GameManagers.numberPass);
            play.Do("wait 0.6");
            Assert.True(ball.velocity.y > 0);
            play.Do("trigger Ball " + first.name);
            Assert.Equal(2, GM.countCollisionBots);
            Assert.True(GM.IsEnemyBall);
            Assert.Equal(1, GameManagers.numberPass);
            play.Do("wait 0.6");
            // It leaves the catcher's foot towards the next bot (no solver here: it flies on past it).
            var toNext = (Vector2)(GM.listBots[1].transform.position - first.transform.Find("PointLeg").position);
            var v = ball.velocity.normalized; var d = toNext.normalized;
            // The dot product of the unit vectors above 0.99 keeps the flight within about 8° of
            // the next bot.
            Assert.True(v.x * d.x + v.y * d.y > 0.99f);

            // A goal by the player: +1 goal, +3 coins, +15 s on the running clock; a new round follows.
            var clock = Clock(play.Do("screen"));
            // The clock must be between 80 and 89 s here, so the +15 s can be checked exactly.
            Assert.InRange(clock, 80, 89);
            var screen = play.Do("trigger Ball EnemyGate");
            Assert.Contains("_goalText: 1", screen);
            Assert.Equal(clock + 15, Clock(screen));
            Assert.Equal(coins + 3, Play.UC.softCurrency);
            Assert.Equal(1, EndlessManager.instance.countGoal);
            // The clock keeps running down after the goal.
            Assert.True(Clock(play.Do("wait 5")) < clock + 15);
            Assert.True(GM.IsStartGame);

            // A goal against ends the tutorial, which leads on to the World Cup.
            Assert.Contains("continuePopup", play.Do("trigger Ball PlayerGate"));
            Assert.True(Play.UC.isCompleteEndlessTutorial);
            play.Do("wait 3.5");
            Assert.Equal("Table", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void T1_EnglishLeagueOnFirstStartLeadsThroughTheTutorialToTheLeague()
        {
            var play = new Play();
            play.Do("click MainMenu.ePLBtn", "wait 2");
            Assert.Equal("Endless", SceneManager.GetActiveScene().name);
            play.Do("trigger Ball PlayerGate", "wait 3.5");
            Assert.Equal("EPLTable", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WeightedPickNeverAnswersTheKeyItSkips()
        {
            var weights = new Dictionary<string, int> { { "20", 1000 }, { "1", 1 }, { "2", 0 } };
            // "20" is skipped despite its 1000 weight and "2" has weight 0, so "1" is the only
            // answer.
            for (int i = 0; i < 200; i++) Assert.Equal("1", weights.From().TakeOne("20"));
            var counts = new Dictionary<string, int> { { "1", 50 }, { "2", 50 } };
            // With equal weights, 400 picks miss one key with a chance of about 2·0.5^400.
            var picks = Enumerable.Range(0, 400).Select(_ => counts.From().TakeOne("20")).ToList();
            Assert.Contains("1", picks);
            Assert.Contains("2", picks);
        }

        [Fact]
        public void ZeroBotSlotsAndPassCountsFollowTheLevel()
        {
            new Play();
            var xml = ServiceXML.Instance;
            Assert.Equal(3, xml.CountZeroBot(0, "20"));
            Assert.Equal(2, xml.CountZeroBot(1, "20"));
            // Levels past 4 give what level 4 gives.
            Assert.Equal(xml.CountZeroBot(4, "20"), xml.CountZeroBot(99, "20"));
            Assert.Equal(1, xml.GetCountPass(0, 1));
            Assert.Equal(3, xml.GetCountPass(0, 3));
            // At level 0 the pass count goes no higher than 3.
            Assert.Equal(3, xml.GetCountPass(0, 9));
            Assert.Equal(2, xml.GetCountPass(2, 1));
            Assert.Equal(xml.GetCountPass(4, 2), xml.GetCountPass(50, 2));
        }
    }
}
