// A league or cup match (WCManager, EPLManager) on the match machinery of EndlessScene: the field runs up the y axis,
// the player's gate at the bottom, the enemy's at the top, seven enemy slots between them.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using Object = UnityEngine.Object;

namespace Host
{
    public static class MatchScene
    {
        // `prepare` sets what the manager needs before the host fills it; `hidden` are its objects that start hidden.
        public static T Build<T>(Scene scene, System.Action<T> prepare, params string[] hidden) where T : MonoBehaviour
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;

            Set(managers, "ball", EndlessScene.Ball(field).GetComponent<BallController>());

            var cam = EndlessScene.MainCamera(field, managers);
            Child(cam.transform, "Background");
            cam.AddComponent<CameraController>();

            // Seven enemy slots, in rows of three up the field from below the centre line, where the kick-off passes.
            var points = Child(field, "Points");
            for (int i = 0; i < 7; i++)
            {
                var p = Child(points.transform, "Point" + i);
                // Columns at x = -2.5, 0 and 2.5 (i % 3 - 1 is -1, 0 or 1), rows at y = -2, 4 and
                // 10 (i / 3 is 0, 1 or 2). Point6 is alone in the top row at (-2.5, 10).
                p.transform.position = new Vector3(2.5f * (i % 3 - 1), -2 + 6 * (i / 3), 0);
                managers.listPoints.Add(p.transform);
            }
            Set(managers, "dynamicObjectContainer", Child(field, "DynamicObjects").transform);

            // Both walls go on the field, so they stay put here. NewEndlessScene puts the bottom
            // wall on the camera instead.
            EndlessScene.Walls(field, field);
            EndlessScene.Gate(field, "PlayerGate", -10, GateController.TypeGate.PLAYER);
            EndlessScene.Gate(field, "EnemyGate", 24, GateController.TypeGate.ENEMY);
            // Each keeper stands two units in front of its gate: -8 before the gate at -10, and 22
            // before the gate at 24.
            EndlessScene.Keeper(field, "PlayerGoalkeeper", -8, GoalkeeperBot.TypeGoalkeeper.PLAYER, 1);
            EndlessScene.Keeper(field, "EnemyGoalkeeper", 22, GoalkeeperBot.TypeGoalkeeper.ENEMY, -1);
            KickOff(field);

            // The team is a child of the fixed field, unlike in NewEndlessScene, where it rides on
            // the camera.
            var team = EndlessScene.Team(field);

            EndlessScene.BallSprites(scene.Add<EndlessCustomizeManager>());

            // The screen: the match's texts, buttons and popups, and the drag area over the field.
            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            var playerController = drag.AddComponent<PlayerController>();
            Set(playerController, "team", team.transform);

            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var manager = scene.Add<T>();
            Set(manager, "popUp", popUp);
            // This runs before Screen, which calls Fill on the manager.
            prepare(manager);
            Screen(manager, canvas,
                new[] { "continueADS", "buttons", "sharePopup", "titleEndMatch", "title0", "title1", "title2", "backgroundVictory", "backgroundEndMatch" },
                new[] { "timeSlider", "playADS", "playForCoins", "adLoading" },
                new[] { "backBtn", "backMenu", "shareBtn" }, hidden);

            return manager;
        }

        // The enemy's kick-off player on the centre spot: after the player's goal it passes to an enemy below the
        // centre line (EnemyStartPassBot), then runs up the field.
        public static void KickOff(Transform field)
        {
            // The bot is shown only after its skeleton and component are in place. Unity delays
            // Awake on an inactive object until it is activated.
            var bot = EndlessScene.Place(Child(field, "EnemyStartPassBot", false), 0, 1);
            EndlessScene.Skeleton(bot, "Idle");
            bot.AddComponent<EnemyStartPassBot>();
            bot.SetActive(true);
        }

        // The match's screen: the score and the flags in their bars (which the shoot-out hides), the end-of-match
        // popup with its rematch and buttons, the pause popup, and the countdown and goal texts, hidden at first.
        public static void Screen(Component manager, GameObject canvas, string[] endMatch, string[] continueAds, string[] buttons, IEnumerable<string> hidden)
        {
            var scoreBar = Child(canvas.transform, "ScoreBar");
            Set(manager, "scoreGoalText", Child(scoreBar.transform, "scoreGoalText").AddComponent<TextMeshProUGUI>());
            Set(manager, "playerFlag", Child(Child(scoreBar.transform, "PlayerFlagBar").transform, "playerFlag").AddComponent<Image>());
            Set(manager, "enemyFlag", Child(Child(scoreBar.transform, "EnemyFlagBar").transform, "enemyFlag").AddComponent<Image>());
            Set(manager, "softCurrency", Child(Child(canvas.transform, "CoinsBar").transform, "softCurrency").AddComponent<TextMeshProUGUI>());
            Fill(manager);
            AllUnder(manager, canvas);
            Under(manager, Get<GameObject>(manager, "endMatchPopup"), endMatch);
            Under(manager, Get<GameObject>(manager, "continueADS"), continueAds);
            Under(manager, Get<GameObject>(manager, "buttons"), buttons);
            Under(manager, Get<GameObject>(manager, "pausePopup"), "resumeBtn", "backBtnPause", "soundBtn", "musicBtn");
            Under(manager, Get<GameObject>(manager, "sharePanel"), "team1Txt", "team2Txt", "score1Txt", "score2Txt");
            // The caller's `hidden` names are added to the ones every match hides. GetTransform
            // lets a field be either a GameObject or a component.
            foreach (var f in new[] { "pausePopup", "endMatchPopup", "sharePopup", "sharePanel", "shareChPanel", "backgroundStaticGoal", "adLoading", "backgroundVictory" }.Concat(hidden))
                Get<Object>(manager, f).GetTransform().gameObject.SetActive(false);
            foreach (var f in new[] { "timerText1", "timerText2", "timerText3", "goalCoinText", "goalStaticText0", "goalStaticText1", "goalStaticText2" })
                Get<TextMeshProUGUI>(manager, f).gameObject.SetActive(false);
            // The countdown texts hold their own digits.
            Get<TMP_Text>(manager, "timerText1").text = "1";
            Get<TMP_Text>(manager, "timerText2").text = "2";
            Get<TMP_Text>(manager, "timerText3").text = "3";
            Get<TMP_Text>(manager, "goalCoinText").text = "+3";
        }
    }
}
