// Stand-in for Unity's Input, Screen, Application, PlayerPrefs, Debug, Resources, TextAsset and Camera.
// PlayerPrefs live in a file in the persistent data folder; the folders sit under a root that the environment
// variable FOOTBALL_DATA_ROOT can point elsewhere. Resources read src/Assets/Resources as copied to the output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void Press(KeyCode key) => pressed.Add(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Clear() { pressed.Clear(); down.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, where Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        internal static string Root =>
            Environment.GetEnvironmentVariable("FOOTBALL_DATA_ROOT") is string r && r.Length > 0
                ? r : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FootballGame");

        private static string Folder(string name) { var p = Path.Combine(Root, name); Directory.CreateDirectory(p); return p; }
        public static string persistentDataPath => Folder("persistent");
        public static string temporaryCachePath => Folder("cache");

        /// <summary>
        /// Records and logs the URL without opening it; Unity's opens it in the browser or matching
        /// app.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            EngineHost.Log?.Invoke("OpenURL " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            EngineHost.Log?.Invoke("Application.Quit");
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string loadedFrom;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Values
        {
            get
            {
                var path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, int>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var i = line.LastIndexOf('\t');
                        if (i > 0 && int.TryParse(line.Substring(i + 1), out var v)) values[line.Substring(0, i)] = v;
                    }
                return values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
        internal static void Forget() { values = null; loadedFrom = null; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log drops the message in this stub; Unity's writes it to the console and player log.
        /// </summary>
        public static void Log(object message) { }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object))
            {
                foreach (var ext in new[] { ".xml", ".txt" })
                {
                    var file = Path.Combine(Root, path + ext);
                    if (File.Exists(file)) return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
                if (typeof(T) == typeof(TextAsset)) return null;
            }
            if (!prefabs.TryGetValue(path, out var prefab) || prefab == null) return null;
            if (prefab is T t) return t;
            return prefab.GetComponent<T>();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Falls back to any active, enabled camera when none is tagged MainCamera; Unity's
        /// Camera.main gives null then.
        /// </summary>
        public static Camera main => EngineHost.FindAll<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                                     ?? EngineHost.FindAll<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
    }
}
