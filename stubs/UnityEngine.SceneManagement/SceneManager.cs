// Stand-in for Unity's SceneManager: a Single load destroys all but DontDestroyOnLoad objects, then the host's
// builder makes the named scene; Additive adds a scene beside it. Loads happen at the start of the next frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && Engine.loadedScenes.Contains(name);
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.pendingLoads.Add((sceneName, mode == LoadSceneMode.Additive));
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static Scene GetSceneByName(string name) => new Scene { name = name };

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
