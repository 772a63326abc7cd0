// The "EPL" scene: a match of the English league (EPLManager) on the match machinery of EndlessScene: the field runs
// up the y axis, the player's gate at the bottom, the enemy's at the top, seven enemy slots between them.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class EPLScene
    {
        public static void Build(Scene scene)
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;

            // The ball, with its trails (named after the balls) and a speed-up trail.
            var ball = Child(field, "Ball", false);
            ball.tag = "Ball";
            ball.AddComponent<Rigidbody2D>();
            ball.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            ball.AddComponent<Animator>();
            ball.AddComponent<SpriteRenderer>();
            var controller = ball.AddComponent<BallController>();
            var trails = Get<List<GameObject>>(controller, "presetsBalls");
            foreach (var id in ServiceXML.Instance.balls.Select(b => b.id).Where(id => id.EndsWith("Ball")))
                trails.Add(Child(ball.transform, id.Substring(0, id.Length - 4) + "Trail", false));
            trails.Add(Child(ball.transform, "SpeedUpTrail", false));
            while (trails.Count < 6) trails.Add(Child(ball.transform, "Trail" + trails.Count, false));
            ball.SetActive(true);
            Set(managers, "ball", controller);

            var cam = Child(field, "Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Child(cam.transform, "Background");
            Set(managers, "cam", cam.AddComponent<Camera>());
            cam.AddComponent<CameraController>();

            // Seven enemy slots, in rows up the field.
            var points = Child(field, "Points");
            for (int i = 0; i < 7; i++)
            {
                var p = Child(points.transform, "Point" + i);
                p.transform.position = new Vector3(i % 2 == 0 ? -2 : 2, 3 + 2.5f * i, 0);
                managers.listPoints.Add(p.transform);
            }
            Set(managers, "dynamicObjectContainer", Child(field, "DynamicObjects").transform);

            EndlessScene.Place(Child(field, "LeftWall"), -5, 0);
            EndlessScene.Place(Child(field, "RightWall"), 5, 0);
            var bottom = EndlessScene.Place(Child(field, "BottomWall"), 0, -11);
            bottom.AddComponent<BoxCollider2D>().size = new Vector2(10, 1);
            bottom.AddComponent<BottomWallController>();
            EndlessScene.Gate(field, "PlayerGate", -10, GateController.TypeGate.PLAYER);
            EndlessScene.Gate(field, "EnemyGate", 24, GateController.TypeGate.ENEMY);
            EndlessScene.Keeper(field, "PlayerGoalkeeper", -8, GoalkeeperBot.TypeGoalkeeper.PLAYER, 1);
            EndlessScene.Keeper(field, "EnemyGoalkeeper", 22, GoalkeeperBot.TypeGoalkeeper.ENEMY, -1);

            var team = Child(field, "PlayerTeam");
            for (int i = 0; i < 3; i++)
            {
                var player = EndlessScene.Place(Child(team.transform, "Player" + i), -3 + 3 * i, -5);
                player.tag = "Player";
                EndlessScene.Skeleton(player, "Idle");
                foreach (var part in new[] { "Head", "Body", "Leg", "BottomLeg" })
                    Child(player.transform, part).AddComponent<BoxCollider2D>();
            }

            var customize = scene.Add<EndlessCustomizeManager>();
            var ballSprites = Get<List<Sprite>>(customize, "ballSprites");
            foreach (var b in ServiceXML.Instance.balls) ballSprites.Add(Blank(b.id));

            // The screen: the match's texts, buttons and popups, and the drag area over the field.
            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            drag.AddComponent<RectTransform>();
            var playerController = drag.AddComponent<PlayerController>();
            Set(playerController, "team", team.transform);

            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var manager = scene.Add<EPLManager>();
            Set(manager, "popUp", popUp);
            // The score and the flags sit in their bars.
            var scoreBar = Child(canvas.transform, "ScoreBar");
            Set(manager, "scoreGoalText", Child(scoreBar.transform, "scoreGoalText").AddComponent<TextMeshProUGUI>());
            Set(manager, "playerFlag", Child(Child(scoreBar.transform, "PlayerFlagBar").transform, "playerFlag").AddComponent<Image>());
            Set(manager, "enemyFlag", Child(Child(scoreBar.transform, "EnemyFlagBar").transform, "enemyFlag").AddComponent<Image>());
            Set(manager, "softCurrency", Child(Child(canvas.transform, "CoinsBar").transform, "softCurrency").AddComponent<TextMeshProUGUI>());
            Fill(manager);
            AllUnder(manager, canvas);
            var endMatch = Get<GameObject>(manager, "endMatchPopup");
            Under(manager, endMatch, "continueADS", "buttons", "sharePopup", "titleEndMatch", "title0", "title1", "title2", "backgroundVictory", "backgroundEndMatch");
            Under(manager, Get<GameObject>(manager, "continueADS"), "timeSlider", "playADS", "playForCoins", "adLoading");
            Under(manager, Get<GameObject>(manager, "buttons"), "backBtn", "backMenu", "shareBtn");
            Under(manager, Get<GameObject>(manager, "pausePopup"), "resumeBtn", "backBtnPause", "soundBtn", "musicBtn");
            foreach (var f in new[] { "pausePopup", "endMatchPopup", "sharePopup", "sharePanel", "shareChPanel", "backgroundStaticGoal", "adLoading" })
                Get<GameObject>(manager, f).SetActive(false);
            Get<Button>(manager, "playForCoins").gameObject.SetActive(false);
            foreach (var f in new[] { "timerText1", "timerText2", "timerText3", "goalCoinText", "goalStaticText0", "goalStaticText1", "goalStaticText2" })
                Get<TextMeshProUGUI>(manager, f).gameObject.SetActive(false);
            Get<TMP_Text>(manager, "timerText1").text = "1";
            Get<TMP_Text>(manager, "timerText2").text = "2";
            Get<TMP_Text>(manager, "timerText3").text = "3";
            Get<TMP_Text>(manager, "goalCoinText").text = "+3";
        }
    }
}
