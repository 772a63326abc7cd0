// The Crazy Cup's prefabs: the coin, the buffs and the obstacles CCManager spawns by its enemy slots, and the
// buff and obstacle points it looks up on the enemy slot prefabs.
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class PrefabsCrazyCup
    {
        public static GameObject Coin;
        public static readonly List<GameObject> Buffs = new List<GameObject>();
        public static readonly List<GameObject> Obstacles = new List<GameObject>();

        public static void Register(GameObject holder)
        {
            Buffs.Clear();
            Obstacles.Clear();
            foreach (Transform slot in holder.transform)
            {
                if (!slot.name.StartsWith("EnemyBotType")) continue;
                Child(slot, "BuffPoint").transform.localPosition = new Vector3(1.5f, 0.5f, 0);
                Child(slot, "ObstaclePoint").transform.localPosition = new Vector3(1.5f, -1.5f, 0);
            }
            Coin = Pickup(holder, "CoinsBuff", typeof(CoinsBuff));
            Buffs.Add(Coin);
            Buffs.Add(Pickup(holder, "SpeedUpBuff", typeof(SpeedUpBuff)));
            Buffs.Add(Pickup(holder, "FreezeBuff", typeof(FreezeBuff)));
            Buffs.Add(Pickup(holder, "MultiplierBuff", typeof(MultiplierBuff)));
            var bomb = Pickup(holder, "Bomb", typeof(Bomb));
            Set(bomb.GetComponent<Bomb>(), "explosion", Child(bomb.transform, "Explosion", false));
            Buffs.Add(bomb);
            foreach (var name in new[] { "Obstacle01", "Obstacle02" })
            {
                var obstacle = Child(holder.transform, name, false);
                obstacle.tag = "Obstacle";
                EndlessScene.Skeleton(obstacle, "Idle");
                obstacle.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1f);
                obstacle.SetActive(true);
                Obstacles.Add(obstacle);
            }
        }

        // A pick-up: a Spine animation shown a moment after it appears, and a trigger the ball touches.
        private static GameObject Pickup(GameObject holder, string name, System.Type type)
        {
            var go = Child(holder.transform, name, false);
            EndlessScene.Skeleton(go, "Idle");
            go.GetComponent<MeshRenderer>().enabled = false;
            go.AddComponent<BoxCollider2D>();
            go.AddComponent(type);
            go.SetActive(true);
            return go;
        }
    }
}
