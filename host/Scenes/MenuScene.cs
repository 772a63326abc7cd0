// The "Menu" scene.
namespace Host
{
    public static class MenuScene
    {
        public static void Build(SceneKit.Scene scene)
        {
        }
    }
}
