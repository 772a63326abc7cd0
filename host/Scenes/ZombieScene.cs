// The "Zombie" scene: waves of zombies walk down the field on the fans (ZMManager, ZMEndMatchUI). The field runs
// up the y axis as in EndlessScene: walls at x = ±5, the player's team at y = -5, the bottom wall at -11, the
// fans at -30 (where the intro's camera stops), the zombies spawned at y = 33.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class ZombieScene
    {
        public static void Build(Scene scene)
        {
            var managers = scene.Add<GameManagers>();
            var field = managers.transform;
            managers.ballSpeed = 14; // the Zombie ball's speed, as BallController.SetDefaultSpeed sets it
            Set(managers, "ball", EndlessScene.Ball(field).GetComponent<BallController>());

            var cam = EndlessScene.MainCamera(field, managers);
            var cameraController = cam.AddComponent<CameraController>();

            EndlessScene.Walls(field, field);

            var team = EndlessScene.Team(field);

            // The fans: their line is a trigger that notices the zombies reaching it.
            var fans = EndlessScene.Place(Child(field, "Fans", false), 0, -30);
            // A box of 10 by 2 around y = -30 spans x = -5 to 5, the width between the walls.
            fans.AddComponent<BoxCollider2D>().size = new Vector2(10, 2);
            var people = fans.AddComponent<PeopleIdleController>();
            var list = Get<List<PeopleIdle>>(people, "people");
            for (int i = 0; i < 5; i++)
            {
                // Fans stand at x = -4, -2, 0, 2 and 4, one unit below the line (y = -31).
                var man = EndlessScene.Place(Child(fans.transform, "Fan" + i, false), -4 + 2 * i, -31);
                var idle = man.AddComponent<PeopleIdle>();
                idle.anim = EndlessScene.Skeleton(man, "PeopleIdle");
                man.GetComponent<MeshRenderer>().enabled = false;
                // Skins alternate: Fan0 gets People1, Fan1 gets People2, Fan2 gets People1 again,
                // and so on.
                idle.skin = "People" + (i % 2 + 1);
                man.SetActive(true);
                list.Add(idle);
            }
            // The fans are shown only after all five are in the list, so the controller wakes with
            // the list complete.
            fans.SetActive(true);

            // The warning of zombies near the fans, at the bottom of the screen.
            var detectorGo = Child(cam.transform, "ZombieDetector", false);
            // The detector is a child of the camera, so its 10 by 4 box moves with the view.
            detectorGo.AddComponent<BoxCollider2D>().size = new Vector2(10, 4);
            var detector = detectorGo.AddComponent<ZombieDetector>();
            detector.notification = Child(detectorGo.transform, "notification", false);
            detector.arrow = Child(detector.notification.transform, "arrow").AddComponent<RectTransform>();
            detector.head = Child(detector.notification.transform, "head").AddComponent<RectTransform>();
            // The detector is shown only once its notification, arrow and head are assigned.
            detectorGo.SetActive(true);

            EndlessScene.BallSprites(scene.Add<EndlessCustomizeManager>());

            var canvas = scene.Root("Canvas");
            var drag = Child(canvas.transform, "DragArea");
            drag.AddComponent<RectTransform>();
            Set(drag.AddComponent<PlayerController>(), "team", team.transform);

            // The buffs, in ZMManager's order, and the clone ball of the multiplier.
            var cloneBall = EndlessScene.Ball(scene.Templates.transform, "BallClone", "BallClone");
            // buffs[0] must stay the Bomb and buffs[3] the MultiplierBuff, since the lines below
            // index them.
            var buffs = new List<GameObject>
            {
                Buff(scene, "Bomb", typeof(Bomb)), Buff(scene, "FreezeBuff", typeof(FreezeBuff)),
                Buff(scene, "SpeedUpBuff", typeof(SpeedUpBuff)), Buff(scene, "MultiplierBuff", typeof(MultiplierBuff)),
            };
            var explosion = Child(buffs[0].transform, "Explosion", false);
            Set(buffs[0].GetComponent<Bomb>(), "explosion", explosion);
            buffs[3].GetComponent<MultiplierBuff>().ballPrefab = cloneBall.gameObject;

            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var manager = scene.Add<ZMManager>();
            var endMatch = scene.Add<ZMEndMatchUI>("EndMatch");
            Set(manager, "popUp", popUp);
            Set(manager, "buffPrefabs", buffs);
            Set(manager, "enemyContainer", Child(field, "Enemies"));
            Set(manager, "buffContainer", Child(field, "Buffs"));
            Set(manager, "softCurrency", Child(Child(canvas.transform, "CoinsBar").transform, "softCurrency").AddComponent<TextMeshProUGUI>());
            Set(manager, "endMatch", endMatch);
            Set(manager, "peopleController", people);
            Set(manager, "zombieDetector", detector);
            manager.cameraController = cameraController;
            Set(endMatch, "zmManager", manager);
            Set(endMatch, "popUp", popUp);
            Fill(manager);
            Fill(endMatch);
            AllUnder(manager, canvas);
            foreach (var f in new[] { "pausePanel", "backgroundVictory", "backgroundCutscene", "tutorialTextObject" })
                Get<GameObject>(manager, f).SetActive(false);
            foreach (var f in new[] { "cutsceneText", "timerText1", "timerText2", "timerText3", "title0", "title1", "title2" })
                Get<TextMeshProUGUI>(manager, f).gameObject.SetActive(false);
            Get<Component>(manager, "tutorialAnimation").gameObject.SetActive(false);
            Get<Component>(manager, "tutorialOkBTN").gameObject.SetActive(false);
            Under(manager, Get<GameObject>(manager, "pausePanel"), "resumeBtn", "homeBtn", "soundBtn", "musicBtn");
            Get<TMP_Text>(manager, "timerText1").text = "1";
            Get<TMP_Text>(manager, "timerText2").text = "2";
            Get<TMP_Text>(manager, "timerText3").text = "3";

            // The end screen: the result, best, reward and rematch offer on one panel.
            var panel = endMatch.endMatchPanel;
            // ToList copies the children first, because reparenting while walking the transform
            // would change the set being walked.
            foreach (Transform child in endMatch.transform.Cast<Transform>().ToList())
                if (child != panel.transform) child.SetParent(panel.transform, false);
            Under(endMatch, Get<GameObject>(endMatch, "sharePanel"), "playerImg", "scoreTxt", "sharePreviewImg", "teamTxt");
            var rematch = Get<GameObject>(endMatch, "rematchPanel");
            Under(endMatch, rematch, "adSlider", "rematchButton", "adText", "coinsText");
            Get<GameObject>(endMatch, "adText").AddComponent<TextMeshProUGUI>().text = "Rematch: watch an ad";
            Get<GameObject>(endMatch, "coinsText").AddComponent<TextMeshProUGUI>().text = "Rematch: 200 coins";
            Get<GameObject>(endMatch, "sharePanel").SetActive(false);
            Get<TextMeshProUGUI>(endMatch, "goalCoinText").gameObject.SetActive(false);
            // The panel is hidden last, after all its parts are in place.
            panel.SetActive(false);
        }

        private static GameObject Buff(Scene scene, string name, System.Type type)
        {
            var buff = scene.Template(name);
            EndlessScene.Skeleton(buff, "Idle").GetComponent<MeshRenderer>().enabled = false;
            // The 1 by 1 box is set here because buffs use it instead of the default size.
            buff.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            buff.AddComponent(type);
            return buff;
        }
    }
}
