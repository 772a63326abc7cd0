// Stand-in for Unity's player loop (UnityEngine): the frame (FixedUpdate, Start, Update, coroutines, LateUpdate,
// end of frame, destruction), Time, coroutines and yield instructions. EngineHost is the console host's handle on
// it: it runs frames, presses keys, sends triggers and application messages, and registers scene builders and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        internal static float unscaledDeltaTime;
        internal static float time;
        internal static float unscaledTime;
        internal static int frameCount;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        /// <summary>
        /// The deadline counts unscaled time, which in this stub advances only by the dt passed to
        /// Step, so the wait ends after enough stepped frames however fast they run; Unity's
        /// version follows real elapsed time.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int yieldFrame;
        internal float resumeAt;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true here, because UnloadSceneAsync in this stub destroys the scene's
        /// objects before it returns; Unity's AsyncOperation reports false until the operation has
        /// finished over later frames.
        /// </summary>
        public bool isDone => true;
    }

    internal static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string buildingScene;
        internal static string activeScene = "";
        internal static readonly List<string> loadedScenes = new List<string>();
        internal static readonly List<(string name, bool additive)> pendingLoads = new List<(string, bool)>();

        internal static string SceneForNewObjects => buildingScene ?? activeScene;

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var r in roots.ToList())
                foreach (var g in Walk(r)) yield return g;
        }

        internal static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList())
                foreach (var d in Walk(c.gameObject)) yield return d;
        }

        internal static void Register(Component c) => components.Add(c);

        // ---- messages ----
        private static MethodInfo FindMessage(Type type, string name, Type[] args)
        {
            var key = (type, name + args.Length);
            if (messages.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null) break;
            }
            messages[key] = m;
            return m;
        }

        internal static object Send(Component c, string message, params object[] args)
        {
            if (c is not MonoBehaviour || c.isDestroyed) return null;
            var m = FindMessage(c.GetType(), message, args.Select(a => a?.GetType()).ToArray());
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Report(c, message, e.InnerException); }
            catch (Exception e) { Report(c, message, e); }
            return null;
        }

        private static void Report(Object c, string where, Exception e)
        {
            var text = $"Exception in {c.GetType().Name}.{where} on '{SafeName(c)}': {e.GetType().Name}: {e.Message}\n{e.StackTrace}";
            EngineHost.Log?.Invoke(text);
        }

        private static string SafeName(Object c) { try { return c.name; } catch { return "?"; } }

        internal static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledFlag && !b.isDestroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void PropagateActive(GameObject go, bool active)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is not Behaviour b || b.isDestroyed) continue;
                if (active) Activate(b);
                else
                {
                    if (b.awoken && b.enabledFlag) Send(b, "OnDisable");
                    if (b is MonoBehaviour mb) StopAllCoroutines(mb);
                }
                if (go.activeInHierarchy != active) return; // a message changed the state again
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) PropagateActive(child.gameObject, active);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                EngineHost.Log?.Invoke($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && c.root == routine).ToList()) Finish(co);
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(co.owner, "coroutine", e); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                co.yieldFrame = Time.frameCount;
                co.waitFor = y;
                if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                else if (y is IEnumerator nested && y is not CustomYieldInstruction) { co.stack.Push(nested); continue; }
                return;
            }
            Finish(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitFor)
            {
                case WaitForEndOfFrame: return endOfFrame;
                case WaitForSeconds: return !endOfFrame && Time.time >= co.resumeAt && Time.frameCount > co.yieldFrame;
                case CustomYieldInstruction cy: return !endOfFrame && Time.frameCount > co.yieldFrame && !cy.keepWaiting;
                case Coroutine other: return !endOfFrame && other.done;
                default: return !endOfFrame && Time.frameCount > co.yieldFrame;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.SetActive(false);
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                roots.Remove(go);
                go.isDestroyed = true;
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is Behaviour b && b.awoken && b.enabledFlag && comp.gameObject.activeInHierarchy) Send(b, "OnDisable");
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.isDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.isDestroyed = true;
            components.Remove(c);
        }

        private static void RunDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            foreach (var d in due) destroyQueue.Remove(d);
            foreach (var d in due) DestroyNow(d.obj);
        }

        // ---- scenes ----
        internal static void LoadPendingScenes()
        {
            while (pendingLoads.Count > 0)
            {
                var (name, additive) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (!additive)
                {
                    foreach (var r in roots.Where(r => r.scene != DontDestroyScene).ToList()) DestroyNow(r);
                    loadedScenes.Clear();
                    activeScene = name;
                }
                loadedScenes.Add(name);
                buildingScene = name;
                try
                {
                    if (EngineHost.SceneBuilder == null) throw new InvalidOperationException("No scene builder is registered.");
                    EngineHost.SceneBuilder(name);
                }
                finally { buildingScene = null; }
            }
        }

        internal static void UnloadScene(string name)
        {
            foreach (var r in roots.Where(r => r.scene == name).ToList()) DestroyNow(r);
            loadedScenes.Remove(name);
        }

        // ---- the frame ----
        private static List<Behaviour> Live() => components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();

        internal static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            LoadPendingScenes();
            Input.BeginFrame();

            // Start comes before the first FixedUpdate, as in Unity's order of execution.
            foreach (var b in Live())
            {
                if (b.started || !b.isActiveAndEnabled || !b.awoken) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            }

            if (Time.deltaTime > 0)
            {
                // FixedUpdate runs exactly once per stepped frame with the frame's scaled
                // deltaTime, and not at all when that is zero; Unity runs it zero or more times
                // per frame on a fixed timestep. For example Step(0.1f) at timeScale 1 gives one
                // call here, where Unity at its default 0.02 s step gives about five.
                foreach (var b in Live()) if (b.isActiveAndEnabled) Send(b, "FixedUpdate");
                // Physics here is only this move by velocity times deltaTime for non-kinematic
                // bodies: no gravity, drag, forces or collisions, which Unity's 2D physics would
                // also apply.
                foreach (var rb in components.OfType<Rigidbody2D>().ToList())
                    if (!rb.isDestroyed && rb.gameObject.activeInHierarchy && !rb.isKinematic && rb.velocity != Vector2.zero)
                        rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            }
            foreach (var b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            RunCoroutines(false);
            foreach (var b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            RunCoroutines(true);
            RunDestroyQueue();
            Input.EndFrame();
        }

        internal static void Reset()
        {
            pendingLoads.Clear();
            foreach (var r in roots.ToList()) DestroyNow(r);
            roots.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            loadedScenes.Clear();
            activeScene = "";
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Input.Clear();
            PlayerPrefs.Forget();
        }
    }

    // The console host's handle on the engine stand-in.
    public static class EngineHost
    {
        public static Action<string> SceneBuilder;
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void Step(float dt) => Engine.Step(dt);
        public static void Reset() { Engine.Reset(); QuitRequested = false; OpenedUrls.Clear(); }
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static IEnumerable<GameObject> AllGameObjects() => Engine.AllGameObjects();
        public static IEnumerable<T> FindAll<T>() => Engine.components.Where(c => !c.isDestroyed).OfType<T>().ToList();
        public static IEnumerable<Component> Components(GameObject go) => go.components.Where(c => !c.isDestroyed).ToList();
        public static IEnumerable<Component> ComponentsInChildren(GameObject go) => Engine.Walk(go).SelectMany(Components).ToList();

        // Unity's physics sends OnTriggerEnter2D to both objects when two colliders touch; the host sends it here.
        // Nothing touches while an object is inactive or its collider is off: the answer says which, else null.
        public static string Trigger(GameObject a, GameObject b)
        {
            var ca = a.GetComponent<Collider2D>();
            var cb = b.GetComponent<Collider2D>();
            foreach (var (go, c) in new[] { (a, ca), (b, cb) })
                if (!go.activeInHierarchy) return go.name + " is hidden";
                else if (c == null || !c.enabled) return go.name + "'s collider is off";
            // Unlike Unity, which sends OnTriggerEnter2D only when at least one collider is a
            // trigger and a Rigidbody2D is involved, and only on the frame contact begins, this
            // sends it at once, on every call, to the scripts on both objects whatever their
            // colliders' settings.
            foreach (var c in a.components.ToList()) if (a.activeInHierarchy) Engine.Send(c, "OnTriggerEnter2D", cb);
            foreach (var c in b.components.ToList()) if (b.activeInHierarchy) Engine.Send(c, "OnTriggerEnter2D", ca);
            return null;
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var b in Engine.components.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToList())
                Engine.Send(b, message, args);
        }

        public static void RegisterPrefab(string path, GameObject prefab) => Resources.prefabs[path] = prefab;

        // Builds objects inactive (as a scene or a prefab is deserialized before any Awake); Activate wakes them.
        public static GameObject CreateInactive(string name) => new GameObject(name, false);
    }
}
