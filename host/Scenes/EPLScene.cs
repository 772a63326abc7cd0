// The "EPL" scene: a match of the English league (EPLManager), built as MatchScene builds a match. Its rematch for
// coins starts hidden: the game shows it only on the second chance after a defeat.
namespace Host
{
    public static class EPLScene
    {
        public static void Build(SceneKit.Scene scene) => MatchScene.Build<EPLManager>(scene, m => { }, "playForCoins");
    }
}
