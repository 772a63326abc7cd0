// The "ShootOut" scene, loaded additively over a drawn match: the penalty shoot-out (ShootOutManager) with its
// ball, kickers and keepers on a field around x=-50 (where the match camera moves), and its buttons (ShootOutUI).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class ShootOutScene
    {
        /// <summary>
        /// The manager's transform is the pitch, and it is moved to x = -50 first. Points, kickers
        /// and keeper marks are then set in local coordinates under it and land around that x.
        /// </summary>
        public static void Build(Scene scene)
        {
            var manager = scene.Add<ShootOutManager>();
            var pitch = manager.transform;
            pitch.position = new Vector3(-50, 0, 0);

            var field = new List<SpriteRenderer>();
            Set(manager, "field", field);
            // The three field renderers are added to the list in the order FieldTop, FieldMiddle0,
            // FieldMiddle1.
            foreach (var part in new[] { "FieldTop", "FieldMiddle0", "FieldMiddle1" })
                field.Add(Child(pitch, part).AddComponent<SpriteRenderer>());

            // The ball and the points it is kicked to: the spot, the keeper's three saves, the goal's three corners.
            var ballGo = Child(pitch, "ShootOutBall", false);
            // A kinematic body is not moved by gravity or collisions; the ball's position comes
            // from code.
            ballGo.AddComponent<Rigidbody2D>().isKinematic = true;
            ballGo.AddComponent<Animator>();
            ballGo.AddComponent<SpriteRenderer>();
            var ball = ballGo.AddComponent<ShootOutBall>();
            var trails = Get<List<GameObject>>(ball, "presetsBalls");
            // These are the same trails as the match ball's, but without SpeedUpTrail, and padded
            // with TrailN children up to six.
            foreach (var b in ServiceXML.Instance.balls)
                if (b.id.EndsWith("Ball")) trails.Add(Child(ballGo.transform, b.id.Substring(0, b.id.Length - 4) + "Trail", false));
            while (trails.Count < 6) trails.Add(Child(ballGo.transform, "Trail" + trails.Count, false));
            // Locally, the spot is at (0, -3), the saves are at y = 2 on x = -1.5, 0 and 1.5, and
            // the goal corners are at y = 3.5 on x = -2.5, 0 and 2.5. With the pitch at x = -50,
            // the spot lies at world (-50, -3).
            Point(ball, "ballStartPosition", pitch, 0, -3);
            Point(ball, "ballLeftPosition", pitch, -1.5f, 2);
            Point(ball, "ballMiddlePosition", pitch, 0, 2);
            Point(ball, "ballRightPosition", pitch, 1.5f, 2);
            Point(ball, "ballLeftGoalPosition", pitch, -2.5f, 3.5f);
            Point(ball, "ballMiddleGoalPosition", pitch, 0, 3.5f);
            Point(ball, "ballRightGoalPosition", pitch, 2.5f, 3.5f);
            // The ball is put on the spot using the point's world position, which exists only
            // after the Point calls above.
            ballGo.transform.position = Get<Transform>(ball, "ballStartPosition").position;
            ballGo.SetActive(true);
            Set(manager, "ball", ball);

            // The last argument sets isBot: the enemy kicker and the enemy keeper are bots, and
            // the player's side is not.
            Set(manager, "player", Kicker(pitch, "Player", false));
            Set(manager, "enemy", Kicker(pitch, "Enemy", true));
            Set(manager, "playerGoalKeeper", Keeper(pitch, "PlayerGoalKeeper", false));
            Set(manager, "enemyGoalKeeper", Keeper(pitch, "EnemyGoalKeeper", true));

            // The screen: the splash, the three direction buttons, five marks a side with their turn markers.
            var ui = scene.Add<ShootOutUI>("ShootOutCanvas");
            // Each side gets a list of five Images, named playerGoals0 to playerGoals4 and
            // enemyGoals0 to enemyGoals4. Each mark has a hidden "Turn" child.
            foreach (var side in new[] { "playerGoals", "enemyGoals" })
            {
                var row = Child(ui.transform, side);
                var marks = new List<Image>();
                Set(ui, side, marks);
                for (int i = 0; i < 5; i++)
                {
                    var mark = Child(row.transform, side + i);
                    Child(mark.transform, "Turn", false);
                    marks.Add(mark.AddComponent<Image>());
                }
            }
            var splash = Child(ui.transform, "openingSplash", false);
            Child(splash.transform, "Title").AddComponent<TextMeshProUGUI>().text = "Penalty Shoot-out";
            Set(ui, "openingSplash", splash);
            // Fill runs before the lookup of centerButtons, which moves the three shot buttons
            // under it and then hides the whole group.
            Fill(ui);
            Under(ui, Get<GameObject>(ui, "centerButtons"), "leftShot", "middleShot", "rightShot");
            Get<GameObject>(ui, "centerButtons").SetActive(false);
            Get<TextMeshProUGUI>(ui, "centerTxt").gameObject.SetActive(false);
        }

        private static void Point(Component owner, string field, Transform parent, float x, float y)
        {
            // The field name is reused as the child's name, and the point is set in local
            // coordinates of the given parent.
            var p = Child(parent, field);
            p.transform.localPosition = new Vector3(x, y, 0);
            Set(owner, field, p.transform);
        }

        private static ShootOutPlayer Kicker(Transform pitch, string name, bool bot)
        {
            var go = Child(pitch, name, false);
            // The kicker's local (0, -4) puts it one unit behind the spot at y = -3.
            go.transform.localPosition = new Vector3(0, -4, 0);
            EndlessScene.Skeleton(go, "Idle");
            var kicker = go.AddComponent<ShootOutPlayer>();
            kicker.isBot = bot;
            go.SetActive(true);
            return kicker;
        }

        private static ShootOutGoalkeeper Keeper(Transform pitch, string name, bool bot)
        {
            var go = Child(pitch, name, false);
            EndlessScene.Skeleton(go, "Idle");
            var keeper = go.AddComponent<ShootOutGoalkeeper>();
            keeper.isBot = bot;
            // The keeper's marks are children of the pitch, not of the keeper, so they stay put
            // while it moves. The starting and middle marks share (0, 3).
            Point(keeper, "startingPosition", pitch, 0, 3);
            Point(keeper, "goalKeeperLeftPosition", pitch, -2, 3);
            Point(keeper, "goalKeeperMiddlePosition", pitch, 0, 3);
            Point(keeper, "goalKeeperRightPosition", pitch, 2, 3);
            // The keeper is placed on its starting mark by world position, after that mark has
            // been created.
            go.transform.position = Get<Transform>(keeper, "startingPosition").position;
            go.SetActive(true);
            return keeper;
        }
    }
}
