using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class NewEndlessTests
    {
        private static GameManagers GM => GameManagers.instance;
        private static Transform Parts => GM.dynamicObjectContainer;

        // From the menu, after the first match: Endless, the team and the ball confirmed, and the countdown.
        private static Play StartEndless(bool everyPickup = false)
        {
            var play = new Play();
            Play.UC.isTutorial = true;
            // A stale level set on purpose: E1 expects it back at 0 once Endless is entered from
            // the menu.
            Play.UC.neLevel = 4;
            play.Do(ToEndless[0], ToEndless[1], ToEndless[2]);
            // The configs are edited after the second confirm and before the third, so the level
            // is built from the edited values; the freeze test uses the same gap.
            if (everyPickup)
                foreach (var c in ServiceXML.Instance.GetAllNEConfig())
                {
                    // Coins always, speed still possible, and freeze, bomb and noBuf never, so no
                    // pickup can hold the runners.
                    c.coinsProb = 100;
                    c.freezeWeight = c.bombWeight = c.noBufWeight = 0;
                    // Only bots with id 3 get a nonzero probability.
                    c.bots.ForEach(b => b.probability = b.id == 3 ? 1 : 0);
                }
            play.Do(ToEndless[3], ToEndless[4]);
            return play;
        }

        /// <summary>
        /// Index 4 waits out the countdown; callers that stop before it act while the countdown
        /// runs.
        /// </summary>
        private static readonly string[] ToEndless =
            { "click MainMenu.endlessBtn", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 1.2" };

        [Fact]
        public void E1_EndlessFromTheMenuBuildsTheFirstLevelAndKicksOff()
        {
            StartEndless();
            Assert.Equal("NewEndless", SceneManager.GetActiveScene().name);
            Assert.Equal(GAMEMODE.NEWENDLESS, MainRoot.Instance.gameMode);
            Assert.Equal(0, Play.UC.neLevel);
            var config = ServiceXML.Instance.GetAllNEConfig()[0];
            // Same, not Equal: the camera must hold the config's own list.
            Assert.Same(config.enemyPasses, NewCameraController.configPasses);
            // Each part: six slots, emptyCount of them empty; the enemy's gate above the last part.
            foreach (Transform part in Parts)
            {
                var slots = part.Cast<Transform>().Where(t => t.name.StartsWith("EnemyBotType")).ToList();
                Assert.Equal(6, slots.Count);
                Assert.Equal(config.emptyCount, slots.Count(t => t.GetComponentInChildren<Bot>() == null));
            }
            // 9.48 per part: with 3 parts the gate sits at 28.44.
            Assert.Equal(Parts.childCount * 9.48f, GameObject.Find("EnemyGate").transform.position.y, 3);
            Assert.NotEqual(Play.UC.nePlayerTeamId, GM.enemyTeam);
            Assert.True(GM.IsStartGame);
            // 13 is the first level's ball speed; 13.2 on the next level and 14.2 with the speed
            // buff build on it.
            Assert.Equal(13f, GM.ball.GetVelocity().magnitude, 3);
        }

        // Every runner of the part has left its first point.
        private static bool Runs(Transform part) => part.Cast<Transform>().Where(s => s.Find("Point0") != null)
            .All(s => s.GetComponentInChildren<EnemyMoveBot>().transform.position.x != s.Find("Point0").position.x);

        [Fact]
        public void E1_ScoringThroughThePartsOfALevelWithCoinsLeadsToTheNext()
        {
            var play = StartEndless(everyPickup: true);
            var coins = Play.UC.softCurrency;
            var parts = Parts.childCount;
            // Only the part in play has its runners patrolling.
            play.Do("wait 0.5");
            Assert.True(Runs(Parts.GetChild(0)));
            Assert.False(Runs(Parts.GetChild(1)));

            // The ball leaves the top of the first part: the camera climbs one part, carrying the player's gate.
            play.Do("trigger Ball Player1/Head", "wait 1.5");
            Assert.Equal(1, Play.UC.nePartsPassed);
            // The counter is read from the screen half a second later.
            Assert.Contains("partsText: 1", play.Do("wait 0.5"));
            Assert.Equal(9.48f, GM.cam.transform.position.y, 3);
            // 10 below the camera: 9.48 - 10 = -0.52.
            Assert.Equal(-0.52f, GameObject.Find("PlayerGate").transform.position.y, 3);
            // The passed part is removed, so index 0 is now the next one.
            Assert.Equal(parts - 1, Parts.childCount);
            Assert.True(Runs(Parts.GetChild(0)));

            // Each coin is worth 3.
            Assert.Contains("softCurrencyText: " + (coins + 3), play.Do("trigger Ball Coin(Clone)"));
            Assert.Equal(coins + 3, Play.UC.softCurrency);

            // The goal above the last part: the level is won, the next one is built, a little faster.
            Assert.Contains("levelText: 2", play.Do("trigger Ball EnemyGate"));
            Assert.Equal(1, Play.UC.neLevel);
            // The goal counts as a passed part too: 1 + 1 = 2.
            Assert.Equal(2, Play.UC.nePartsPassed);
            play.Do("wait 2.7");
            Assert.Equal("NewEndless", SceneManager.GetActiveScene().name);
            Assert.Equal(0, GM.cam.transform.position.y, 3);
            Assert.True(GM.IsStartGame);
            // 0.2 faster per level: 13 becomes 13.2.
            Assert.Equal(13.2f, GM.ball.GetVelocity().magnitude, 3);
        }

        [Fact]
        public void E1_AFreezeTakenBeforeTheRunnersStartHoldsThemTillItEnds()
        {
            // Built by hand rather than with StartEndless: freeze must be the only pickup, and the
            // countdown must not be waited out.
            var play = new Play();
            Play.UC.isTutorial = true;
            play.Do(ToEndless[0], ToEndless[1], ToEndless[2]);
            foreach (var c in ServiceXML.Instance.GetAllNEConfig())
            {
                c.freezeWeight = 1;
                // Speed is zeroed as well, and coinsProb is left as loaded.
                c.speedWeight = c.bombWeight = c.noBufWeight = 0;
                c.bots.ForEach(b => b.probability = b.id == 3 ? 1 : 0);
            }
            // Taken half a second in, before the 1.2 s countdown ends and the runners start.
            play.Do(ToEndless[3], "wait 0.5", "trigger Ball FreezeBuff(Clone)", "wait 1.5");
            Assert.True(Bot.isFreeze);
            Assert.False(Runs(Parts.GetChild(0)));
            // Two seconds in, the freeze still holds; four more and it is over.
            play.Do("wait 4");
            Assert.True(Runs(Parts.GetChild(0)));
        }

        [Fact]
        public void E1_PickingUpASpeedBuffSpeedsTheBallUpForAWhile()
        {
            var play = StartEndless(everyPickup: true);
            play.Do("trigger Ball SpeedUpBuff(Clone)", "wait 0.1");
            // 13 + 1.2 = 14.2.
            Assert.Equal(14.2f, GM.ballSpeed, 3);
            Assert.Equal(14.2f, GM.ball.GetVelocity().magnitude, 3);
            play.Do("wait 5");
            // Back to the base speed within 5 s.
            Assert.Equal(13f, GM.ballSpeed, 3);
        }

        [Fact]
        public void E1_LosingOffersTheAdThenTheCoinsThenNothing_TheRecordIsKept()
        {
            var play = StartEndless();
            // 250 covers one 200-coin continue and leaves 50.
            Play.UC.softCurrency = 250;
            play.Do("trigger Ball Player1/Head", "wait 1.5");
            var screen = play.Do("trigger Ball PlayerGate");
            Assert.Contains("continuePopup", screen);
            Assert.Contains("continuePanel", screen);
            // While a video is ready, the 200-coin price is not on the first loss screen.
            Assert.DoesNotContain("Text: 200", screen);
            Assert.Contains("bestText: New best: 1", screen);
            Assert.Equal(1, Play.UC.neRecord);

            play.Do("click NEManager.continueAdBtn");
            Assert.True(Play.UC.neIsAdWatched);
            Assert.DoesNotContain("continuePopup", play.Do("wait 1.2"));
            Assert.True(GM.IsStartGame);
            Assert.Equal(1, Play.UC.nePartsPassed);

            // The second loss offers the coins only.
            Assert.Contains("Text: 200", play.Do("trigger Ball PlayerGate"));
            // The ad continue is offered once per run.
            Assert.Contains("is not shown", play.Do("click NEManager.continueAdBtn"));
            play.Do("click NEManager.continueCoinsBtn");
            Assert.Equal(50, Play.UC.softCurrency);
            Assert.True(Play.UC.neAreCoinsSpend);
            play.Do("wait 1.2");
            Assert.True(GM.IsStartGame);

            // The third loss: no more continue, only home.
            screen = play.Do("trigger Ball PlayerGate");
            Assert.Contains("continuePopup", screen);
            Assert.DoesNotContain("continuePanel", screen);
            Assert.Contains("bestText: Best: 1", screen);
            play.Do("click NEManager.homeBtn", "wait 1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // Restart keeps the data folder, so the record is read back from the save.
            play.Restart();
            Assert.Equal(1, Play.UC.neRecord);
            // A shorter run does not replace it.
            play.Do(ToEndless);
            Assert.Contains("bestText: Best: 1", play.Do("trigger Ball PlayerGate"));
            Assert.Equal(1, Play.UC.neRecord);
        }

        [Fact]
        public void E1_WithoutAVideoTheContinueCostsCoins_WithoutCoinsItSaysNoMoney()
        {
            var play = StartEndless();
            Play.UC.softCurrency = 100;
            // The flag is static; the finally restores it for the tests that follow. Only the loss
            // is inside, yet the ad stays off at the next click, so availability is settled when
            // the popup opens.
            ServiceIronSource.AdsAvailable = false;
            try
            {
                Assert.Contains("Text: 200", play.Do("trigger Ball PlayerGate"));
            }
            finally { ServiceIronSource.AdsAvailable = true; }
            Assert.Contains("is not shown", play.Do("click NEManager.continueAdBtn"));
            // 100 < 200: refused, and nothing is taken.
            Assert.Contains("Not enough coins!", play.Do("click NEManager.continueCoinsBtn"));
            Assert.Equal(100, Play.UC.softCurrency);
            Play.UC.softCurrency = 200;
            // The popup's ok closes the message before the retry.
            play.Do("click PopUp/okBtn", "click NEManager.continueCoinsBtn", "wait 1.2");
            Assert.True(GM.IsStartGame);
            // The coins were the one continue: a video ready again is not offered.
            Assert.DoesNotContain("continuePanel", play.Do("trigger Ball PlayerGate"));
        }

        [Fact]
        public void PartsOfALevelStayWithinTheConfigsMinAndMax()
        {
            var play = new Play();
            var configs = ServiceXML.Instance.GetAllNEConfig();
            int first = 0;
            foreach (var config in configs)
            {
                for (int i = 0; i < 8; i++)
                {
                    Play.UC.neLevel = first + i % config.levelsAmount;
                    Preloader.Instance.LoadNewScene("NewEndless", 1);
                    play.Do("wait 0.1");
                    Assert.InRange(Parts.childCount, config.minPartsAmount, config.maxPartsAmount);
                    Assert.Same(config.enemyPasses, NewCameraController.configPasses);
                }
                first += config.levelsAmount;
            }
            // Past the last config, the last one plays on.
            Play.UC.neLevel = first + 10;
            Preloader.Instance.LoadNewScene("NewEndless", 1);
            play.Do("wait 0.1");
            Assert.Same(configs[configs.Count - 1].enemyPasses, NewCameraController.configPasses);
        }
    }
}
