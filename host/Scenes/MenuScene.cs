// The "Menu" scene: the main menu with its chooser, customization, settings, languages, popup and daily reward.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class MenuScene
    {
        public static void Build(Scene scene)
        {
            var popUp = scene.Add<PopUpUI>("PopUp");
            var daily = scene.Add<DailyRewardManager>();
            var chooseTeam = scene.Add<ChooseTeam>();
            var customization = scene.Add<CustomizationUI>();
            var settings = scene.Add<SettingsUI>();
            var menu = scene.Add<MainMenu>();
            Fill(popUp);
            Fill(daily);
            var dailyPanel = Get<GameObject>(daily, "dailyRewardPanel").transform;
            // These are moved into the panel so that showing or hiding the panel carries them too.
            foreach (var f in new[] { "rewardsTxt", "claimBtn", "closeBtn" }) Get<Component>(daily, f).transform.SetParent(dailyPanel, false);

            // The main menu: panels shared with the customization and settings components. The customization
            // component, as the chooser, sits on an always-active object with its panel as a child.
            var customizationPanel = Child(customization.transform, "customizationPanel");
            // These are set before Fill, so the menu uses the shared popup and the customization
            // panel made just above.
            Set(menu, "popupPanel", popUp.gameObject);
            Set(menu, "customizationPanel", customizationPanel);
            Fill(menu);
            Under(menu, Get<GameObject>(menu, "continuePanel"), "continueBtn", "newGameCrazy", "newEasyGameBtn", "newNormalGameBtn", "newNormalGameTxt",
                "newHardGameBtn", "newHardGameTxt", "newEPLGameBtn", "continueBackBtn", "wcTitleTxt", "ccTitleTxt", "eplTitleTxt");
            Under(menu, Get<GameObject>(menu, "moreGamesPanel"), "otherGameSkeletonBtn", "otherGameTTUBtn", "otherMazeRaceBtn", "otherHoldITBtn",
                "otherShoeLineBtn", "otherBlockyWordsBtn");
            foreach (var f in new[] { "settingsPanel", "freeGiftPanel", "continuePanel", "moreGamesPanel" })
                Get<GameObject>(menu, f).SetActive(false);
            Get<Button>(menu, "removeAdsBtn").gameObject.SetActive(false);
            Get<TextMeshProUGUI>(menu, "coinText").gameObject.SetActive(false);
            // The coin text is set here even though it starts hidden at the line above.
            foreach (var f in new[] { "coinText", "facebookCompanyTxt", "instagramCompanyTxt" }) Get<TextMeshProUGUI>(menu, f).text = "+200";
            Under(menu, Get<Button>(menu, "facebookCompanyBtn").gameObject, "facebookCompanyTxt");
            Under(menu, Get<Button>(menu, "instagramCompanyBtn").gameObject, "instagramCompanyTxt");
            // Only these three mode buttons get ButtonVisualBehaviour.
            foreach (var f in new[] { "crazyBtn", "zombieBtn", "endlessBtn" }) Get<Button>(menu, f).gameObject.AddComponent<ButtonVisualBehaviour>();

            var settingsPanel = Get<GameObject>(menu, "settingsPanel");
            Set(settings, "settingsPanel", settingsPanel);
            Set(settings, "customizationPanel", Get<GameObject>(menu, "customizationPanel"));
            Child(settingsPanel.transform, "SoundsPanel");
            Child(settingsPanel.transform, "ButtonsPanel");
            // The languages panel starts hidden. It is shared with SettingsUI, which is given it
            // below before its own Fill.
            var languagesPanel = Child(settingsPanel.transform, "LanguagesPanel", false);
            var languages = languagesPanel.AddComponent<LanguagesUI>();
            // Fill returns the component it filled, so its languageButtons can be read straight
            // away.
            var buttons = Get<Transform>(Fill(languages), "languageButtons");
            foreach (var language in new[] { "English", "Russian" })
            {
                var b = Child(buttons, language);
                b.AddComponent<Button>();
                Dress(b);
            }
            Set(settings, "languagesPanel", languagesPanel);
            Fill(settings);
            // This runs after Fill(settings), so the buttons Fill made are moved into the settings
            // panel.
            Under(settings, settingsPanel, "soundBTN", "musicBTN", "playGamesBTN", "okBTN", "pickLanguageBTN", "removeAdsBTN", "achievementBtm", "leaderboadrBtn");

            Set(customization, "customizationPanel", customizationPanel);
            Set(customization, "mainMenuPanel", Get<GameObject>(menu, "mainMenu"));
            Set(customization, "settingsPanel", settingsPanel);
            Set(customization, "backBTN", Get<Button>(menu, "customizationCloseBtn"));
            Fill(customization);
            Under(customization, Get<GameObject>(customization, "teamSkinsPanel"), "teamNameTXT", "worldCupPanel", "crazyPanel");
            Under(customization, Get<GameObject>(customization, "ballSkinsPanel"), "ballNameTXT");
            Under(customization, Get<GameObject>(customization, "fieldsPanel"), "fieldNameTXT");
            Under(customization, Get<GameObject>(customization, "buttonForCoins"), "buttonForCoinsTxt");
            Under(customization, Get<GameObject>(customization, "buttonForAdd"), "buttonForAddTxt");
            var customizationRandom = Get<Transform>(customization, "randomScrollParent");
            // There are five random-purchase images. The chooser builds the same five below.
            for (int i = 0; i < 5; i++) Child(customizationRandom, "Random" + i).AddComponent<Image>();
            AllUnder(customization, customizationPanel);
            // The panel is hidden only after everything has been put under it.
            customizationPanel.SetActive(false);
            Get<GameObject>(customization, "randomPurchasePanel").SetActive(false);
            Get<GameObject>(customization, "packPanel").SetActive(false);
            Scroll(Get<Transform>(customization, "teamWCPreviewScroll"), customization.OnNormalTeamScrollValueChanged);
            Scroll(Get<Transform>(customization, "teamCrazyPreviewScroll"), customization.OnCrazyTeamScrollValueChanged);
            Scroll(Get<Transform>(customization, "ballPreviewScroll"), customization.OnBallScrollValueChanged);
            Scroll(Get<Transform>(customization, "fieldPreviewScroll"), customization.OnFieldScrollValueChanged);
            // One template serves all three preview prefabs. Its "Selected" child starts hidden.
            var preview = scene.Template("CustomizationPreview", typeof(Image));
            Child(preview.transform, "Selected", false);
            foreach (var f in new[] { "teamPreviewPrefab", "ballPreviewPrefab", "fieldPreviewPrefab" }) Set(customization, f, preview);
            var fieldSprites = Get<System.Collections.Generic.List<Sprite>>(customization, "fieldSprites");
            // Each field adds two sprites, top and then bottom, so field k holds indices 2k and 2k
            // + 1. For example, "Moon" is 2 and 3, and "TokyoStreet" is 20 and 21. Reordering this
            // list shifts every index.
            foreach (var field in new[] { "Default", "Moon", "Orc", "Sakura", "Zombie", "PirateShip", "Beach", "ElfForest", "Snow", "SpaceShip", "TokyoStreet" })
            {
                fieldSprites.Add(Blank(field + "FieldTop"));
                fieldSprites.Add(Blank(field + "FieldBottom"));
            }
            var backgrounds = Get<System.Collections.Generic.List<Image>>(customization, "backgroundImages");
            // The four backgrounds are children of mainMenu, so they show and hide with it.
            for (int i = 0; i < 4; i++) backgrounds.Add(Child(Get<GameObject>(menu, "mainMenu").transform, "Background" + i).AddComponent<Image>());

            // The chooser sits on an always-active object, with its panel as a child.
            Set(chooseTeam, "settingsPanel", settingsPanel);
            Fill(chooseTeam);
            // This moves the chooser's objects under its panel. The Under calls below then place
            // the name texts and buttons inside their pages.
            AllUnder(chooseTeam, Get<GameObject>(chooseTeam, "panel"));
            Under(chooseTeam, Get<GameObject>(chooseTeam, "teamPage"), "teamNameTXT");
            Under(chooseTeam, Get<GameObject>(chooseTeam, "ballPage"), "ballNameTXT");
            Under(chooseTeam, Get<GameObject>(chooseTeam, "fieldPage"), "fieldNameTXT");
            Under(chooseTeam, Get<GameObject>(chooseTeam, "buttonForCoins"), "buttonForCoinsTxt");
            Under(chooseTeam, Get<GameObject>(chooseTeam, "buttonForAdd"), "buttonForAddTxt");
            // The panel starts hidden. The object the chooser sits on stays active.
            Get<GameObject>(chooseTeam, "panel").SetActive(false);
            Get<GameObject>(chooseTeam, "randomPurchasePanel").SetActive(false);
            Get<GameObject>(chooseTeam, "packPanel").SetActive(false);
            var randomParent = Get<Transform>(chooseTeam, "randomScrollParent");
            for (int i = 0; i < 5; i++) Child(randomParent, "Random" + i).AddComponent<Image>();
            Scroll(Get<Transform>(chooseTeam, "teamWCPreviewScroll"), chooseTeam.OnNormalTeamScrollValueChanged);
            Scroll(Get<Transform>(chooseTeam, "teamCrazyPreviewScroll"), chooseTeam.OnCrazyTeamScrollValueChanged);
            // Only the chooser has the EPL scroll.
            Scroll(Get<Transform>(chooseTeam, "eplPreviewScroll"), chooseTeam.OnEPLTeamScrollValueChanged);
            Scroll(Get<Transform>(chooseTeam, "ballPreviewScroll"), chooseTeam.OnBallScrollValueChanged);
            Scroll(Get<Transform>(chooseTeam, "fieldPreviewScroll"), chooseTeam.OnFieldScrollValueChanged);
            var chooserPreview = scene.Template("ChooserPreview", typeof(Image));
            Child(chooserPreview.transform, "Selected", false);
            foreach (var f in new[] { "teamPreviewPrefab", "ballPreviewPrefab", "fieldPreviewPrefab" }) Set(chooseTeam, f, chooserPreview);
            var eplPreview = scene.Template("EPLPreview", typeof(Image));
            // With _GrayscaleAmount at 1 the image is fully grey. The same material instance is
            // used by the EPL preview and by bwMaterial.
            var grey = new Material(Shader.Find("UI/Grayscale")) { name = "Grayscale" };
            grey.SetFloat("_GrayscaleAmount", 1f);
            eplPreview.GetComponent<Image>().material = grey;
            Set(chooseTeam, "eplPreviewPrefab", eplPreview);
            Set(chooseTeam, "bwMaterial", grey);
        }
    }
}
