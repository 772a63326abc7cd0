// The "NewEndless" scene: Endless (NEManager). The field runs up the y axis in parts of 9.48: the camera carries the
// player's gate, team and bottom wall, and climbs a part each time the ball leaves the top of the current one; the
// enemy's gate stands above the level's last part. Six enemy slots a part, in three rows.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class NewEndlessScene
    {
        public static void Build(Scene scene)
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;

            Set(managers, "ball", EndlessScene.Ball(field).GetComponent<BallController>());

            var cam = EndlessScene.MainCamera(field, managers);
            var cameraController = cam.AddComponent<NewCameraController>();

            // The slots of a part, from its bottom edge.
            var points = Child(field, "Points");
            for (int i = 0; i < 6; i++)
            {
                var p = Child(points.transform, "Point" + i);
                // Slots sit at x = -2 for even i and x = 2 for odd i, at y = 2, 5 and 8 (2 + 3 *
                // (i / 2)). All of them fall inside one part of 9.48. Point5 is at (2, 8).
                p.transform.position = new Vector3(i % 2 == 0 ? -2 : 2, 2 + 3 * (i / 2), 0);
                managers.listPoints.Add(p.transform);
            }
            Set(managers, "dynamicObjectContainer", Child(field, "DynamicObjects").transform);

            // The bottom wall rides on the camera so it climbs with each part.
            EndlessScene.Walls(field, cam.transform);
            // The player's gate and team are children of the camera, so they move up with it.
            EndlessScene.Gate(cam.transform, "PlayerGate", -10, GateController.TypeGate.PLAYER);
            // The y of 0 is only where the gate is built. The manager holds it as enemyGate.
            EndlessScene.Gate(field, "EnemyGate", 0, GateController.TypeGate.ENEMY);
            EndlessScene.Keeper(field, "PlayerGoalkeeper", -8, GoalkeeperBot.TypeGoalkeeper.PLAYER, 1);

            var team = EndlessScene.Team(cam.transform);

            EndlessScene.BallSprites(scene.Add<NewEndlessCustomizeManager>());

            // The screen: level, parts passed, coins, the continue popup, and the drag area over the field.
            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            Set(drag.AddComponent<PlayerController>(), "team", team.transform);

            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var manager = scene.Add<NEManager>();
            Set(manager, "cameraController", cameraController);
            Set(manager, "enemyGate", field.Find("EnemyGate").gameObject);
            Set(manager, "popUp", popUp);
            Set(manager, "coinPrefab", Pickup(scene, "Coin", typeof(CoinsBuff)));
            Set(manager, "speedUpBuffPrefab", Pickup(scene, "SpeedUpBuff", typeof(SpeedUpBuff)));
            Set(manager, "freezeBuffPrefab", Pickup(scene, "FreezeBuff", typeof(FreezeBuff)));
            var bomb = Pickup(scene, "Bomb", typeof(Bomb));
            Set(bomb.GetComponent<Bomb>(), "explosion", Child(bomb.transform, "Explosion", false));
            Set(manager, "bombPrefab", bomb);
            // Everything set above must be set before Fill.
            Fill(manager);
            AllUnder(manager, canvas);
            var continuePopup = Get<GameObject>(manager, "continuePopup");
            Under(manager, continuePopup, "continuePanel", "homeBtn", "bestText");
            Under(manager, Get<GameObject>(manager, "continuePanel"), "continueAdBtn", "continueCoinsBtn");
            // The button's first child must exist and carry a TextMeshProUGUI. Otherwise GetChild
            // throws or the text is reached through null.
            Get<Component>(manager, "continueCoinsBtn").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "200";
        }

        // A pickup on the field: Spine animated, with a trigger collider.
        private static GameObject Pickup(Scene scene, string name, System.Type component)
        {
            var go = scene.Template(name);
            // The collider and the pickup's component are added after the skeleton.
            EndlessScene.Skeleton(go, "Idle");
            go.AddComponent<BoxCollider2D>();
            go.AddComponent(component);
            return go;
        }
    }
}
