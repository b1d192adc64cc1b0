// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// transforms and MonoBehaviour messages, driven by Simulation.Step, which the host calls. It keeps
// no scene, draws nothing and has no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps objects, game objects, behaviours and transforms in static lists and drives behaviours
    /// by messages that MonoBehaviour.Send finds by name through reflection. AddComponent and
    /// Instantiate send Awake to live objects. Destroy queues objects, which Simulation.Step
    /// destroys before and after its Start, FixedUpdate and Update passes. Instantiate copies a
    /// whole tree and points references inside it at the copies. A prefab and anything under it
    /// gets no messages.
    /// </summary>
    public class Object
    {
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal bool destroyed;
        public string name = "";

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>A copy of a game object copies its whole tree; other objects are copied field by field.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.CopyTree(false);
            if (original is Component c) return (T)(object)c.gameObject.CopyTree(false).GetComponent(c.GetType());
            var copy = (T)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            copy.OnCopied();
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            var t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        internal object Clone() => MemberwiseClone();

        internal virtual void OnCopied() { }

        /// <summary>The components of type T on live objects.</summary>
        public static T[] FindObjectsOfType<T>() => GameObject.all.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>Destruction waits for the end of the current step, as in Unity.</summary>
        public static void Destroy(Object o)
        {
            if (o && !pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (!o) return;
            if (o is GameObject go) go.DestroyTree();
            else if (o is Component c) c.gameObject.RemoveComponent(c);
            else o.destroyed = true;
        }

        internal static void FlushDestroyed()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyImmediate(o);
            }
        }

        public override string ToString() => name;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool isPrefab;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            all.Add(this);
            transform = typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault() ?? typeof(object)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        /// <summary>Live objects get messages; a prefab, or anything under one, does not.</summary>
        internal bool live
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.gameObject.isPrefab) return false;
                return activeInHierarchy && !destroyed;
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity sends OnEnable, and Awake on first activation, when an object becomes active. Here
        /// activation sends nothing, and deactivating a live object sends OnDisable to every
        /// behaviour in its tree, enabled or not.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = live;
            activeSelf = value;
            if (was && !value)
                foreach (var b in GetComponentsInChildren<MonoBehaviour>(true)) b.Send("OnDisable");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                MonoBehaviour.all.Add(b);
                // Unity follows Awake with OnEnable; this stub never sends OnEnable, and a
                // behaviour added while not live gets no Awake later.
                if (live) b.Send("Awake");
            }
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b && live && b.enabled && b.awoken) b.Send("OnDisable");
            if (c is MonoBehaviour m && m.awoken) m.Send("OnDestroy");
            components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeSelf) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children.ToArray()) child.gameObject.Collect(found, includeInactive);
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToArray().SelectMany(c => c.gameObject.Tree()));

        internal void DestroyTree()
        {
            if (live)
                foreach (var b in GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.enabled && b.awoken)) b.Send("OnDisable");
            foreach (var b in GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.awoken)) b.Send("OnDestroy");
            transform.SetParent(null);
            foreach (var go in Tree().ToArray())
            {
                all.Remove(go);
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
        }

        /// <summary>
        /// Copies this tree with every component. References between objects of the tree point at
        /// the copies; arrays and lists are copied; anything else is shared.
        /// </summary>
        internal GameObject CopyTree(bool asPrefab)
        {
            var map = new Dictionary<Object, Object>();
            var copies = new List<Component>();
            GameObject Copy(GameObject source, Transform parent)
            {
                var go = (GameObject)source.Clone();
                go.isPrefab = false;
                all.Add(go);
                map[source] = go;
                go.components = new List<Component>();
                foreach (var c in source.components)
                {
                    var copy = (Component)c.Clone();
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[c] = copy;
                    copies.Add(copy);
                }
                go.transform = (Transform)map[source.transform];
                go.transform.children = new List<Transform>();
                go.transform.parentField = null;
                if (parent != null) { go.transform.parentField = parent; parent.children.Add(go.transform); }
                foreach (var child in source.transform.children) Copy(child.gameObject, go.transform);
                return go;
            }
            var root = Copy(this, null);
            root.name = name + "(Clone)";
            root.isPrefab = asPrefab;
            foreach (var c in copies)
            {
                if (c is Transform) continue;
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(c, Remap(f.GetValue(c), map));
            }
            foreach (var c in copies.OfType<MonoBehaviour>())
            {
                c.awoken = false;
                c.started = false;
                MonoBehaviour.all.Add(c);
            }
            if (root.live)
                foreach (var b in root.GetComponentsInChildren<MonoBehaviour>()) b.Send("Awake");
            return root;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var to) ? to : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                case ValueType v when !v.GetType().IsPrimitive && !v.GetType().IsEnum && v.GetType().Namespace != "UnityEngine":
                    foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(v, Remap(f.GetValue(v), map));
                    return v;
                default: return value;
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        internal void Send(string message)
        {
            if (message == "Awake") { if (awoken) return; awoken = true; }
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            // A message method that returns IEnumerator is only called here and its enumerator is
            // left unused, whereas Unity runs a Start that returns IEnumerator as a coroutine.
            try { method?.Invoke(this, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    /// <summary>The host's clock: each Step is one fixed frame followed by one rendered frame.</summary>
    public static class Simulation
    {
        public static void Step()
        {
            Object.FlushDestroyed();
            MonoBehaviour[] Running() { MonoBehaviour.all.RemoveAll(b => b.destroyed); return MonoBehaviour.all.Where(b => b.enabled && b.gameObject.live).ToArray(); }
            // Unity may run zero or several FixedUpdates a frame and sends LateUpdate after
            // Update; this step runs exactly one FixedUpdate and never sends LateUpdate.
            foreach (var b in Running().Where(b => !b.started)) { b.started = true; b.Send("Start"); }
            foreach (var b in Running()) b.Send("FixedUpdate");
            foreach (var b in Running()) b.Send("Update");
            Time.time += Time.fixedDeltaTime;
            Object.FlushDestroyed();
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Unity's deltaTime in Update is the measured frame time and its time is read-only. Here
        /// deltaTime always equals fixedDeltaTime, and time is a field that Step advances by it.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float time;
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentField;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            // With worldPositionStays Unity also changes localScale to keep the world scale; this
            // stub keeps only world position and rotation.
            Vector3 p = position;
            Quaternion r = rotation;
            parentField?.children.Remove(this);
            parentField = value;
            value?.children.Add(this);
            if (worldPositionStays) { position = p; rotation = r; }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var p = (parent == null ? world : parent.InverseTransformPoint(world)) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
