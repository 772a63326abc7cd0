// The prefabs of the Zombie mode: the packs of zombies that ZMManager spawns (Prefabs/ZombiePacks/<name>), a root
// whose direct children are the zombies. Life by kind: 1 a plain zombie, 2 one with a box, 4 the kaiju.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    public static class PrefabsZombie
    {
        public static void Register(GameObject holder)
        {
            EngineHost.RegisterPrefab("Prefabs/ZombiePacks/Pack01", Pack(holder, "Pack01", ("Zombie1", 1, 1f), ("Zombie2", 1, 1f), ("Zombie1", 1, 1f)));
            EngineHost.RegisterPrefab("Prefabs/ZombiePacks/Pack02", Pack(holder, "Pack02", ("Zombie2", 1, 1f), ("BoxZombie", 2, 0.8f), ("Zombie1", 1, 2.5f)));
            EngineHost.RegisterPrefab("Prefabs/ZombiePacks/Pack03", Pack(holder, "Pack03", ("BoxZombie", 2, 0.8f), ("KaijuZombie", 4, 0.6f)));
        }

        private static GameObject Pack(GameObject holder, string name, params (string skin, int life, float speed)[] zombies)
        {
            var root = Child(holder.transform, name);
            for (int i = 0; i < zombies.Length; i++)
            {
                var zombie = Child(root.transform, "Zombie" + i, false);
                zombie.tag = "Zombie";
                zombie.transform.localPosition = new Vector3(-3 + 3 * (i % 3), 2 * (i / 3), 0);
                EndlessScene.Skeleton(zombie, "ZombieIdle");
                zombie.AddComponent<BoxCollider2D>().size = new Vector2(2.45f, 3.38f);
                EndlessScene.Skeleton(Child(zombie.transform, "FreezeBuff", false), "Snowfall3", false);
                var enemy = zombie.AddComponent<EnemyMoveZombie>();
                enemy.skin = zombies[i].skin;
                enemy.life = zombies[i].life;
                enemy.speed = zombies[i].speed;
                zombie.SetActive(true);
            }
            return root;
        }
    }
}
