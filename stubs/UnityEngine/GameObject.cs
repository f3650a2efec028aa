// Stand-in for Unity's GameObject and Transform: a hierarchy with activation, components and
// messages. A component that an object lacks is added on GetComponent, as the missing prefab would
// have carried it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject and Transform. Each object keeps a list of components whose
    /// first entry is its own Transform, and objects without a parent are listed in Engine's roots.
    /// Activation, adding components and destruction go through Engine, so MonoBehaviour callbacks
    /// fire in the same places they would in Unity.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_keep;
        readonly Transform m_transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_transform = new Transform { m_gameObject = this };
            m_components.Add(m_transform);
            if (!isAsset) Engine.s_roots.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                Transform t = m_transform;
                for (; t.m_parent != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return t.m_gameObject.m_activeSelf && !t.m_gameObject.m_isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Engine.Attach(this, type);
            Engine.FillFields(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                mb.AwakeIfNeeded();
                if (mb.enabled && activeInHierarchy) mb.DoEnable();
            }
            return c;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = m_components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public T GetComponent<T>()
        {
            T found;
            // A component the object lacks is created and returned here, unlike Unity, which
            // returns null. An abstract type still gives null.
            if (TryGetComponent(out found) || typeof(T).IsAbstract) return found;
            return (T)(object)AddComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            Component c = m_components.FirstOrDefault(x => x.GetType().Name == type);
            if (c != null) return c;
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type)).FirstOrDefault(x => x != null);
            return t == null ? null : AddComponent(t);
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponentsInChildren<T>().FirstOrDefault();
            return found != null ? found : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            if (!go.m_activeSelf) return;
            list.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, list);
        }

        public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true); }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject Find(string name)
        {
            return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal override void OnDestroyed()
        {
            if (m_destroyed) return;
            if (activeInHierarchy) Engine.Deactivate(this);
            foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.OnDestroyed();
            foreach (Component c in m_components.ToArray()) if (!(c is Transform)) c.OnDestroyed();
            m_destroyed = true;
            m_transform.m_destroyed = true;
            if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
            Engine.s_roots.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Positions only add up along the parents: neither parent rotation nor localScale is
            // applied, unlike Unity.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public Transform FindChild(string n) { return Find(n); }
        /// <summary>
        /// Only direct children are matched by name. Unlike Unity, a path with slashes is not
        /// followed.
        /// </summary>
        public Transform Find(string n) { return m_children.FirstOrDefault(c => c.name == n); }
        public void SetAsLastSibling()
        {
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Add(this);
        }

        /// <summary>Re-parenting keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent == value) return;
                GameObject go = gameObject;
                bool was = go.activeInHierarchy;
                Vector3 world = position;
                if (m_parent != null) m_parent.m_children.Remove(this); else Engine.s_roots.Remove(go);
                m_parent = value;
                if (value != null) value.m_children.Add(this); else if (!go.m_isAsset) Engine.s_roots.Add(go);
                position = world;
                Engine.ActivationChanged(go, was);
            }
        }
    }
}
