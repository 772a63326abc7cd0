// The "CrazyCup" scene: a Crazy Cup match (CCManager) on the match machinery of EndlessScene. Each stage of a level
// has its own field (fields[levelStage % 3]): longer each stage, with its enemy gate and keeper at its far end and
// more enemy slots (listPoints, listPointsHard, listPointsVeryHard) between the gates.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class CrazyCupScene
    {
        // The far end of each stage's field: the camera's border (CCManager.EnableField) plus the screen's half height.
        private static readonly float[] FieldEnds = { 42, 62, 80 };
        private static readonly int[] SlotCounts = { 7, 11, 14 };

        public static void Build(Scene scene)
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;
            Set(managers, "ball", EndlessScene.Ball(field).GetComponent<BallController>());

            var cam = EndlessScene.MainCamera(field, managers);
            Child(cam.transform, "Background");
            cam.AddComponent<CameraController>();
            Set(managers, "dynamicObjectContainer", Child(field, "DynamicObjects").transform);

            EndlessScene.Walls(field, field);
            EndlessScene.Gate(field, "PlayerGate", -10, GateController.TypeGate.PLAYER);
            EndlessScene.Keeper(field, "PlayerGoalkeeper", -8, GoalkeeperBot.TypeGoalkeeper.PLAYER, 1);
            MatchScene.KickOff(field);

            // The three fields, shown by the stage, with the enemy slots in rows of two from below the centre line (where
            // the kick-off passes) up to the enemy's gate.
            var fields = new List<GameObject>();
            var dynamics = new List<GameObject>();
            var slotLists = new[] { managers.listPoints, managers.listPointsHard, managers.listPointsVeryHard };
            for (int s = 0; s < 3; s++)
            {
                var stageField = Child(field, "Field" + s, false);
                EndlessScene.Gate(stageField.transform, "EnemyGate", FieldEnds[s], GateController.TypeGate.ENEMY);
                EndlessScene.Keeper(stageField.transform, "EnemyGoalkeeper", FieldEnds[s] - 2, GoalkeeperBot.TypeGoalkeeper.ENEMY, -1);
                fields.Add(stageField);
                dynamics.Add(Child(field, "DynamicObject" + s, false));
                float step = (FieldEnds[s] - 7) / (SlotCounts[s] / 2);
                for (int i = 0; i < SlotCounts[s]; i++)
                {
                    var p = Child(stageField.transform, "Point" + i);
                    p.transform.position = new Vector3(i % 2 == 0 ? -2 : 2, -2 + step * (i / 2), 0);
                    slotLists[s].Add(p.transform);
                }
            }

            var team = EndlessScene.Team(field);

            EndlessScene.BallSprites(scene.Add<EndlessCustomizeManager>());

            // The coins, buffs and obstacles by the enemy slots.
            Set(scene.Add<CoinsCCController>(), "coinPrefab", PrefabsCrazyCup.Coin);
            var buffs = scene.Add<BuffManager>();
            Get<List<GameObject>>(buffs, "buffPrefabs").AddRange(PrefabsCrazyCup.Buffs);
            // The extra balls of the multiplier: clones of the ball, tagged apart from it.
            PrefabsCrazyCup.Buffs.Find(b => b.name == "MultiplierBuff").GetComponent<MultiplierBuff>().ballPrefab = EndlessScene.Ball(scene.Templates.transform, "BallClone", "BallClone");
            var obstacles = scene.Add<ObstacleManager>();
            Get<List<GameObject>>(obstacles, "obstaclePrefabs").AddRange(PrefabsCrazyCup.Obstacles);

            // The screen: the match's texts, buttons and popups, and the drag area over the field.
            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            Set(drag.AddComponent<PlayerController>(), "team", team.transform);

            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var reward = RewardPanel(scene, popUp);
            var manager = scene.Add<CCManager>();
            Set(manager, "popUp", popUp);
            Set(manager, "cCRewardPanel", reward);
            Set(manager, "buffManager", buffs);
            Set(manager, "obstacleManager", obstacles);
            Set(manager, "fields", fields);
            Set(manager, "dynamicObject", dynamics);
            var golden = Child(manager.transform, "goldenBallPopup");
            Child(Child(golden.transform, "Window").transform, "Title").AddComponent<TextMeshProUGUI>();
            Set(manager, "goldenBallPopup", golden);
            MatchScene.Screen(manager, canvas,
                new[] { "continueADS", "buttons", "sharePopup", "titleEndMatch", "title0", "title1", "title2", "backgroundVictory", "backgroundEndMatch", "reMatchPanel" },
                new[] { "timeSlider", "playADS", "adLoading", "softCurrencyText", "adsRematchText" },
                new[] { "backBtn", "backMenu", "shareBtn", "replayBtn" }, new[] { "goldenBallPopup" });

            // The champion's animation, which leads to the same reward panel.
            var win = Get<CCWinAnimation>(manager, "winAnimation");
            Set(win, "rewardPanel", reward);
            Get<GameObject>(win, "panel").SetActive(false);
            Get<Component>(win, "anim").gameObject.SetActive(false);
            Get<Component>(win, "okBtn").transform.SetParent(Get<GameObject>(win, "panel").transform, false);
        }

        // The reward roulette (CCRewardPanel) on an active object, its panel hidden; its scroll items are templates.
        public static CCRewardPanel RewardPanel(Scene scene, PopUpUI popUp)
        {
            var reward = scene.Add<CCRewardPanel>("RewardRoulette");
            Set(reward, "popUp", popUp);
            foreach (var f in new[] { "teamPrefab", "ballPrefab", "fieldPrefab" })
            {
                var item = scene.Template("Reward" + f);
                Child(item.transform, "Preview").AddComponent<Image>();
                Set(reward, f, item);
            }
            var coin = scene.Template("RewardCoin");
            Child(coin.transform, "Amount").AddComponent<TextMeshProUGUI>();
            Set(reward, "coinPrefab", coin);
            Fill(reward);
            var panel = Get<GameObject>(reward, "panel");
            foreach (Transform child in reward.transform.Cast<Transform>().ToList())
                if (child.gameObject != panel && child.name != "rateUs" && child.name != "settingsPanel") child.SetParent(panel.transform, false);
            panel.SetActive(false);
            Get<GameObject>(reward, "settingsPanel").SetActive(false);
            return reward;
        }
    }
}
