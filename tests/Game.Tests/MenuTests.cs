using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Host;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The main menu's jobs (M2..M10), played from the menu as a player starts them.
    public class MenuTests : IDisposable
    {
        // Static state the menu's jobs change, given back after each test.
        private readonly TutorialMode tutorialMode = Preloader.tutorialMode;
        private readonly string language = LeanLocalization.CurrentLanguage;
        /// <summary>
        /// M9 points the default proxy at local ports; it is restored after each test.
        /// </summary>
        private readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

        public void Dispose()
        {
            Preloader.tutorialMode = tutorialMode;
            if (LeanLocalization.CurrentLanguage != language) LeanLocalization.CurrentLanguage = language;
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>
        /// Reads the current language's text, so expected messages follow a language change.
        /// </summary>
        private static string T(string key) => LeanLocalization.GetTranslationText(key);
        private static string Scene => SceneManager.GetActiveScene().name;
        private static ChooseTeam Chooser => EngineHost.FindAll<ChooseTeam>().First();

        // A player who has played the first match (the tutorial's end sets isTutorial) starts the game again.
        private static Play AfterFirstMatch()
        {
            var play = new Play();
            Play.UC.isTutorial = true;
            // The restart builds the menu again with the flag already set, as after a real first
            // match.
            play.Restart();
            return play;
        }

        [Fact]
        public void M2_BeforeTheFirstMatchModesAskForIt_AfterItTheyOpenTheChooserOrContinuePanel()
        {
            var play = new Play();
            foreach (var mode in new[] { "endlessBtn", "zombieBtn", "crazyBtn" })
            {
                // Before the first match these modes only show the "Play Match" message and never
                // open the chooser.
                Assert.Contains("messageTxt: " + T("Play Match"), play.Do("click MainMenu." + mode));
                Assert.False(Chooser.IsActive());
                play.Do("click PopUpUI.okBtn");
            }
            // World Cup and EPL instead lead into their tutorial match in the Endless scene.
            play.Do("click MainMenu.worldCupBtn");
            Assert.Equal(("Endless", TutorialMode.WC), (Scene, Preloader.tutorialMode));
            // The restart leaves the Endless scene for the menu again.
            play.Restart();
            play.Do("click MainMenu.ePLBtn");
            Assert.Equal(("Endless", TutorialMode.EPL), (Scene, Preloader.tutorialMode));

            Play.UC.isTutorial = true;
            play.Restart();
            Assert.Contains("bottomPanel", play.Do("screen"));
            // The first World Cup chooser (its team is free) hides its back button, and Escape keeps it open; left by
            // quitting, the World Cup then offers to continue.
            play.Do("click MainMenu.worldCupBtn");
            Assert.Equal((true, Mode.WorldCup), (Chooser.IsActive(), Chooser.choosenMode));
            play.Do("key escape");
            Assert.True(Chooser.IsActive());
            play.Restart();
            Assert.Contains("continuePanel", play.Do("click MainMenu.worldCupBtn"));
            Assert.DoesNotContain("continuePanel", play.Do("click MainMenu.continueBackBtn"));
            var modes = new[] { ("endlessBtn", Mode.Endless), ("zombieBtn", Mode.Zombie), ("crazyBtn", Mode.CrazyCup), ("ePLBtn", Mode.EPL) };
            foreach (var (button, mode) in modes)
            {
                Assert.DoesNotContain("PopUp", play.Do("click MainMenu." + button));
                Assert.Equal((true, mode), (Chooser.IsActive(), Chooser.choosenMode));
                play.Do("key escape");
                // Escape closes every chooser but the first league chooser.
                Assert.Equal(mode == Mode.EPL, Chooser.IsActive()); // the first league chooser's team is free too
            }
        }

        [Fact]
        public void M3_ChooserBuysABallWithCoinsOrSaysNoMoney_ConfirmingLoadsTheModeScene()
        {
            var play = AfterFirstMatch();
            // Russia costs 0 coins: the first confirm owns it, the next goes on to the balls.
            play.Do("click MainMenu.endlessBtn", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 0.1");
            // A -200 drag shows the Ice Ball at 800 coins, more than the 500 held.
            var screen = play.Do("drag ChooseTeam.ballPreviewScroll -200 0");
            Assert.Contains("ballNameTXT: Ice Ball", screen);
            Assert.Contains("buttonForCoinsTxt: 800", screen);
            Assert.Contains("messageTxt: " + T("NoMoney"), play.Do("click ChooseTeam.confirmChoiceBTN"));
            // The refused purchase costs nothing.
            Assert.Equal(500, Play.UC.softCurrency);

            // A 100 drag goes back one ball, to the FireBall at 300: 500 - 300 = 200.
            play.Do("click PopUpUI.okBtn", "drag ChooseTeam.ballPreviewScroll 100 0");
            screen = play.Do("click ChooseTeam.confirmChoiceBTN");
            Assert.Equal(200, Play.UC.softCurrency);
            Assert.Contains("FireBall", Play.UC.purchasedBalls);
            Assert.Contains("softCurrencyTxt: 200", screen);
            // An owned ball shows no price.
            Assert.DoesNotContain("buttonForCoinsTxt", screen);
            play.Do("click ChooseTeam.confirmChoiceBTN");
            Assert.Equal(("NewEndless", "Russia", "FireBall"), (Scene, Play.UC.nePlayerTeamId, Play.UC.neBallId));

            // Reopened, the chooser shows the saved ball, and confirming takes it.
            play.Restart();
            Assert.Contains("ballNameTXT: Fire Ball", play.Do("click MainMenu.endlessBtn", "wait 0.1", "click ChooseTeam.confirmChoiceBTN", "wait 0.1"));
            play.Do("click ChooseTeam.confirmChoiceBTN");
            Assert.Equal(("NewEndless", "FireBall"), (Scene, Play.UC.neBallId));

            play.Restart();
            play.Do("click MainMenu.zombieBtn", "click ChooseTeam.confirmChoiceBTN", "wait 0.1", "click ChooseTeam.confirmChoiceBTN");
            // Without a ball bought for Zombie mode, the default ball is kept.
            Assert.Equal(("Zombie", "DefaultBall"), (Scene, Play.UC.zBallId));
        }

        [Fact]
        public void M3_RandomRouletteOwnsABallForItsPrice_AnAdPays150()
        {
            var play = AfterFirstMatch();
            play.Do("click MainMenu.zombieBtn", "click ChooseTeam.confirmChoiceBTN", "click ChooseTeam.confirmChoiceBTN", "wait 0.1");
            Assert.Contains("randomPurchasePanel", play.Do("click ChooseTeam.randomBtn"));
            // The roulette button is disabled while the roll turns.
            Assert.Contains("randomBtn is not shown or not interactable", play.Do("click ChooseTeam.randomBtn"));
            // The roulette took all 500 coins.
            Assert.Equal(0, Play.UC.softCurrency);
            var screen = play.Do("wait 5");
            Assert.DoesNotContain("randomPurchasePanel", screen);
            // The roll owns exactly one new ball besides the default one.
            var prize = Assert.Single(Play.UC.purchasedBalls.Except(new[] { "DefaultBall" }));
            Assert.Contains("ballNameTXT: " + ServiceXML.Instance.balls.Find(b => b.id == prize).name, screen);

            Assert.Contains("messageTxt: " + T("NoMoney"), play.Do("click ChooseTeam.randomBtn"));
            Assert.Equal(2, Play.UC.purchasedBalls.Count);
            // An ad pays 150 coins.
            Assert.Contains("softCurrencyTxt: 150", play.Do("click PopUpUI.okBtn", "click ChooseTeam.adBtn"));
            Assert.Equal(150, Play.UC.softCurrency);
            play.Do("click ChooseTeam.confirmChoiceBTN");
            Assert.Equal(("Zombie", prize), (Scene, Play.UC.zBallId));
        }

        [Fact]
        public void M4_CustomizationBuysAndSelectsAField_TheMenuBackgroundFollows()
        {
            var play = new Play();
            var customization = EngineHost.FindAll<CustomizationUI>().First();
            // The local function captures the variable, so after it is reassigned it reads the new
            // object.
            string[] Background() => SceneKit.Get<List<Image>>(customization, "backgroundImages").Select(i => i.sprite.name).ToArray();

            play.Do("click MainMenu.customizationBtn", "click CustomizationUI.fieldsBTN", "drag CustomizationUI.fieldPreviewScroll -200 0");
            Assert.Contains("messageTxt: " + T("NoMoney"), play.Do("click CustomizationUI.confirmChoiceBTN"));
            Assert.Equal("DefaultField", Play.UC.currentField);

            play.Do("click PopUpUI.okBtn", "drag CustomizationUI.fieldPreviewScroll 100 0");
            var screen = play.Do("click CustomizationUI.confirmChoiceBTN");
            Assert.Contains("fieldNameTXT: Moon", screen);
            // The Moon field takes every coin and becomes the current field.
            Assert.Equal((0, "MoonField"), (Play.UC.softCurrency, Play.UC.currentField));
            Assert.Contains("MoonField", Play.UC.purchasedFields);
            // The four menu backgrounds follow the field in top/bottom pairs.
            Assert.Equal(new[] { "MoonFieldTop", "MoonFieldBottom", "MoonFieldTop", "MoonFieldBottom" }, Background());
            Assert.DoesNotContain("fieldsPanel", play.Do("click MainMenu.customizationCloseBtn"));

            // After a restart the background is the saved field's; closed and reopened, the customization still works.
            play.Restart();
            customization = EngineHost.FindAll<CustomizationUI>().First();
            Assert.Equal("MoonFieldTop", Background()[0]);
            play.Do("click MainMenu.customizationBtn", "click MainMenu.customizationCloseBtn", "click MainMenu.customizationBtn",
                "click CustomizationUI.fieldsBTN", "click CustomizationUI.confirmChoiceBTN");
            // Confirming on the default field selects it again, and the background follows.
            Assert.Equal("DefaultField", Play.UC.currentField);
            Assert.Equal("DefaultFieldTop", Background()[0]);

            // Its random button (two ads pay for a team) owns and shows a prize.
            var owned = Play.UC.purchasedTeams.ToList();
            // Two ads pay for the random team.
            play.Do("click CustomizationUI.teamsBTN", "click CustomizationUI.adBTN", "click CustomizationUI.adBTN", "click CustomizationUI.randomBTN");
            screen = play.Do("wait 5");
            var prize = Assert.Single(Play.UC.purchasedTeams.Except(owned));
            Assert.Contains("teamNameTXT: " + ServiceXML.Instance.teams.Find(t => t.id == prize).name, screen);
            Assert.DoesNotContain("randomPurchasePanel", screen);

            // Its object hidden and shown again (as with a parent panel), its buttons still answer.
            var coins = Play.UC.softCurrency;
            play.Do("click MainMenu.customizationCloseBtn");
            customization.gameObject.SetActive(false);
            customization.gameObject.SetActive(true);
            // The prize is owned but not yet selected.
            Assert.NotEqual(prize, Play.UC.currentPlayerTeam);
            play.Do("click MainMenu.customizationBtn", "click CustomizationUI.confirmChoiceBTN");
            Assert.Equal(prize, Play.UC.currentPlayerTeam);
            Assert.Contains("ballSkinsPanel", play.Do("click CustomizationUI.ballsBTN"));
            play.Do("click CustomizationUI.adBTN");
            // The ball panel's ad also pays 150.
            Assert.Equal(coins + 150, Play.UC.softCurrency);
        }

        [Fact]
        public void M5_SoundAndMusicTurnedOffStayOff_GooglePlaySignInIsRefused()
        {
            var play = new Play();
            string[] PostedSince(int n) => AkSoundEngine.Posted.Skip(n).Select(p => p.eventName).ToArray();
            var posted = AkSoundEngine.Posted.Count;
            play.Do("click MainMenu.settingsBtn", "click SettingsUI.soundBTN", "click SettingsUI.musicBTN");
            Assert.Equal((false, false), (Play.UC.isSound, Play.UC.isMusic));
            // Only the Stop events are checked, in order: effects first, then music.
            Assert.Equal(new[] { "StopSFX", "StopMusic" }, PostedSince(posted).Where(e => e.StartsWith("Stop")));
            // Play Games sign-in always fails here.
            Assert.Contains("messageTxt: " + T("GooglePlayLoginFail"), play.Do("click SettingsUI.playGamesBTN"));
            Assert.DoesNotContain("settingsPanel", play.Do("click PopUpUI.okBtn", "click SettingsUI.okBTN"));

            posted = AkSoundEngine.Posted.Count;
            play.Restart();
            Assert.Equal((false, false), (Play.UC.isSound, Play.UC.isMusic));
            // After the restart both Stop events are posted again, so the saved settings take
            // effect at startup.
            Assert.Equal(new[] { "StopSFX", "StopMusic" }, PostedSince(posted).Where(e => e.StartsWith("Stop")));

            // Its object hidden and shown again (as with a parent panel), its buttons still answer.
            var settings = EngineHost.FindAll<SettingsUI>().First().gameObject;
            settings.SetActive(false);
            settings.SetActive(true);
            play.Do("click MainMenu.settingsBtn", "click SettingsUI.soundBTN");
            Assert.True(Play.UC.isSound);
        }

        [Fact]
        public void M6_RussianRenamesTheTeamsAndReloadsTheMenu()
        {
            var play = new Play();
            var menu = EngineHost.FindAll<MainMenu>().First();
            play.Do("click MainMenu.settingsBtn", "click SettingsUI.pickLanguageBTN", "click Russian");
            var screen = play.Do("click LanguagesUI.confirmBTN", "wait 0.1");
            Assert.Equal("Russian", LeanLocalization.CurrentLanguage);
            Assert.Equal(("Россия", "Огненный мяч", "Луна"), (ServiceXML.Instance.teams[0].name, ServiceXML.Instance.balls[1].name, ServiceXML.Instance.fields[1].name));
            // Unity's == gives true for the destroyed menu, so the language change reloaded the
            // scene.
            Assert.True(menu == null);
            Assert.Equal("Menu", Scene);
            Assert.DoesNotContain("settingsPanel", screen);
            // The "Play Match" message now comes in Russian.
            Assert.Contains("Сыграйте", play.Do("click MainMenu.endlessBtn"));
        }

        [Fact]
        public void M7_RemoveAdsAsksToCheckTheInternet_APaidPurchaseHidesTheButton()
        {
            var play = new Play();
            Assert.Contains("messageTxt: " + T("CheckInternet"), play.Do("click MainMenu.removeAdsBtn"));
            play.Do("click PopUpUI.okBtn");

            // Completes the no-ads purchase directly, without a store.
            IAPManager.Instance.CompletePurchaseForTest(IAPManager.PRODUCT_NO_ADS);
            Assert.Contains("removeAdsBtn is not shown", play.Do("click MainMenu.removeAdsBtn"));
            play.Restart();
            // The no-ads purchase survives a restart.
            Assert.Contains("removeAdsBtn is not shown", play.Do("click MainMenu.removeAdsBtn"));
        }

        [Fact]
        public void M8_DailyRewardIsClaimedOnceADay()
        {
            var play = AfterFirstMatch();
            Assert.Contains("Day 1: 100 coins - ready", play.Do("click MainMenu.dailyRewardBtn"));
            Assert.Contains("Day 2: Star Ball - next", play.Do("click DailyRewardManager.claimBtn"));
            // 500 + 100 = 600 coins, day 1 claimed.
            Assert.Equal((600, 1), (Play.UC.softCurrency, Play.UC.lastClaimedRewardDayNumber));

            play.Restart();
            Assert.Contains("Day 1: 100 coins - claimed", play.Do("click MainMenu.dailyRewardBtn"));
            // A second claim on the same day is refused.
            Assert.Contains("claimBtn is not shown or not interactable", play.Do("click DailyRewardManager.claimBtn"));
            Assert.Equal((600, 1), (Play.UC.softCurrency, Play.UC.lastClaimedRewardDayNumber));
        }

        [Fact]
        public void M9_SocialLinkPaysOnceOnReturn_OnlyWithAConnection()
        {
            var play = AfterFirstMatch();
            // Opens the link, waits briefly, and takes focus away from the game as leaving it
            // does.
            string[] visit = { "click MainMenu.facebookCompanyBtn", "wait 0.2", "focus off" };

            // No connection: the check goes to a port on this machine where nothing listens.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            // The +200 label shows, but without a connection nothing is paid and no link opens.
            Assert.Contains("facebookCompanyTxt: +200", play.Do(visit));
            play.Do("focus on");
            Assert.Equal(500, Play.UC.softCurrency);
            Assert.Empty(EngineHost.OpenedUrls);

            // The check is answered by a server on this machine.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var asked = new ConcurrentQueue<string>();
            // Not awaited; the task ends when server.Stop makes the accept throw.
            Task.Run(() => Answer200(server, asked));
            try
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
                Assert.DoesNotContain("facebookCompanyTxt", play.Do(visit));
                // The link opens only after the connection check is answered.
                Assert.Equal("https://www.facebook.com/ZalriTixGames/", Assert.Single(EngineHost.OpenedUrls));
                // The reward is paid on return: 500 + 200 = 700.
                Assert.Contains("coinText: +200", play.Do("focus on"));
                Assert.Equal(700, Play.UC.softCurrency);
                // Through a proxy the request line carries the absolute URL, which shows where the
                // check went.
                Assert.StartsWith("GET http://google.com/", asked.First());

                play.Do(visit);
                play.Do("focus on");
                // A second visit still opens the link but pays nothing.
                Assert.Equal(700, Play.UC.softCurrency);
                Assert.Equal(2, EngineHost.OpenedUrls.Count);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Returns a port that was free a moment ago and now has no listener.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Answers 200 to whatever it is asked, until stopped.
        private static void Answer200(TcpListener server, ConcurrentQueue<string> asked)
        {
            try
            {
                while (true)
                {
                    // One request per connection; the client is closed after each answer.
                    using var client = server.AcceptTcpClient();
                    var stream = client.GetStream();
                    var buffer = new byte[4096];
                    // Records only the bytes of the first read, at most 4096.
                    asked.Enqueue(Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    // Content-Length 9 is the length of "<html>ok!"; Connection: close ends the
                    // response there.
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 9\r\nConnection: close\r\n\r\n<html>ok!"));
                }
            }
            catch (Exception) { }
        }

        [Fact]
        public void M10_EscapeClosesPanelsThenAsksToQuit_OtherGamesOpenTheirStorePages()
        {
            var play = new Play();
            // One Escape closes both the language panel and the settings behind it.
            var screen = play.Do("click MainMenu.settingsBtn", "click SettingsUI.pickLanguageBTN", "key escape");
            Assert.DoesNotContain("settingsPanel", screen);
            Assert.DoesNotContain("LanguagesPanel", screen);

            play.Do("click MainMenu.moreGamesBtn");
            foreach (var b in new[] { "otherGameSkeletonBtn", "otherGameTTUBtn", "otherMazeRaceBtn", "otherHoldITBtn", "otherShoeLineBtn", "otherBlockyWordsBtn" })
                play.Do("click MainMenu." + b);
            var games = new[] { "skeleton", "taptounbox", "racepuzzle", "holder", "shoelinerush", "blockywords" };
            // The store pages open in the order the buttons were clicked.
            Assert.Equal(games.Select(g => "market://details?id=kz.zalritix." + g), EngineHost.OpenedUrls);
            Assert.DoesNotContain("moreGamesPanel", play.Do("key escape"));

            // On the bare menu, Escape asks to quit.
            Assert.Contains("messageTxt: " + T("QuitTheGame"), play.Do("key escape"));
            play.Do("click PopUpUI.noBtn");
            // No keeps the game running; only Yes requests the quit.
            Assert.False(EngineHost.QuitRequested);
            play.Do("key escape", "click PopUpUI.yesBtn");
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
