// The "WorldCup" scene: a World Cup match (WCManager), built as MatchScene builds a match. Its rematch for coins
// starts hidden: the game shows it only on the second chance after a defeat.
using TMPro;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class WorldCupScene
    {
        public static void Build(Scene scene)
        {
            var manager = MatchScene.Build<WCManager>(scene, m =>
            {
                Set(m, "placesSprites", new[] { Blank("Place1"), Blank("Place2"), Blank("Place3") });
                var golden = Child(m.transform, "goldenBallPopup");
                Child(Child(golden.transform, "Window").transform, "Title").AddComponent<TextMeshProUGUI>();
                Set(m, "goldenBallPopup", golden);
            }, "goldenBallPopup", "playForCoins");

            // The winner's animation (and the legacy reward panel it names, kept hidden).
            var win = Get<WCWinAnimation>(manager, "winAnimation");
            Get<GameObject>(win, "panel").SetActive(false);
            Get<Component>(win, "anim").gameObject.SetActive(false);
            Get<Component>(win, "okBtn").transform.SetParent(Get<GameObject>(win, "panel").transform, false);
            var legacy = Get<WCRewardPanel>(win, "rewardPanel");
            if (legacy != null) legacy.gameObject.SetActive(false);
        }
    }
}
