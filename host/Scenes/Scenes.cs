// The scene builders, one for each scene name the game loads.
namespace Host
{
    public static partial class SceneKit
    {
        static SceneKit()
        {
            Register("Menu", MenuScene.Build);
            Register("Endless", EndlessScene.Build);
            Register("Table", TableScene.Build);
            Register("WorldCup", WorldCupScene.Build);
        }
    }
}
