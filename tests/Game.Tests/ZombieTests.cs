using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ZombieTests
    {
        /// <summary>
        /// First() throws unless the Zombie scene is loaded.
        /// </summary>
        private static ZMManager ZM => EngineHost.FindAll<ZMManager>().First();
        private static string Scene => SceneManager.GetActiveScene().name;
        private static List<EnemyMoveZombie> Alive() =>
            EngineHost.FindAll<EnemyMoveZombie>().Where(z => z.gameObject.activeInHierarchy && z.life > 0).ToList();
        private static string T(string key) => Lean.Localization.LeanLocalization.GetTranslationText(key);

        // From the menu after the first match: the chooser's team, then its ball, load the scene.
        private static Play Enter(bool tutorialDone = true, Play play = null)
        {
            play = play ?? new Play();
            Play.UC.isTutorial = true;
            // With false, the intro ends in the tutorial wave and the game waits for its OK
            // button.
            Play.UC.isCompleteZombieTutorial = tutorialDone;
            // The choose-team confirm is clicked three times, with a 0.1 s wait before the last;
            // the assert below fails if the Zombie scene did not load.
            play.Do("click MainMenu.zombieBtn", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 0.1", "click ChooseTeam.confirmChoiceBTN");
            Assert.Equal("Zombie", Scene);
            return play;
        }

        // The intro (about 12.5 s) up to the ball's launch.
        private static Play Started()
        {
            var play = Enter();
            play.Do("wait 13");
            Assert.True(GameManagers.instance.IsStartGame);
            return play;
        }

        // A zombie can be touched once it has dug out (its collider on).
        private static string Touchable(Play play, EnemyMoveZombie z)
        {
            while (!z.GetComponent<Collider2D>().enabled) play.Do("wait 0.1");
            return GameHost.PathOf(z.gameObject);
        }

        private static void Hit(Play play, EnemyMoveZombie z) => play.Do("trigger Ball " + Touchable(play, z));

        private static void KillWave(Play play)
        {
            int wave = ZM.currentWaveIndex;
            // At most 300 rounds, each a hit or a 0.5 s wait, so a wave that never ends fails the
            // assert instead of hanging the test.
            for (int i = 0; i < 300 && ZM.currentWaveIndex == wave; i++)
            {
                // Alive() skips inactive zombies and those with no life left, so a killed zombie
                // is not hit again.
                var z = Alive().FirstOrDefault();
                if (z != null) Hit(play, z); else play.Do("wait 0.5");
            }
            // A cleared wave must advance the index by exactly one.
            Assert.Equal(wave + 1, ZM.currentWaveIndex);
        }

        // A zombie reaches the fans; the defeat title, then the end screen.
        private static string Defeat(Play play)
        {
            // Touchable waits for the collider, so the fans trigger comes from a zombie that has
            // dug out.
            play.Do("trigger " + Touchable(play, Alive().First()) + " Fans");
            return play.Do("wait 4");
        }

        [Fact]
        public void Z1_FirstTimeTheIntroLeadsToTheTutorialWave_OkLaunchesTheBall_TheTutorialIsSaved()
        {
            // A freeze taken in Endless and left by losing and going home does not pass into this game.
            var play = new Play();
            Play.UC.isTutorial = true;
            // With the speed, bomb and no-buff weights at zero, the FreezeBuff(Clone) triggered
            // below is there to take.
            ServiceXML.Instance.GetAllNEConfig().ForEach(c => c.speedWeight = c.bombWeight = c.noBufWeight = 0);
            play.Do("click MainMenu.endlessBtn", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 1.2");
            // The ball entering PlayerGate loses the Endless game while the freeze is still on.
            play.Do("trigger Ball FreezeBuff(Clone)", "trigger Ball PlayerGate", "click NEManager.homeBtn", "wait 1");
            Assert.True(Bot.isFreeze);
            Enter(tutorialDone: false, play);
            Assert.False(Bot.isFreeze);
            Assert.Equal(GAMEMODE.ZOMBIE, MainRoot.Instance.gameMode);
            // The waits add up: 7.2 + 2 + 2 = 11.2 s into the intro before the wave 0 title.
            Assert.Contains("cutsceneText: " + T("Save your fans"), play.Do("wait 7.2"));
            Assert.Contains("cutsceneText: " + T("Stop the zombies"), play.Do("wait 2"));
            Assert.Contains("title0: " + T("Wave") + " 0", play.Do("wait 2"));
            // Wave 0's zombies, from its pack, walk during the intro, then wait for the tutorial.
            var pack = ServiceXML.Instance.GetZombieWaves()[0].zombiePacks[0].packPrefabName;
            Assert.Equal(Resources.Load<GameObject>("Prefabs/ZombiePacks/" + pack).transform.childCount, Alive().Count);
            Assert.True(Alive().All(z => z.transform.position.y < 33));
            play.Do("wait 6");
            // speedScale 0 holds the zombies until the tutorial OK is clicked.
            Assert.Equal(0, ZMManager.speedScale);
            Assert.False(GameManagers.instance.IsStartGame);

            play.Do("click ZMManager.tutorialOkBTN");
            Assert.True(GameManagers.instance.IsStartGame);
            // The launch speed is checked to 3 decimal places.
            Assert.Equal(14f, GameManagers.instance.ball.GetVelocity().magnitude, 3);
            Assert.Equal(1, ZMManager.speedScale);
            KillWave(play);
            // The completed tutorial must still be set after a restart.
            play.Restart();
            Assert.True(Play.UC.isCompleteZombieTutorial);
        }

        [Fact]
        public void Z1_KillingAWavesZombiesBringsTheNextWaveFromTheData()
        {
            var play = Enter();
            var wave = ServiceXML.Instance.GetZombieWaves()[1];
            // Freeze keeps its weight, so a FreezeBuff(Clone) is there to trigger below.
            wave.bombWeight = wave.speedWeight = wave.multiplierWeight = 0;
            play.Do("wait 13");
            // With the tutorial done, play starts at wave 1, not wave 0.
            Assert.Equal(1, ZM.currentWaveIndex);
            // The wave is cleared while a freeze holds it: the next one comes when the freeze ends.
            play.Do("trigger Ball FreezeBuff(Clone)");
            KillWave(play);
            var screen = play.Do("wait 0.5");
            Assert.Contains("waveText: 2", screen);
            Assert.Contains("title0: " + T("Wave") + " 2", screen);
            play.Do("wait 5");
            var packs = ServiceXML.Instance.GetZombieWaves()[2].zombiePacks.Select(p => p.packPrefabName + "(Clone)");
            // The pack names are compared as a sequence, so the spawn order must match the data.
            Assert.Equal(packs, EngineHost.FindAll<EnemyMoveZombie>().Where(z => z.gameObject.activeInHierarchy).Select(z => z.transform.parent.name).Distinct());
        }

        [Theory]
        [InlineData("Bomb")]
        [InlineData("FreezeBuff")]
        [InlineData("SpeedUpBuff")]
        [InlineData("MultiplierBuff")]
        public void Z1_EachBuffWorksWhenTheBallTakesIt(string kind)
        {
            var play = Enter();
            var wave = ServiceXML.Instance.GetZombieWaves()[1];
            // Exactly one weight is 1, so the first buff spawned is of this kind.
            wave.bombWeight = kind == "Bomb" ? 1 : 0;
            wave.freezeWeight = kind == "FreezeBuff" ? 1 : 0;
            wave.speedWeight = kind == "SpeedUpBuff" ? 1 : 0;
            wave.multiplierWeight = kind == "MultiplierBuff" ? 1 : 0;
            play.Do("wait 13");
            var buff = GameObject.Find("Buffs").transform.GetChild(0).gameObject;
            Assert.Equal(kind + "(Clone)", buff.name);
            var zombie = Alive().First();
            // The zombie is moved onto the buff so the buff's effect reaches it.
            zombie.transform.position = buff.transform.position;
            play.Do("trigger Ball " + GameHost.PathOf(buff));
            switch (kind)
            {
                case "Bomb":
                    play.Do("wait 1");
                    // Unity's == reports a destroyed object as null.
                    Assert.True(zombie == null);
                    break;
                case "FreezeBuff":
                    var y = zombie.transform.position.y;
                    play.Do("wait 2");
                    Assert.True(Bot.isFreeze);
                    // While frozen, the zombie's height does not change.
                    Assert.Equal(y, zombie.transform.position.y);
                    play.Do("wait 4");
                    Assert.False(Bot.isFreeze);
                    // After the freeze ends, 6 s after the buff was taken, the zombie has moved
                    // down again.
                    Assert.True(zombie.transform.position.y < y);
                    break;
                case "SpeedUpBuff":
                    Assert.True(GameManagers.instance.ball.IsSpeedUp());
                    // The speed-up raises the ball speed from 14 to 14.2 and ends within 10.5 s.
                    Assert.Equal(14.2f, GameManagers.instance.ballSpeed);
                    play.Do("wait 10.5");
                    Assert.False(GameManagers.instance.ball.IsSpeedUp());
                    Assert.Equal(14f, GameManagers.instance.ballSpeed);
                    break;
                case "MultiplierBuff":
                    play.Do("wait 1");
                    var clones = EngineHost.FindAll<BallController>().Where(b => b.gameObject.activeInHierarchy && b.CompareTag("BallClone")).ToList();
                    Assert.Equal(2, clones.Count);
                    Assert.All(clones, b => Assert.True(b.GetVelocity().magnitude > 0));
                    play.Do("wait 10");
                    // Both clones are destroyed within 11 s of the buff being taken.
                    Assert.All(clones, b => Assert.True(b == null));
                    break;
            }
        }

        [Fact]
        public void Z1_AZombieReachingTheFansEndsTheGame_TheEndScreenRewardsTheClearedWaves()
        {
            var play = Started();
            // A zombie still underground has its collider off and does not end the game.
            Assert.Contains("nothing touched: Zombie0 is hidden", play.Do("trigger Pack01/Zombie0 Fans"));
            KillWave(play);
            var coins = Play.UC.softCurrency;
            var screen = Defeat(play);
            Assert.False(GameManagers.instance.IsStartGame);
            Assert.Contains("endMatchPanel", screen);
            Assert.Contains("resultText: 1", screen);
            Assert.Contains("bestText: " + T("New Best") + " 1", screen);
            Assert.Equal(1, Play.UC.lastWave);
            // One cleared wave pays 2 * 5 = 10 coins.
            Assert.Equal(coins + 2 * 5, Play.UC.softCurrency);
        }

        [Fact]
        public void Z1_TheRewardIsPaidWhenThePlayerPausesDuringTheDefeat()
        {
            var play = Started();
            KillWave(play);
            var coins = Play.UC.softCurrency;
            Assert.Contains("endMatchPanel", play.Do("trigger " + Touchable(play, Alive().First()) + " Fans", "click ZMManager.pauseBtn", "wait 4"));
            // The reward is paid even though the pause holds timeScale at 0.
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(coins + 2 * 5, Play.UC.softCurrency);
        }

        [Fact]
        public void Z1_AWaveClearedBeforeItsBuffCameLeavesNoBuffToTheNext()
        {
            var play = new Play();
            var waves = ServiceXML.Instance.GetZombieWaves();
            // Waves 1 and 3 have no buffs and wave 2's first buff comes after 6 s, so any buff
            // present after clearing both waves would be left over from wave 2.
            waves[1].buffCount = waves[3].buffCount = 0;
            waves[2].buffCooldown = 6;
            Enter(play: play).Do("wait 13");
            KillWave(play);
            KillWave(play);
            play.Do("wait 6");
            Assert.Equal(0, GameObject.Find("Buffs").transform.childCount);
        }

        [Fact]
        public void Z1_BuffsKeepComingAfterEveryPointOfTheFieldHasHeldOne()
        {
            var play = new Play();
            var wave = ServiceXML.Instance.GetZombieWaves()[1];
            // 300 buffs at 0.02 s apart are spawned in a second game, after the first game has
            // used the field's points.
            wave.buffCount = 300;
            wave.buffCooldown = 0.02f;
            wave.bombWeight = wave.freezeWeight = wave.multiplierWeight = 0;
            Enter(play: play).Do("wait 13");
            Defeat(play);
            play.Do("wait 5", "click ZMEndMatchUI.startNewButton", "wait 15");
            Assert.Equal(300, GameObject.Find("Buffs").transform.childCount);
        }

        [Fact]
        public void Z1_RematchFirstForAnAdThenFor200Coins_ThenNone()
        {
            var play = Started();
            // The first rematch is offered for an ad.
            Assert.Contains("adText", Defeat(play));
            play.Do("click ZMEndMatchUI.rematchButton", "wait 3");
            Assert.True(GameManagers.instance.IsStartGame);
            Assert.Equal(1, ZM.currentWaveIndex);
            Assert.NotEmpty(Alive());

            var coins = Play.UC.softCurrency;
            // The second costs 200 coins.
            Assert.Contains("coinsText", Defeat(play));
            play.Do("click ZMEndMatchUI.rematchButton", "wait 3");
            Assert.Equal(coins - 200, Play.UC.softCurrency);
            Assert.True(GameManagers.instance.IsStartGame);

            // After two rematches, none is offered.
            Assert.DoesNotContain("rematchPanel", Defeat(play));
        }

        [Fact]
        public void Z1_WithoutAVideoTheRematchCostsCoins_WithoutCoinsItSaysNoMoney()
        {
            var play = Started();
            // AdsAvailable is static, so the finally block restores it for the tests that follow.
            ServiceIronSource.AdsAvailable = false;
            try
            {
                Play.UC.softCurrency = 100;
                Assert.Contains("coinsText", Defeat(play));
                Assert.Contains("messageTxt: " + T("NoMoney"), play.Do("click ZMEndMatchUI.rematchButton"));
                // 100 coins is below the 200 rematch price, so nothing is charged.
                Assert.Equal(100, Play.UC.softCurrency);
            }
            finally { ServiceIronSource.AdsAvailable = true; }
        }

        [Fact]
        public void Z1_PauseStopsTime_ResumeCountsDown_HomeAsksThenLeavesForTheMenu()
        {
            var play = Started();
            Assert.Contains("pausePanel", play.Do("click ZMManager.pauseBtn"));
            Assert.Equal(0, Time.timeScale);
            // Resume counts down before time runs again; 2 s is enough for it to finish.
            play.Do("click ZMManager.resumeBtn", "wait 2");
            Assert.Equal(1, Time.timeScale);
            play.Do("click ZMManager.pauseBtn");
            Assert.Contains("messageTxt: " + T("Progress lost"), play.Do("click ZMManager.homeBtn"));
            play.Do("click PopUpUI.yesBtn", "wait 0.1");
            Assert.Equal("Menu", Scene);
            // Leaving from pause puts timeScale back to 1.
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Z1_EndScreenHomeLeadsToTheMenu_NoRewardBeforeAWaveIsCleared()
        {
            var play = Started();
            var coins = Play.UC.softCurrency;
            Defeat(play);
            Assert.Equal(coins, Play.UC.softCurrency);
            play.Do("wait 5", "click ZMEndMatchUI.homeButton", "wait 0.1");
            Assert.Equal("Menu", Scene);
        }

        // Rules

        [Fact]
        public void Rule_PastWave50TheWavesRepeat40To49_FasterEvery10Waves()
        {
            var play = Started();
            // Clearing wave 50 brings wave 51, which uses the data of wave 41 at speedScale 1.25.
            ZM.currentWaveIndex = 50;
            KillWave(play);
            Assert.Equal(1.25f, ZMManager.speedScale);
            var packs = ServiceXML.Instance.GetZombieWaves()[41].zombiePacks;
            Assert.Equal(packs.Sum(p => Resources.Load<GameObject>("Prefabs/ZombiePacks/" + p.packPrefabName).transform.childCount), ZMManager.totalWaveZombies);
        }
    }
}
