// Stand-in for Unity's core object model: Object (with Unity's "fake null"), GameObject, Component,
// Behaviour, MonoBehaviour (messages found by name through reflection, coroutines) and Transform /
// RectTransform (a real position/rotation/scale hierarchy). Nothing renders.
//
// Host and framework notes:
// - UI objects: `new GameObject(name, typeof(RectTransform))` makes a GameObject whose transform is a
//   RectTransform (GetComponent<RectTransform>() returns it). AddComponent<RectTransform>() on a plain
//   GameObject also swaps its Transform for a RectTransform in place (same parent, children and values).
// - An Object is "fake null" (== null is true, converts to false) when it is a Component that was never
//   attached through AddComponent (made with `new`), or when it was destroyed.
// - Object.Destroy (of a GameObject or a component) acts at once (Unity waits for the end of the frame):
//   OnDisable runs, the object leaves its GameObject / the hierarchy and compares equal to null from then
//   on. A destroyed component keeps its gameObject/transform references, so code after `Destroy(this)`
//   still runs.
// - Messages (Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable) are parameterless void methods
//   found by name, public or not, on the class or its bases. OnEnable runs inside AddComponent (when the
//   GameObject is active); Start is deferred to the next PlayerLoop.Tick.
// - Coroutines resume on the next frame, or at the end of the frame after `yield return new
//   WaitForEndOfFrame()`. StartCoroutine on an inactive GameObject logs an error and returns null, as Unity
//   does. Deactivating a GameObject stops the coroutines of its behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal bool m_alive = true;
        readonly int m_id = ++s_nextId;
        internal string m_name = "";

        public string name
        {
            get { return this is Component c && (object)c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set
            {
                if (this is Component c && (object)c.m_gameObject != null)
                    c.m_gameObject.m_name = value;
                else
                    m_name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_id;
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj == null || !obj.m_alive)
                return;
            if (obj is GameObject go)
                go.DestroyTree();
            else
                ((Component)obj).DestroyComponent();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
                return true;
            if (bNull)
                return !a.m_alive;
            if (aNull)
                return !b.m_alive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && o.m_alive;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        bool m_activeSelf = true;

        /// <summary>
        /// Any value is stored, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, null)
        {
        }

        // Only typeof(RectTransform) is looked for in components (it makes the transform a RectTransform).
        public GameObject(string name, params Type[] components)
        {
            m_name = name;
            // Any other type listed is ignored, unlike Unity, which adds a component for each type
            // given.
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
            s_all.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return m_alive && m_activeSelf
                    && ((object)m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || !m_alive)
                return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
                PlayerLoop.HierarchyActiveChanged(this, after);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in s_all)
            {
                // Only whole names are compared, unlike Unity, which reads a name containing '/'
                // as a path through the hierarchy.
                if (go.m_name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return m_transform;
            if (componentType == typeof(RectTransform))
                return m_transform as RectTransform ?? SwapToRectTransform();
            Component c;
            var prev = Component.s_constructing;
            Component.s_constructing = this;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            finally
            {
                Component.s_constructing = prev;
            }
            Attach(c);
            if (c is MonoBehaviour b)
            {
                b.ResolveMessages();
                PlayerLoop.Register(b);
                if (activeInHierarchy && b.enabled)
                    PlayerLoop.CallEnable(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; (object)t != null; t = t.m_parent)
            {
                var found = t.m_gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        void Attach(Component c)
        {
            c.m_gameObject = this;
            c.m_alive = true;
            m_components.Add(c);
        }

        RectTransform SwapToRectTransform()
        {
            var old = m_transform;
            var r = new RectTransform();
            r.m_localPosition = old.m_localPosition;
            r.m_localRotation = old.m_localRotation;
            r.m_localScale = old.m_localScale;
            r.m_parent = old.m_parent;
            if ((object)old.m_parent != null)
                old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = r;
            r.m_children.AddRange(old.m_children);
            foreach (var child in r.m_children)
                child.m_parent = r;
            old.m_children.Clear();
            old.m_parent = null;
            old.m_alive = false;
            r.m_gameObject = this;
            r.m_alive = true;
            m_components[m_components.IndexOf(old)] = r;
            m_transform = r;
            return r;
        }

        internal void DestroyTree()
        {
            var parent = m_transform.m_parent;
            DestroyRecursive(this, activeInHierarchy);
            if ((object)parent != null)
                parent.m_children.Remove(m_transform);
            m_transform.m_parent = null;
        }

        static void DestroyRecursive(GameObject go, bool active)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (active && c is MonoBehaviour b && b.m_alive && b.enabled)
                    PlayerLoop.CallDisable(b);
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                DestroyRecursive(child.m_gameObject, active && child.m_gameObject.m_activeSelf);
            foreach (var c in go.m_components)
            {
                c.m_alive = false;
                if (c is MonoBehaviour b)
                    PlayerLoop.Unregister(b);
            }
            go.m_alive = false;
            s_all.Remove(go);
        }
    }

    public class Component : Object
    {
        internal static GameObject s_constructing;
        internal GameObject m_gameObject;

        public Component()
        {
            m_gameObject = s_constructing;
            s_constructing = null;
            m_alive = false;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return (object)m_gameObject != null ? m_gameObject.m_transform : null; }
        }

        public T GetComponent<T>()
        {
            return (object)m_gameObject != null ? m_gameObject.GetComponent<T>() : default(T);
        }

        // Inactive objects (and their children) are skipped.
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectInChildren(transform, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(Transform t, List<T> list)
        {
            if (!t.m_gameObject.activeInHierarchy)
                return;
            foreach (var c in t.m_gameObject.m_components)
            {
                if (c is T x)
                    list.Add(x);
            }
            foreach (var child in t.m_children)
                CollectInChildren(child, list);
        }

        internal void DestroyComponent()
        {
            if (this is MonoBehaviour b)
            {
                if (b.enabled && m_gameObject.activeInHierarchy)
                    PlayerLoop.CallDisable(b);
                PlayerLoop.Unregister(b);
            }
            m_alive = false;
            m_gameObject.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                if (this is MonoBehaviour b && m_alive && m_gameObject.activeInHierarchy)
                {
                    if (value)
                        PlayerLoop.CallEnable(b);
                    else
                        PlayerLoop.CallDisable(b);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<Type, MethodInfo[]> s_messageCache = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Awake and OnDestroy are not among these, so neither ever runs, unlike Unity, which calls
        /// Awake inside AddComponent and OnDestroy when an object is destroyed.
        /// </summary>
        static readonly string[] s_messageNames =
            { "Start", "Update", "FixedUpdate", "LateUpdate", "OnEnable", "OnDisable" };

        internal Action m_start, m_update, m_fixedUpdate, m_lateUpdate, m_onEnable, m_onDisable;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(this, routine);
        }

        internal bool HasLoopMessages
        {
            get { return m_start != null || m_update != null || m_fixedUpdate != null || m_lateUpdate != null; }
        }

        internal void ResolveMessages()
        {
            MethodInfo[] found;
            var type = GetType();
            if (!s_messageCache.TryGetValue(type, out found))
            {
                found = new MethodInfo[s_messageNames.Length];
                for (int i = 0; i < s_messageNames.Length; i++)
                    found[i] = FindMessage(type, s_messageNames[i]);
                s_messageCache[type] = found;
            }
            m_start = Bind(found[0]);
            m_update = Bind(found[1]);
            m_fixedUpdate = Bind(found[2]);
            m_lateUpdate = Bind(found[3]);
            m_onEnable = Bind(found[4]);
            m_onDisable = Bind(found[5]);
        }

        Action Bind(MethodInfo m)
        {
            return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                | BindingFlags.DeclaredOnly;
            for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null && m.ReturnType == typeof(void))
                    return m;
            }
            return null;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_endOfFrame;     // resumes at the end of frame m_frame, else in its coroutine step
        internal int m_frame;           // frame to resume in
        internal bool m_done;

        internal Coroutine()
        {
        }
    }

    // Stand-in for Unity's player loop: the host drives frames with Tick / Run (see the contracts).
    public static class PlayerLoop
    {
        public static float fixedDeltaTime = 0.02f;

        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Action> s_later = new List<Action>();
        static int s_frame;
        static bool s_inTick, s_inEndOfFrame;
        static double s_time, s_realTime, s_fixedTime;

        public static void Tick(float dt)
        {
            s_frame++;
            s_inTick = true;
            s_inEndOfFrame = false;
            try
            {
                Input.BeginFrame();
                float scale = Time.timeScale;
                double scaled = (double)dt * scale;
                s_realTime += dt;
                s_time += scaled;
                Time.time = (float)s_time;
                Time.realtimeSinceStartup = (float)s_realTime;
                Time.unscaledDeltaTime = dt;
                Time.deltaTime = (float)scaled;

                RunLater();
                RunStarts();

                if (scale > 0f)
                {
                    // Fixed steps catch up with all scaled time passed, with no cap, unlike Unity,
                    // where Time.maximumDeltaTime bounds the time one frame may add; for example
                    // Tick(1f) at timeScale 1 runs 50 fixed steps here.
                    while (s_fixedTime + fixedDeltaTime <= s_time + 1e-7)
                    {
                        s_fixedTime += fixedDeltaTime;
                        Time.deltaTime = fixedDeltaTime;
                        foreach (var b in s_behaviours.ToArray())
                        {
                            if (b.m_fixedUpdate != null && Runnable(b))
                                Call(b.m_fixedUpdate);
                        }
                        Call(Physics.Resolve);
                    }
                }
                else
                {
                    s_fixedTime = s_time;
                }
                Time.deltaTime = (float)scaled;

                foreach (var b in s_behaviours.ToArray())
                {
                    if (b.m_update != null && Runnable(b))
                        Call(b.m_update);
                }
                RunCoroutines(false);
                foreach (var b in s_behaviours.ToArray())
                {
                    if (b.m_lateUpdate != null && Runnable(b))
                        Call(b.m_lateUpdate);
                }
                s_inEndOfFrame = true;
                RunCoroutines(true);
            }
            finally
            {
                s_inTick = false;
                s_inEndOfFrame = false;
            }
        }

        public static void Run(float seconds, float dt = 0.02f)
        {
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                Tick(dt);
                elapsed += dt;
            }
        }

        // Runs an action at the start of the next frame (device and store answers come "later").
        internal static void Later(Action action)
        {
            s_later.Add(action);
        }

        static void RunLater()
        {
            var list = s_later;
            s_later = new List<Action>();
            foreach (var a in list)
                Call(a);
        }

        static bool Runnable(MonoBehaviour b)
        {
            return b.m_alive && b.m_started && b.enabled && b.m_gameObject.activeInHierarchy;
        }

        // Starts run until none is left, so objects made by a Start start in the same frame.
        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in s_behaviours.ToArray())
                {
                    if (b.m_started || !b.m_alive || !b.enabled || !b.m_gameObject.activeInHierarchy)
                        continue;
                    b.m_started = true;
                    any = true;
                    if (b.m_start != null)
                        Call(b.m_start);
                }
            }
        }

        internal static void Call(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            if (b.HasLoopMessages)
                s_behaviours.Add(b);
            else
                b.m_started = true;
        }

        internal static void Unregister(MonoBehaviour b)
        {
            s_behaviours.Remove(b);
            StopCoroutines(b);
        }

        internal static void CallEnable(MonoBehaviour b)
        {
            if (b.m_onEnable != null)
                Call(b.m_onEnable);
        }

        internal static void CallDisable(MonoBehaviour b)
        {
            if (b.m_onDisable != null)
                Call(b.m_onDisable);
        }

        // A GameObject's active-in-hierarchy state flipped: OnEnable/OnDisable through its subtree.
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !b.m_alive)
                    continue;
                if (b.enabled)
                {
                    if (active)
                        CallEnable(b);
                    else
                        CallDisable(b);
                }
                if (!active)
                    StopCoroutines(b);
            }
            foreach (var child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.activeSelf && child.m_alive)
                    HierarchyActiveChanged(child.m_gameObject, active);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_alive || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine();
            co.m_owner = owner;
            co.m_routine = routine;
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var co in s_coroutines)
            {
                if (co.m_owner == (object)b)
                    co.m_done = true;
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                co.m_done = true;
                return;
            }
            co.m_endOfFrame = co.m_routine.Current is WaitForEndOfFrame;
            // Every yielded value other than WaitForEndOfFrame, WaitForSeconds or a nested
            // Coroutine among them, resumes on the next frame, unlike Unity, which waits out the
            // time or the nested coroutine.
            co.m_frame = co.m_endOfFrame && s_inTick && !s_inEndOfFrame ? s_frame : s_frame + 1;
        }

        // The coroutines due in this frame's coroutine step (endOfFrame false) or at its end (true).
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (!co.m_done && co.m_endOfFrame == endOfFrame && s_frame >= co.m_frame)
                    Step(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }
    }
}
