// Stand-in for the Unity player loop: scenes, frames, messages found by name, coroutines,
// invokes, and what loading a scene or prefab would do (serialized references filled with blank
// children). The host (example/) registers the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Coroutine> s_endOfFrame = new List<Coroutine>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static int s_pendingScene = -1;

        /// <summary>Seconds per frame that Frame() advances.</summary>
        public static float frameTime = 0.04f;
        /// <summary>When false an exception in a script is printed and the frame goes on, as in the player.</summary>
        public static bool throwExceptions = true;
        public static int activeScene = -1;

        class Invocation { public MonoBehaviour owner; public string method; public Action action; public float time, repeat; }

        public static void RegisterScene(string name, Action build) { s_scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        internal static int SceneIndex(string name) { return s_scenes.FindIndex(s => s.Key == name); }

        internal static void RequestScene(int index) { s_pendingScene = index; }

        /// <summary>Destroys every object, forgets the scenes and restarts the clock (tests start from here).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_roots.ToArray()) Object.DestroyImmediate(go);
            s_roots.Clear(); s_behaviours.Clear(); s_scenes.Clear(); s_invokes.Clear(); s_endOfFrame.Clear(); s_toDestroy.Clear();
            s_pendingScene = -1; activeScene = -1;
            Time.Reset();
        }

        /// <summary>Every root object, the scene's and those kept with DontDestroyOnLoad.</summary>
        public static IEnumerable<GameObject> Roots() { return s_roots.ToArray(); }

        internal static IEnumerable<GameObject> AllObjects()
        {
            Stack<Transform> stack = new Stack<Transform>(s_roots.Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        internal static IEnumerable<Component> Components() { return AllObjects().SelectMany(g => g.m_components.ToArray()); }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
            return c;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static bool IsSceneType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract; }

        /// <summary>Stands for the scene or prefab data: a null serialized reference to an object or
        /// component gets a new child named after the field carrying it; an array gets ten.</summary>
        internal static void FillFields(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                object v = f.GetValue(c);
                if (v is Object ? (Object)v : v != null) continue;
                Type t = f.FieldType;
                if (IsSceneType(t)) f.SetValue(c, Blank(c.transform, f.Name, t));
                else if (t.IsArray && IsSceneType(t.GetElementType()))
                {
                    Array arr = Array.CreateInstance(t.GetElementType(), 10);
                    // The children are named after the field plus their index, field0 to field9.
                    // In Unity an unassigned reference simply stays null.
                    for (int i = 0; i < 10; i++) arr.SetValue(Blank(c.transform, f.Name + i, t.GetElementType()), i);
                    f.SetValue(c, arr);
                }
            }
        }

        static object Blank(Transform parent, string name, Type type)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            return go.AddComponent(type);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !go.activeInHierarchy) continue;
                mb.AwakeIfNeeded();
                if (mb.enabled && go.activeInHierarchy) mb.DoEnable();
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour) ((MonoBehaviour)c).DoDisable();
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            s_methods[key] = found;
            return found;
        }

        internal static Action Bind(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            return m == null ? null : (Action)m.CreateDelegate(typeof(Action), mb);
        }

        /// <summary>Calls a message by name, private ones too; returns what it returned.</summary>
        public static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            if (m == null && args.Length == 1) { m = Find(mb.GetType(), name, 0); args = new object[0]; }
            return m == null ? null : Run(() => m.Invoke(mb, args));
        }

        static object Run(Func<object> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                if (throwExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
                Console.Error.WriteLine(e);
                return null;
            }
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Find(mb.GetType(), name, hasValue ? 1 : 0) ?? (hasValue ? Find(mb.GetType(), name, 0) : null);
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
                Run(() => m.Invoke(mb, args));
            }
            if (!received) Console.Error.WriteLine("SendMessage " + name + " has no receiver on " + go.name);
        }

        internal static void Step(Coroutine co)
        {
            if (co.done) return;
            if (co.waitFor is Coroutine && !((Coroutine)co.waitFor).done) return;
            bool more = (bool)Run(() => co.routine.MoveNext());
            if (!more) { co.done = true; co.owner.m_coroutines.Remove(co); return; }
            co.waitFor = co.routine.Current;
            if (co.waitFor is WaitForEndOfFrame) s_endOfFrame.Add(co);
        }

        internal static void DestroyLater(Object obj) { if (!s_toDestroy.Contains(obj)) s_toDestroy.Add(obj); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        /// <summary>Runs an action of a stand-in (a network or SDK answer) after the given delay.</summary>
        internal static void Later(Action action, float delay = 0f)
        {
            s_invokes.Add(new Invocation { action = action, time = Time.time + delay, repeat = -1f });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => i.owner == (object)owner && i.method == method);
        }

        /// <summary>Instantiate: copies the object and its children, copies the serialized fields
        /// and points references inside the copy at the copied objects.</summary>
        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<Component> pairs = new List<Component>();
            GameObject copy = CloneTree(src, null, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (Component from in pairs)
            {
                Component to = (Component)map[from];
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            }
            if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_activeSelf = src.m_activeSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            if (parent != null) { s_roots.Remove(dst); dst.transform.m_parent = parent; parent.m_children.Add(dst.transform); }
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localScale = src.transform.localScale;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component n = Attach(dst, c.GetType());
                if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                map[c] = n;
                pairs.Add(c);
            }
            foreach (Transform child in src.transform.m_children) CloneTree(child.gameObject, dst.transform, map, pairs);
            return dst;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value != null && map.TryGetValue(value, out mapped)) return mapped;
            Array arr = value as Array;
            if (arr == null) return value;
            Array copy = (Array)arr.Clone();
            for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
            return copy;
        }

        static bool Live(MonoBehaviour mb) { return !mb.m_destroyed && mb.enabled && mb.m_gameObject.activeInHierarchy; }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, invokes, coroutines, OnGUI, end of
        /// frame, then a requested scene load.</summary>
        public static void Frame()
        {
            Time.Advance(frameTime);
            Input.BeginFrame();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            MonoBehaviour[] all = s_behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (!mb.m_started && mb.m_awoken && Live(mb)) { mb.m_started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in all)
                if (mb.m_fixedUpdate != null && mb.m_started && Live(mb)) Run(() => { mb.m_fixedUpdate(); return null; });
            foreach (MonoBehaviour mb in all)
                if (mb.m_update != null && mb.m_started && Live(mb)) Run(() => { mb.m_update(); return null; });
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (inv.time > Time.time + 1e-4f || !s_invokes.Contains(inv)) continue;
                if (inv.owner != null && inv.owner.m_destroyed) { s_invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else s_invokes.Remove(inv);
                if (inv.action != null) Run(() => { inv.action(); return null; }); else Call(inv.owner, inv.method);
            }
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                foreach (Coroutine co in mb.m_coroutines.ToArray())
                    if (!(co.waitFor is WaitForEndOfFrame) && co.frame != Time.frameCount) Step(co);
            foreach (MonoBehaviour mb in all)
                if (mb.m_onGUI != null && mb.m_started && Live(mb)) Run(() => { mb.m_onGUI(); return null; });
            Coroutine[] eof = s_endOfFrame.ToArray();
            s_endOfFrame.Clear();
            foreach (Coroutine co in eof) { co.waitFor = null; Step(co); }
            Object[] doomed = s_toDestroy.ToArray();
            s_toDestroy.Clear();
            foreach (Object obj in doomed) Object.DestroyImmediate(obj);
            Input.EndFrame();
            if (s_pendingScene >= 0) LoadNow();
            // Unity writes PlayerPrefs only on Save or when quitting. Here any change reaches the
            // file by the end of the frame it was made in.
            PlayerPrefs.Save();
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += frameTime) Frame();
        }

        static void LoadNow()
        {
            int index = s_pendingScene;
            s_pendingScene = -1;
            foreach (GameObject go in s_roots.ToArray()) if (!go.m_keep) Object.DestroyImmediate(go);
            activeScene = index;
            // An index with no registered scene throws here, where Unity logs an error and loads
            // nothing.
            s_scenes[index].Value();
        }
    }
}
