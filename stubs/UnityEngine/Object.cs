// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform, RectTransform,
// Behaviour and MonoBehaviour, and the inspector attributes. Objects, components, the transform hierarchy and
// the messages (Awake, OnEnable, Start, OnDisable, OnDestroy...) behave as in Unity; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }

    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        private string objectName;
        internal bool isDestroyed;

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject.name : objectName;
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && isDestroyed;
        public override int GetHashCode() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.isDestroyed, bNull = b is null || b.isDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Unity acts only on a root object and warns otherwise; this stub moves the whole root
            // of whatever object it is given.
            go.transform.Root.gameObject.scene = Engine.DontDestroyScene;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        /// <summary>
        /// The rotation is ignored here, while Unity gives the copy that rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position);

        private static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Unity also copies other objects, such as a ScriptableObject or a Material, but this
            // stub throws for them.
            if (srcGo == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy.Copy(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (srcGo.activeSelf) clone.SetActive(true);
            return (T)map[original];
        }
    }

    // Copies a GameObject hierarchy as Unity's Instantiate does: serialized field values copied, references
    // into the copied hierarchy pointed at the copies. The copy is built inactive; the caller activates it.
    internal static class CloneHierarchy
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Type[] Bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        public static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component src, Component dst)>();
            var root = CopyTree(src, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            return root;
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            var srcTransform = src.transform; var dstTransform = go.transform;
            dstTransform.localPos = srcTransform.localPos; dstTransform.localScl = srcTransform.localScl; dstTransform.rotation = srcTransform.rotation;
            ((RectTransform)dstTransform).sizeDelta = ((RectTransform)srcTransform).sizeDelta;
            map[srcTransform] = dstTransform;
            if (parent != null) dstTransform.SetParent(parent, false);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentInternal(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in srcTransform.children.ToList())
            {
                var childCopy = CopyTree(child.gameObject, dstTransform, map, pairs);
                childCopy.activeSelfFlag = child.gameObject.activeSelf;
            }
            return go;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && !Bookkeeping.Contains(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = t.Assembly == EngineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
            if (src is Behaviour sb && dst is Behaviour db) db.enabledFlag = sb.enabledFlag;
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Delegate: return v;
            }
            var type = v.GetType();
            if (type.IsValueType || depth > 8) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsSerializable)
            {
                var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            // A reference of a type Unity does not serialize is shared with the copy here; Unity
            // leaves the copy's field as its initializer set it.
            return v;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string scene;
        private string tagValue = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelfFlag = active;
            // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
            // Transform.
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            scene = Engine.SceneForNewObjects;
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get => tagValue; set => tagValue = value; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !isDestroyed && activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || isDestroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.PropagateActive(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = AddComponentInternal(type);
            if (activeInHierarchy && c is Behaviour b) Engine.Activate(b);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        // The object's own components and those of its children that are themselves active: the game reads
        // the label of a button it has just hidden, or of a tab under a panel not yet shown.
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent(typeof(T));
            if (own != null) return (T)(object)own;
            foreach (var child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// A name holding '/' is matched whole here, while Unity reads it as a path.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// This is always world forward here, whatever the rotation, while Unity turns it by the
        /// rotation.
        /// </summary>
        public Vector3 forward => Vector3.forward;

        internal Vector3 lossyScale
        {
            get
            {
                var s = localScl;
                if (parentT != null) { var p = parentT.lossyScale; s = new Vector3(s.x * p.x, s.y * p.y, s.z * p.z); }
                return s;
            }
        }

        /// <summary>
        /// The world position here takes in the parents' offsets and scales but not their rotation,
        /// unlike Unity.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (parentT == null) return localPos;
                var ps = parentT.lossyScale;
                return parentT.position + new Vector3(localPos.x * ps.x, localPos.y * ps.y, localPos.z * ps.z);
            }
            set
            {
                if (parentT == null) { localPos = value; return; }
                var ps = parentT.lossyScale;
                var d = value - parentT.position;
                localPos = new Vector3(Div(d.x, ps.x), Div(d.y, ps.y), Div(d.z, ps.z));
            }
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentT; set => SetParent(value); }
        internal Transform Root => parentT == null ? this : parentT.Root;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentT) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var world = position;
            if (parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(go);
            parentT = newParent;
            if (newParent != null) newParent.children.Add(this);
            else { Engine.roots.Add(go); go.scene = Engine.SceneForNewObjects; }
            if (worldPositionStays) position = world;
            bool now = go.activeInHierarchy;
            if (was != now) Engine.PropagateActive(go, now);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 translation) => position += translation;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// This assumes a centred pivot and collapsed anchors, while Unity takes both into account.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !isDestroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
    }
}
