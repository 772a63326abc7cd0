// The "EPLTable" scene: the English league's table (EPLTableManager) with its 20 rows and the current matchday's ten
// matches (EPLMatchdayView), the coins/home/settings bar (TableMain), the ball and field customization (EPLCustomize)
// and the season's reward roulette (EPLRewardPanel).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the table scene's components in dependency order. The popup comes first because
    /// settings, the bar, the customization and the reward all take it. Settings come next because
    /// its panel is handed to the customization and the reward. The manager is filled last, once
    /// its rows, matchday view, customization and reward are set.
    /// </summary>
    public static class EPLTableScene
    {
        public static void Build(Scene scene)
        {
            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);

            // The settings, opened from the bar, the customization and the reward.
            var settings = scene.Add<SettingsUI>();
            // Created inactive; the same panel object is later given to both the customization and
            // the reward.
            var settingsPanel = Child(settings.transform, "SettingsPanel", false);
            Set(settings, "settingsPanel", settingsPanel);
            Set(settings, "popUp", popUp);
            Fill(settings);
            // Comes after Fill because it reads the listed members from settings.
            Under(settings, settingsPanel, "soundBTN", "musicBTN", "playGamesBTN", "okBTN", "pickLanguageBTN", "removeAdsBTN", "achievementBtm", "leaderboadrBtn", "languagesPanel");
            Get<GameObject>(settings, "customizationPanel").SetActive(false);

            var main = scene.Add<TableMain>("MainPanel");
            Set(main, "settings", settings);
            Set(main, "popUp", popUp);
            Fill(main);

            // The table: a row per team, and the current matchday's matches.
            var manager = scene.Add<EPLTableManager>();
            var tablePanel = Child(manager.transform, "TablePanel");
            var rows = new List<TextMeshProUGUI>();
            // One row per team in the XML data, named Row1 to RowN.
            for (int i = 0; i < ServiceXML.Instance.eplTeams.Count; i++)
                rows.Add(Child(tablePanel.transform, "Row" + (i + 1)).AddComponent<TextMeshProUGUI>());
            Set(manager, "tableRows", rows);
            var matchday = Child(manager.transform, "MatchdayPanel").AddComponent<EPLMatchdayView>();
            // A list already on the view is reused, otherwise a new one is made; either way it is
            // set back afterwards.
            var views = Get<List<EPLMatchView>>(matchday, "matchViews") ?? new List<EPLMatchView>();
            int perDay = 0;
            // perDay is the largest match count over all matchdays, so every matchday fits; it
            // stays 0 when there are none.
            foreach (var day in ServiceXML.Instance.eplMatchdays) perDay = System.Math.Max(perDay, day.matches.Count);
            for (int i = 0; i < perDay; i++)
            {
                var view = Child(matchday.transform, "Match" + (i + 1));
                view.AddComponent<Image>().enabled = false;
                // Fill's result is added, so each view is filled before the list is handed to the
                // matchday.
                views.Add(Fill(view.AddComponent<EPLMatchView>()));
            }
            Set(matchday, "matchViews", views);
            Fill(matchday);
            Set(manager, "matchdayView", matchday);

            // The customization of the league's ball and field: its panel opens over the table.
            var customize = scene.Add<EPLCustomize>();
            Set(customize, "popUp", popUp);
            Set(customize, "settingsPanel", settingsPanel);
            var customizePanel = Child(customize.transform, "CustomizePanel", false);
            Set(customize, "panel", customizePanel);
            // A single template serves as both the ball preview prefab and the field preview
            // prefab.
            var preview = scene.Template("EPLCustomizePreview", typeof(Image));
            Set(customize, "ballPreviewPrefab", preview);
            Set(customize, "fieldPreviewPrefab", preview);
            Fill(customize);
            // Runs after Fill, so the members that Fill provides exist when they are placed under
            // the customization panel.
            AllUnder(customize, customizePanel);
            Under(customize, Get<GameObject>(customize, "ballPage"), "ballPreviewScroll", "ballNameTXT");
            Under(customize, Get<GameObject>(customize, "fieldPage"), "fieldPreviewScroll", "fieldNameTXT");
            Under(customize, Get<GameObject>(customize, "buttonForCoins"), "buttonForCoinsTxt");
            Under(customize, Get<GameObject>(customize, "buttonForAdd"), "buttonForAddTxt");
            Get<GameObject>(customize, "randomPurchasePanel").SetActive(false);
            var randomParent = Get<Transform>(customize, "randomScrollParent");
            // One grayscale material at full strength, shared by all five random slot images.
            var grey = new Material(Shader.Find("UI/Grayscale")) { name = "Grayscale" };
            grey.SetFloat("_GrayscaleAmount", 1f);
            for (int i = 0; i < 5; i++) Child(randomParent, "Random" + i).AddComponent<Image>().material = grey;
            // Each preview scroll is wired to its own value-changed handler on the customization.
            Scroll(Get<Transform>(customize, "ballPreviewScroll"), customize.OnBallScrollValueChanged);
            Scroll(Get<Transform>(customize, "fieldPreviewScroll"), customize.OnFieldScrollValueChanged);
            Set(manager, "customize", customize);

            // The reward roulette: shown at the season's end for the first three places.
            var reward = scene.Add<EPLRewardPanel>("EPLReward");
            Set(reward, "settingsPanel", settingsPanel);
            Set(reward, "popUp", popUp);
            var rewardPanel = Child(reward.transform, "RewardPanel", false);
            Set(reward, "panel", rewardPanel);
            foreach (var f in new[] { "teamPrefab", "ballPrefab", "fieldPrefab" })
            {
                var t = scene.Template("Reward" + f);
                Child(t.transform, "Preview").AddComponent<Image>();
                Set(reward, f, t);
            }
            var coin = scene.Template("RewardCoin");
            Child(coin.transform, "Amount").AddComponent<TextMeshProUGUI>();
            Set(reward, "coinPrefab", coin);
            // Templates and fields are set before Fill, and the members listed on the next line
            // are placed under the panel only after it.
            Fill(reward);
            Under(reward, rewardPanel, "scroll", "nameTxt", "claimBtn", "secondRollBtn", "adLoading", "settingsBtn", "softCurrencyTxt");
            Get<GameObject>(reward, "adLoading").SetActive(false);
            Set(manager, "rewardPanel", reward);

            // The manager is filled last, once tableRows, matchdayView, customize and rewardPanel
            // are set; its play and customize buttons then go under the table panel.
            Fill(manager);
            Under(manager, tablePanel, "playBtn", "customizeBtn");
        }
    }
}
