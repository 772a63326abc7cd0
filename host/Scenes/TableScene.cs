// The "Table" scene: the World Cup's table (TableWorldCupManager, WCTable) with its 8 groups of 4 teams, the 16
// play-off games in their columns, the champions, the coins panel (WCMainPanel) and the reward roulette (WCRewardPanel).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class TableScene
    {
        public static void Build(Scene scene)
        {
            // The popup, rate-us component and settings panel are created first, because the main
            // panel, table, manager and reward panel below all refer to them.
            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var rateUs = scene.Add<RateUs>();
            Fill(rateUs);
            var settingsPanel = scene.Root("SettingsPanel");
            scene.Hide(settingsPanel);

            // The coins, home and settings bar; the table sits under it.
            var main = scene.Add<WCMainPanel>("MainPanel");
            Set(main, "settingsPanel", settingsPanel);
            Fill(main);

            // The table lives under the main panel. Its TablePanel holds the group stage and a
            // play-off stage that is created with false, like the panel itself.
            var table = Child(main.transform, "Table").AddComponent<WCTable>();
            Set(table, "rateUs", rateUs);
            var panel = Child(table.transform, "TablePanel", false);
            Set(table, "panel", panel);
            var groupStage = Child(panel.transform, "GroupStagePanel");
            var playOffStage = Child(panel.transform, "PlayOffStagePanel", false);
            Set(table, "groupStagePanel", groupStage);
            Set(table, "playOffStagePanel", playOffStage);
            // The five champion views are filled and stored on the table under the same names they
            // carry as children of the play-off panel.
            foreach (var name in new[] { "finalGameWinnerView", "thirdPlaceGameWinnerView", "firstPlaceView", "secondPlaceView", "thirdPlaceView" })
                Set(table, name, Fill(Child(playOffStage.transform, name).AddComponent<ChampionView>()));

            // The groups: a scroll whose content holds the 8 GroupViews, each of 4 TeamView rows.
            var groupContent = Content(groupStage.transform, "ScrollGroupStage", out var groupScrollGo);
            var groupScroll = groupScrollGo.AddComponent<WCTableScroll>();
            Set(groupScroll, "content", groupContent);
            Set(groupScroll, "scroll", groupScrollGo.GetComponent<ScrollRect>());
            Set(table, "scrollGroupStage", groupScroll);
            var groupViews = new List<GroupView>();
            // The loop makes eight groups, A to H, each with four filled TeamViews named TeamA0 to
            // TeamH3, in letter order.
            foreach (var letter in "ABCDEFGH")
            {
                var group = Child(groupContent, "Group" + letter).AddComponent<GroupView>();
                group.teamViews = new List<TeamView>();
                for (int i = 0; i < 4; i++) group.teamViews.Add(Fill(Child(group.transform, "Team" + letter + i).AddComponent<TeamView>()));
                groupViews.Add(group);
            }
            Set(table, "groupViews", groupViews);

            // The play-off: a column per round (R16, quarter-finals, semi-finals, final and third place, champions).
            var playOffContent = Content(playOffStage.transform, "ScrollPlayOffStage", out var playOffScrollGo);
            var playOffScroll = playOffScrollGo.AddComponent<WCPlayOffScroll>();
            Set(playOffScroll, "content", playOffContent);
            Set(playOffScroll, "scroll", playOffScrollGo.GetComponent<ScrollRect>());
            Set(table, "scrollPlayOffStage", playOffScroll);
            var gameViews = new List<GameView>();
            var columns = new[] { "RoundOf16", "QuarterFinals", "SemiFinals", "Finals", "Champions" };
            // Each game's stage picks its column as stage - 3: 3 is RoundOf16, 4 is QuarterFinals,
            // 5 is SemiFinals and 6 is Finals. The eight 3s, four 4s, two 5s and two 6s give 16
            // games, so Game0–7 go to RoundOf16, Game8–11 to the quarter-finals, Game12–13 to the
            // semi-finals and Game14–15 to Finals. For example, i = 12 gives stage 5 and column 2.
            // No stage is 7, so the Champions column holds no GameView.
            var stages = new[] { 3, 3, 3, 3, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 6, 6 };
            var columnTransforms = new List<Transform>();
            foreach (var c in columns)
            {
                columnTransforms.Add(Child(playOffContent, c).transform);
            }
            for (int i = 0; i < stages.Length; i++)
            {
                var game = Child(columnTransforms[stages[i] - 3], "Game" + i).AddComponent<GameView>();
                game.stage = stages[i];
                gameViews.Add(Fill(game));
            }
            Set(table, "gameViews", gameViews);
            // The table is filled only after its lists and views are set. The texts and buttons
            // are then moved into TablePanel, and btnStart is read from there by the manager
            // below.
            Fill(table);
            Under(table, panel, "stageTxt", "nextMatchTxt", "champOverTxt", "btnChangeStage", "btnStart");

            var manager = scene.Add<TableWorldCupManager>();
            Set(manager, "tableUI", table);
            Set(manager, "btnStart", Get<Button>(table, "btnStart"));
            Set(manager, "popUp", popUp);
            Set(manager, "mainPanel", main.gameObject);
            Set(manager, "settingsPanel", settingsPanel);
            Set(manager, "popUpPanel", popUp.gameObject);
            Set(manager, "rateUsPanel", Get<GameObject>(rateUs, "rateUsPanel"));
            Fill(manager);
            // SetParent with false keeps the button's local position and scale rather than its
            // world placement as it moves into the table panel.
            Get<Button>(manager, "btnNewWorldCup").transform.SetParent(panel.transform, false);

            // The reward roulette: shown when a won World Cup's reward is ready.
            var reward = scene.Add<WCRewardPanel>("WCReward");
            Set(reward, "settingsPanel", settingsPanel);
            var rewardPanel = Child(reward.transform, "RewardPanel", false);
            Set(reward, "panel", rewardPanel);
            // Each template is named "Reward" followed by its field name and has an Image child
            // called Preview. The coin template has an Amount text instead.
            foreach (var f in new[] { "teamPrefab", "ballPrefab", "fieldPrefab" })
            {
                var t = scene.Template("Reward" + f);
                Child(t.transform, "Preview").AddComponent<Image>();
                Set(reward, f, t);
            }
            var coin = scene.Template("RewardCoin");
            Child(coin.transform, "Amount").AddComponent<TextMeshProUGUI>();
            Set(reward, "coinPrefab", coin);
            Fill(reward);
            // The scroll, texts and buttons are moved into RewardPanel, and its ad loading object
            // starts hidden.
            Under(reward, rewardPanel, "scroll", "nameTxt", "claimBtn", "secondRollBtn", "adLoading");
            Get<GameObject>(reward, "adLoading").SetActive(false);
        }

        // A horizontal scroll (ScrollRect) whose content is a RectTransform.
        private static Transform Content(Transform parent, string name, out GameObject scrollGo)
        {
            // The ScrollRect sits on the scroll object, with a child "Content" laid out
            // horizontally. The content transform is returned, and the scroll object comes back
            // through the out parameter.
            scrollGo = Child(parent, name);
            scrollGo.AddComponent<ScrollRect>();
            var content = Child(scrollGo.transform, "Content");
            content.AddComponent<HorizontalLayoutGroup>();
            return content.transform;
        }
    }
}
