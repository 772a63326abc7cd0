// The console host: plays Unity's part. It creates what the game's first scene holds, builds each scene the
// game loads (SceneKit and the builders in Scenes/), runs frames of a fixed step and takes the player's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Holds the log and the quit flag that every command shares. Boot runs once, before any Run,
    /// Frames or Screen call, because it installs the engine's log hook, scene builder and prefabs.
    /// Run then drives the rest: each command acts, steps frames and returns the log gathered since
    /// the last call, followed by a snapshot of the screen.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Seconds per simulated frame; each engine step advances by this much, so waiting one
        /// second runs 50 frames.
        /// </summary>
        public const float FrameStep = 0.02f;

        // What Unity's first scene holds: the services the game finds through `.Instance`, in the order they wake.
        private static readonly string[] Bootstrap =
        {
            "ServiceGameSave", "MainRoot", "Preloader", "LeanLocalization", "ServiceFirebaseAnalytics", "ServiceGameAnalytics",
            "ServiceFacebook", "ServiceIronSource", "ServiceGooglePlay", "IAPManager", "ServiceXML", "ServiceSprites",
        };

        /// <summary>
        /// Gathers every line the engine and the host log between two TakeLog calls; TakeLog
        /// returns it and empties it.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();
        private bool quitCommand;

        /// <summary>
        /// Turns true after the "quit" command or once the engine reports a quit request; Frames
        /// and the read loop both stop on it.
        /// </summary>
        public bool Quit => quitCommand || EngineHost.QuitRequested;

        public void Boot()
        {
            EngineHost.Reset();
            EngineHost.Log = s => log.AppendLine(s);
            EngineHost.SceneBuilder = SceneKit.Build;
            SceneKit.RegisterPrefabs();
            foreach (var name in Bootstrap)
            {
                var type = SceneKit.FindType(name);
                // A service type that cannot be found is logged and skipped, so booting goes on
                // with the rest in order.
                if (type == null) { log.AppendLine("bootstrap: no type " + name); continue; }
                // The object is created inactive and activated only after its component is added
                // and filled, so the component is complete before the object goes live.
                var go = EngineHost.CreateInactive(name);
                var c = go.AddComponent(type);
                SceneKit.Fill(c);
                go.SetActive(true);
            }
            // One frame runs the bootstrap services before the Menu scene is requested; five more
            // frames follow the load.
            Frames(1);
            SceneManager.LoadScene("Menu", LoadSceneMode.Single);
            Frames(5);
        }

        public void Shutdown()
        {
            // Only broadcasts the message; it does not set the quit flag, so Run's "quit" sets
            // that flag itself.
            EngineHost.SendToAll("OnApplicationQuit");
        }

        public void Frames(int n)
        {
            // Checks Quit before each step, so a frame that asks to quit ends the loop without
            // running the remaining frames.
            for (int i = 0; i < n && !Quit; i++) EngineHost.Step(FrameStep);
        }

        /// <summary>
        /// Rounds up to whole frames; subtracting 1e-4 stops a quotient that float rounding puts a
        /// hair above a whole number from costing an extra frame. For example, 0.1 s gives 5
        /// frames, 0.03 s gives ceil(1.5) = 2, and 0 gives none.
        /// </summary>
        public void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / FrameStep - 1e-4));

        public string Run(string line)
        {
            // A command is words split on spaces; a blank line returns an empty string without
            // running a frame.
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            try
            {
                switch (parts[0])
                {
                    case "click": Click(parts[1]); Wait(0.1f); break; // a player's next tap comes no sooner
                    case "wait": Wait(Parse(parts[1])); break;
                    case "key":
                        // Escape is the only key; any other key returns a message, with no frame
                        // and no screen.
                        if (parts[1] != "escape") return "unknown key " + parts[1];
                        EngineHost.PressKey(KeyCode.Escape); Frames(1); break;
                    case "trigger":
                        // A non-null result from Trigger becomes a logged error, and the frame
                        // after it is skipped.
                        var untouched = EngineHost.Trigger(ResolveObject(parts[1]), ResolveObject(parts[2]));
                        if (untouched != null) throw new HostException("trigger: nothing touched: " + untouched);
                        Frames(1); break;
                    case "drag": Drag(parts[1], Parse(parts[2]), Parse(parts[3])); Frames(1); break;
                    case "focus":
                        // Pause is always sent before focus: "on" sends pause false and then focus
                        // true, and any other word counts as off.
                        bool on = parts[1] == "on";
                        EngineHost.SendToAll("OnApplicationPause", !on);
                        EngineHost.SendToAll("OnApplicationFocus", on);
                        Frames(1); break;
                    // Runs no frame; the command only reports the log and the screen.
                    case "screen": break;
                    // Returns the log and "bye" without a screen; the flag set here ends the read
                    // loop.
                    case "quit": Shutdown(); quitCommand = true; return TakeLog() + "bye";
                    default: return "unknown command " + parts[0];
                }
            }
            catch (HostException e) { log.AppendLine(e.Message); }
            // A HostException from any command lands in the log, so the reply shows the error
            // above the screen as it stands; other exceptions reach the caller.
            return TakeLog() + Screen();
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
        /// </summary>
        private static float Parse(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public string TakeLog()
        {
            var s = log.ToString();
            log.Clear();
            return s;
        }

        // ---- what the screen shows ----
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            var panels = EngineHost.AllGameObjects().Where(g => g.activeInHierarchy && IsPanel(g.name)).Select(g => g.name);
            sb.AppendLine("panels: " + string.Join(", ", panels));
            // A text is listed only if it is active and enabled, not fully transparent and not
            // empty; line breaks print as " / " so each text stays on one line.
            foreach (var t in EngineHost.FindAll<TMP_Text>().Where(t => t.isActiveAndEnabled && t.color.a > 0 && !string.IsNullOrEmpty(t.text)))
                sb.AppendLine($"  {t.name}: {t.text.Replace("\n", " / ")}");
            return sb.ToString();
        }

        private static bool IsPanel(string name)
        {
            // A case-insensitive suffix test: "SettingsPanel" and "goldenBallPopup" count as
            // panels, "PanelRoot" does not.
            var n = name.ToLowerInvariant();
            return n.EndsWith("panel") || n.EndsWith("popup");
        }

        // ---- input ----
        public void Click(string spec)
        {
            var target = Resolve(spec);
            // The spec may resolve to the Button itself, to another component on the button's
            // object, or to the GameObject.
            var button = target as Button ?? (target as Component)?.GetComponent<Button>() ?? (target as GameObject)?.GetComponent<Button>();
            if (button == null) throw new HostException($"click: {spec} is not a button");
            // Matches what a player can tap: a hidden, non-interactable or disabled button raises
            // an error instead of firing.
            if (!button.gameObject.activeInHierarchy || !button.interactable || !button.enabled) throw new HostException($"click: {spec} is not shown or not interactable");
            // Unity's event system logs an exception thrown by a button's handler, and the game goes on.
            try { button.onClick.Invoke(); }
            catch (Exception e) { log.AppendLine($"Exception in {spec}'s click handler: {e.GetType().Name}: {e.Message}\n{e.StackTrace}"); }
        }

        // As Unity's input module: the drag goes to the first object, from the pressed one up through its parents,
        // with an active IDragHandler; that object's handlers get the begin, the drag and the end.
        public void Drag(string spec, float dx, float dy)
        {
            var pressed = ResolveObject(spec);
            var rt = (RectTransform)pressed.transform;
            var target = pressed.transform;
            while (target != null && !Handlers<IDragHandler>(target.gameObject).Any()) target = target.parent;
            if (target == null) throw new HostException($"drag: nothing takes a drag on {spec}");
            var go = target.gameObject;
            // The press is at the screen's centre and the position is offset by (dx, dy), so a
            // handler reading the difference sees exactly the drag.
            var data = new PointerEventData { pressPosition = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f) };
            data.position = data.pressPosition + new Vector2(dx, dy);
            foreach (var h in Handlers<IBeginDragHandler>(go)) h.OnBeginDrag(data);
            // The pressed object itself moves, before OnDrag, even when the handler found sits on
            // one of its parents.
            rt.anchoredPosition += new Vector2(dx, dy);
            foreach (var h in Handlers<IDragHandler>(go)) h.OnDrag(data);
            Frames(1); // a drag spans frames: its scroll tells the new position before the drag ends
            foreach (var h in Handlers<IEndDragHandler>(go)) h.OnEndDrag(data);
        }

        /// <summary>
        /// Only active and enabled behaviours count; the cast expects every T found to be a
        /// Behaviour.
        /// </summary>
        private static List<T> Handlers<T>(GameObject go) => EngineHost.Components(go).OfType<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToList();

        // ---- naming things: `Type.field[.field][i]` or a GameObject path ----
        public GameObject ResolveObject(string spec)
        {
            var o = Resolve(spec);
            // A resolved member that is neither a GameObject nor a Component is reported as an
            // error.
            return o as GameObject ?? (o as Component)?.gameObject ?? throw new HostException($"{spec} is not an object");
        }

        public object Resolve(string spec)
        {
            var dot = spec.IndexOf('.');
            // The member route is taken only when a known type name comes before the first dot; no
            // dot, a leading dot or an unknown name falls back to the object path.
            // "CCManager.fields[1]" reads fields from a CCManager and takes element 1.
            var type = dot > 0 ? SceneKit.FindType(spec.Substring(0, dot)) : null;
            if (type == null) return FindPath(spec) ?? throw new HostException($"no object {spec}");
            // Components on active objects sort first; OrderByDescending is stable, so ties keep
            // FindAll's order.
            var owners = EngineHost.FindAll<Component>().Where(type.IsInstanceOfType).OrderByDescending(c => c.gameObject.activeInHierarchy).ToList();
            if (owners.Count == 0) throw new HostException($"no {type.Name} in the scene");
            object value = owners[0];
            foreach (var part in spec.Substring(dot + 1).Split('.'))
            {
                var name = part;
                int index = -1;
                var bracket = part.IndexOf('[');
                // "fields[2]" becomes name "fields" and index 2; the member's value must then be
                // an IList.
                if (bracket > 0) { index = int.Parse(part.Substring(bracket + 1).TrimEnd(']')); name = part.Substring(0, bracket); }
                // A null member at any step stops the walk with an "is empty" error instead of
                // passing null on.
                value = Member(value, name) ?? throw new HostException($"{spec}: {name} is empty");
                if (index >= 0) value = ((IList)value)[index];
            }
            return value;
        }

        private static object Member(object owner, string name)
        {
            // Walks from the runtime type up through its base types, so private members declared
            // on a base class are found; at each level a field wins over a property, and the most
            // derived declaration wins.
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(owner);
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (p != null) return p.GetValue(owner);
            }
            throw new HostException($"{owner.GetType().Name} has no member {name}");
        }

        private static GameObject FindPath(string path)
        {
            // Matches the full path, a path ending at a "/" boundary, or the bare name; active
            // objects come first. "Canvas/DragArea" matches "Root/Canvas/DragArea".
            return EngineHost.AllGameObjects().Where(g => PathOf(g) == path || PathOf(g).EndsWith("/" + path) || g.name == path)
                      .OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
        }

        /// <summary>
        /// Recurses to the topmost parent, giving "Root/Child/Leaf".
        /// </summary>
        public static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
    }

    /// <summary>
    /// Marks errors that Run reports as log lines; Run catches only this type.
    /// </summary>
    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }
}
