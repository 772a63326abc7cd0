// The prefabs the game loads from Resources, built as the scenes are and registered under their paths.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Every prefab is built under one holder that survives scene loads, and each is registered
    /// under its Resources path. RegisterAll must run before anything loads these paths.
    /// </summary>
    public static class Prefabs
    {
        private static GameObject holder;

        public static void RegisterAll()
        {
            // The holder is created inactive and never activated here, so the templates under it
            // stay inactive in the hierarchy.
            holder = EngineHost.CreateInactive("Prefabs");
            Object.DontDestroyOnLoad(holder);
            // Enemy slots of Endless (and the other match modes): 1 a standing bot, 2 two standing bots,
            // 3 a bot that runs between two points, 20 the empty slot (its coin point only).
            EngineHost.RegisterPrefab("Prefabs/Enemy/EnemyBotType1", EnemySlot("EnemyBotType1", 0, false));
            EngineHost.RegisterPrefab("Prefabs/Enemy/EnemyBotType2", EnemySlot("EnemyBotType2", 0, false, -1, 1));
            EngineHost.RegisterPrefab("Prefabs/Enemy/EnemyBotType3", EnemySlot("EnemyBotType3", 0, true));
            EngineHost.RegisterPrefab("Prefabs/Enemy/EnemyBotType20", EnemySlot("EnemyBotType20", null, false));
            // Runs after the enemy slots exist because it adds its points to the holder's children
            // named EnemyBotType.
            PrefabsCrazyCup.Register(holder);
            PrefabsZombie.Register(holder);
        }

        private static GameObject EnemySlot(string name, int? single, bool moving, params float[] xs)
        {
            var root = Child(holder.transform, name);
            Child(root.transform, "CoinPoint").transform.localPosition = new Vector3(0, 1.5f, 0);
            // Explicit xs win; otherwise one bot at 0 when single has a value, otherwise none.
            // Type2 gets bots at -1 and 1 and type20 gets none; only single's presence matters,
            // not its value.
            var offsets = xs.Length > 0 ? xs : single.HasValue ? new[] { 0f } : new float[0];
            foreach (var x in offsets)
            {
                // Each bot is built inactive and activated last, after its components and fields
                // are set.
                var bot = Child(root.transform, "Bot", false);
                bot.transform.localPosition = new Vector3(x, 0, 0);
                bot.layer = 10;
                EndlessScene.Skeleton(bot, "Idle");
                bot.AddComponent<BoxCollider2D>().size = new Vector2(2.45f, 3.38f);
                var freeze = Child(bot.transform, "FreezeBuff", false);
                EndlessScene.Skeleton(freeze, "Snowfall3", false);
                var leg = Child(bot.transform, "PointLeg");
                leg.transform.localPosition = new Vector3(0, -1, 0);
                if (moving)
                {
                    var mover = bot.AddComponent<EnemyMoveBot>();
                    Set(mover, "pointLeg", leg.transform);
                    Set(mover, "movingPoint", Child(root.transform, "MovingPoint").transform);
                    // Two patrol points at x -2 and 2 are added to the mover's list, each named by
                    // the list's count when it is added.
                    var points = Get<System.Collections.Generic.List<Transform>>(mover, "points");
                    foreach (var px in new[] { -2f, 2f })
                    {
                        var p = Child(root.transform, "Point" + points.Count);
                        p.transform.localPosition = new Vector3(px, 0, 0);
                        points.Add(p.transform);
                    }
                }
                else
                {
                    Set(bot.AddComponent<EnemyIdleBot>(), "pointLeg", leg.transform);
                }
                bot.SetActive(true);
            }
            return root;
        }
    }
}
