// Stand-in for the Unity engine's object model (Object, Component, Behaviour, MonoBehaviour).
// Written from the game's calls and DESIGN.md; it behaves like Unity where the game relies on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. A behaviour is awoken once, and Awake also binds its Update,
    /// FixedUpdate and OnGUI. OnEnable and OnDisable calls are paired through m_enabledCalled.
    /// Destroying a behaviour disables it first and calls OnDestroy only if Awake ran, and a
    /// destroyed object compares equal to null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_destroyed;
        string m_name = string.Empty;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>An object or component goes at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject || obj is Component) Engine.DestroyLater(obj); else DestroyImmediate(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.OnDestroyed(); }
        internal virtual void OnDestroyed() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Components().OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_gameObject.TryGetComponent(out component); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }

        internal override void OnDestroyed()
        {
            if (m_destroyed) return;
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null)
            {
                mb.DoDisable();
                if (mb.m_awoken) Engine.Call(mb, "OnDestroy");
            }
            m_destroyed = true;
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
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || !gameObject.activeInHierarchy) return;
                if (value) { mb.AwakeIfNeeded(); mb.DoEnable(); } else mb.DoDisable();
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal bool done;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enabledCalled, m_started;
        internal Action m_update, m_fixedUpdate, m_onGUI;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        internal void AwakeIfNeeded()
        {
            if (m_awoken) return;
            m_awoken = true;
            m_update = Engine.Bind(this, "Update");
            m_fixedUpdate = Engine.Bind(this, "FixedUpdate");
            m_onGUI = Engine.Bind(this, "OnGUI");
            Engine.Call(this, "Awake");
        }
        internal void DoEnable()
        {
            if (m_enabledCalled || m_destroyed) return;
            m_enabledCalled = true;
            Engine.Call(this, "OnEnable");
        }
        internal void DoDisable()
        {
            if (!m_enabledCalled) return;
            m_enabledCalled = false;
            // Unlike Unity, disabling a behaviour here stops every coroutine it started. In Unity,
            // coroutines keep running until the object is deactivated or destroyed.
            StopAllCoroutines();
            Engine.Call(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { routine = routine, owner = this, frame = Time.frameCount };
            m_coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName, value));
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines) co.done = true;
            m_coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }
}
