// The scene builders, one for each scene name the game loads.
namespace Host
{
    public static partial class SceneKit
    {
        /// <summary>
        /// The static constructor runs once, before any other SceneKit member is first used. So
        /// every scene name below is paired with its builder before SceneKit does anything else.
        /// </summary>
        static SceneKit()
        {
            Register("Menu", MenuScene.Build);
            Register("Endless", EndlessScene.Build);
            Register("Table", TableScene.Build);
            Register("WorldCup", WorldCupScene.Build);
            Register("Zombie", ZombieScene.Build);
            Register("NewEndless", NewEndlessScene.Build);
            Register("EPLTable", EPLTableScene.Build);
            Register("EPL", EPLScene.Build);
            Register("ShootOut", ShootOutScene.Build);
            Register("CrazyCupMenu", CrazyCupMenuScene.Build);
            Register("CrazyCup", CrazyCupScene.Build);
        }
    }
}
