// The "Endless" scene: the first-match tutorial (EndlessManager, driven by EndlessTutorial). The field runs up the
// y axis: the player's gate at the bottom, the enemy's at the top, walls at x = ±5.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class EndlessScene
    {
        /// <summary>
        /// Builds the Endless match in dependency order. The GameManagers transform becomes the
        /// field root, and the ball, camera, enemy slots, walls, gates, keepers and team are added
        /// under it. The customize and coin components come next, then the canvas and
        /// EndlessManager. EndlessTutorial is added last, once everything it drives exists.
        /// </summary>
        public static void Build(Scene scene)
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;

            // The ball is built first, and only its BallController is handed to the managers under
            // the field name "ball".
            Set(managers, "ball", Ball(field).GetComponent<BallController>());

            var cam = MainCamera(field, managers);
            cam.AddComponent<CameraController>();

            // Six enemy slots, in three rows.
            var points = Child(field, "Points");
            // Slot i sits at x = -2 when i is even and 2 when odd, at y = 4 + 4 * (i / 2). So i =
            // 0..5 give (-2,4), (2,4), (-2,8), (2,8), (-2,12), (2,12): two columns and rows at y =
            // 4, 8 and 12, all above the player's half. They go into listPoints in that index
            // order.
            for (int i = 0; i < 6; i++)
            {
                var p = Child(points.transform, "Point" + i);
                p.transform.position = new Vector3(i % 2 == 0 ? -2 : 2, 4 + 4 * (i / 2), 0);
                managers.listPoints.Add(p.transform);
            }
            Set(managers, "dynamicObjectContainer", Child(field, "DynamicObjects").transform);

            // The same transform is passed as both field and bottom parent, so here the bottom
            // wall sits under the field like the side walls.
            Walls(field, field);
            // The player's gate at y = -10 and the enemy's at y = 20 bound the field; each keeper
            // below stands two units in front of its own gate.
            Gate(field, "PlayerGate", -10, GateController.TypeGate.PLAYER);
            Gate(field, "EnemyGate", 20, GateController.TypeGate.ENEMY);
            // Direction 1 makes the player keeper's pass point up the field (+y), and -1 makes the
            // enemy keeper's pass point down, each towards the other gate.
            Keeper(field, "PlayerGoalkeeper", -8, GoalkeeperBot.TypeGoalkeeper.PLAYER, 1);
            Keeper(field, "EnemyGoalkeeper", 18, GoalkeeperBot.TypeGoalkeeper.ENEMY, -1);

            // The team is kept so the PlayerController on the drag area can be given its
            // transform.
            var team = Team(field);

            // The sprites and coins of the match.
            BallSprites(scene.Add<EndlessCustomizeManager>());
            var coins = scene.Add<CoinsEndlessController>();
            var coin = scene.Template("Coin");
            // The MeshRenderer goes on before Skeleton, which then finds it and adds no second
            // one.
            coin.AddComponent<MeshRenderer>();
            Skeleton(coin, "Idle");
            coin.AddComponent<BoxCollider2D>();
            coin.AddComponent<CoinsBuff>();
            Set(coins, "coinPrefab", coin);

            // The screen: the match's texts, buttons and popups, and the drag area over the field.
            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            drag.AddComponent<RectTransform>();
            // The drag area on the canvas carries the PlayerController, which gets the team built
            // on the field.
            var playerController = drag.AddComponent<PlayerController>();
            Set(playerController, "team", team.transform);

            var manager = scene.Add<EndlessManager>();
            // The Get lookups below read objects that Fill and AllUnder have just set up on the
            // manager, so these two calls must come first.
            Fill(manager);
            AllUnder(manager, canvas);
            // The popups, the goal background and the ad loading object all start hidden.
            foreach (var f in new[] { "pausePopup", "continuePopup", "sharePopup", "sharePanel", "backgroundStaticGoal", "adLoading" })
                Get<GameObject>(manager, f).SetActive(false);
            // The countdown, bonus and match timer texts start hidden, along with the best score
            // image and the time slider.
            foreach (var f in new[] { "timerText", "timerText2", "timerText3", "goalCoinText", "addTimeText", "goalStaticText0", "goalStaticText1", "goalStaticText2", "matchTimerText" })
                Get<TextMeshProUGUI>(manager, f).gameObject.SetActive(false);
            Get<Component>(manager, "bestScoreImage").gameObject.SetActive(false);
            Get<Component>(manager, "timeSlider").gameObject.SetActive(false);
            var continuePopup = Get<GameObject>(manager, "continuePopup");
            // The buttons object is moved under the continue popup before backBtn is moved under
            // the buttons, so the back button ends up inside the popup too.
            Under(manager, continuePopup, "continueADS", "buttons", "timeSlider", "tapToStart", "watchAdBtn", "bestScoreImage", "bestScoreText");
            Under(manager, Get<GameObject>(manager, "buttons"), "backBtn");
            // Starting texts: a zero score, the three countdown texts "1", "2" and "3", three
            // coins for a goal and fifteen added seconds.
            Get<TMP_Text>(manager, "_goalText").text = "0";
            Get<TMP_Text>(manager, "timerText").text = "1";
            Get<TMP_Text>(manager, "timerText2").text = "2";
            Get<TMP_Text>(manager, "timerText3").text = "3";
            Get<TMP_Text>(manager, "goalCoinText").text = "+3";
            Get<TMP_Text>(manager, "addTimeText").text = "+15";
            scene.Add<EndlessTutorial>();
        }

        // A ball: tagged, with its trails (named after the balls) and a speed-up trail.
        public static GameObject Ball(Transform parent, string name = "Ball", string tag = "Ball")
        {
            // The ball is switched on only at the end, after its components and all trail children
            // exist.
            var ball = Child(parent, name, false);
            ball.tag = tag;
            ball.AddComponent<Rigidbody2D>();
            ball.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            ball.AddComponent<Animator>();
            ball.AddComponent<SpriteRenderer>();
            var controller = ball.AddComponent<BallController>();
            // The trail list is filled in a fixed order: one trail per ball id ending in "Ball",
            // with those four letters replaced by "Trail" (an id "XBall" gives "XTrail"), then
            // SpeedUpTrail, then padding. With two such ids the list holds three entries, and
            // padding adds Trail3, Trail4 and Trail5 to reach six. Ids without the suffix get no
            // trail.
            var trails = Get<List<GameObject>>(controller, "presetsBalls");
            foreach (var id in ServiceXML.Instance.balls.Select(b => b.id).Where(id => id.EndsWith("Ball")))
                trails.Add(Child(ball.transform, id.Substring(0, id.Length - 4) + "Trail", false));
            trails.Add(Child(ball.transform, "SpeedUpTrail", false));
            while (trails.Count < 6) trails.Add(Child(ball.transform, "Trail" + trails.Count, false));
            ball.SetActive(true);
            return ball;
        }

        public static GameObject MainCamera(Transform field, GameManagers managers)
        {
            var cam = Child(field, "Main Camera");
            cam.tag = "MainCamera";
            // At z = -10 the camera sits behind the z = 0 plane on which every object of the field
            // is placed.
            cam.transform.position = new Vector3(0, 0, -10);
            Set(managers, "cam", cam.AddComponent<Camera>());
            return cam;
        }

        // The side walls at x = ±5, and the bottom wall that sends the ball back.
        public static void Walls(Transform field, Transform bottomParent)
        {
            // Only the bottom wall gets a collider and a controller here; the side walls are just
            // placed.
            Place(Child(field, "LeftWall"), -5, 0);
            Place(Child(field, "RightWall"), 5, 0);
            // At y = -11 the bottom wall lies one unit below the player's gate, and its width of
            // 10 spans the walls at x = -5 to 5.
            var bottom = Place(Child(bottomParent, "BottomWall"), 0, -11);
            bottom.AddComponent<BoxCollider2D>().size = new Vector2(10, 1);
            bottom.AddComponent<BottomWallController>();
        }

        // The player's team: footballers whose parts the ball reacts to.
        public static GameObject Team(Transform parent)
        {
            var team = Child(parent, "PlayerTeam");
            for (int i = 0; i < 3; i++)
            {
                // The three players stand at x = -3, 0 and 3 on y = -5. Each has four child
                // colliders, one for each body part.
                var player = Place(Child(team.transform, "Player" + i), -3 + 3 * i, -5);
                player.tag = "Player";
                Skeleton(player, "Idle");
                foreach (var part in new[] { "Head", "Body", "Leg", "BottomLeg" })
                    Child(player.transform, part).AddComponent<BoxCollider2D>();
            }
            return team;
        }

        // The match's ball sprites, one blank sprite named after each ball.
        public static T BallSprites<T>(T customize) where T : Component
        {
            // One blank sprite is added per ball in the order of ServiceXML's balls, so sprite
            // indices follow that list. The component is returned so the call can be nested.
            var ballSprites = Get<List<Sprite>>(customize, "ballSprites");
            foreach (var b in ServiceXML.Instance.balls) ballSprites.Add(Blank(b.id));
            return customize;
        }

        public static GameObject Place(GameObject go, float x, float y)
        {
            // Sets the world position with z = 0, the plane of the whole field, and returns the
            // same object for chaining.
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        public static SkeletonAnimation Skeleton(GameObject go, string animation, bool loop = true)
        {
            // The MeshRenderer is added only when missing, so objects that already have one can
            // also be given a skeleton.
            if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
            var anim = go.AddComponent<SkeletonAnimation>();
            anim.AnimationName = animation;
            anim.loop = loop;
            return anim;
        }

        public static void Gate(Transform field, string name, float y, GateController.TypeGate type)
        {
            var gate = Place(Child(field, name, false), 0, y);
            // A 4 x 1 collider spans the gate's mouth across x = -2 to 2.
            gate.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            // Which side the gate belongs to is written into the controller's "type" field by
            // name.
            Set(gate.AddComponent<GateController>(), "type", type);
            gate.SetActive(true);
        }

        public static void Keeper(Transform field, string name, float y, GoalkeeperBot.TypeGoalkeeper type, float direction)
        {
            var keeper = Place(Child(field, name, false), 0, y);
            keeper.layer = 10;
            Skeleton(keeper, "Run");
            keeper.AddComponent<BoxCollider2D>().size = new Vector2(2.45f, 3.38f);
            var bot = keeper.AddComponent<GoalkeeperBot>();
            bot.type = type;
            // The pass direction is straight along y: up for 1 and down for -1.
            bot.directionPass = new Vector2(0, direction);
            // The freeze effect is a hidden child with a non-looping skeleton, built before the
            // keeper itself is switched on.
            var freeze = Child(keeper.transform, "FreezeBuff", false);
            Skeleton(freeze, "Snowfall3", false);
            keeper.SetActive(true);
        }
    }
}
