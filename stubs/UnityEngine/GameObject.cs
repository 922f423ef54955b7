// Stand-in for UnityEngine.GameObject, Component and Behaviour (Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject keeps its components in attach order and uses its first RectTransform as its
    /// transform. That transform's parent and child links drive activeInHierarchy, the depth-first
    /// child searches (which skip inactive subtrees unless asked) and the live check behind Find.
    /// The public constructor registers the object through EngineHost.AddRoot before adding the
    /// requested components.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal RectTransform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_asset;
        [NonSerialized] public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every new object gets a RectTransform here, whereas Unity gives a plain Transform
            // unless a RectTransform is requested.
            Attach(typeof(RectTransform));
            EngineHost.AddRoot(this);
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);

        internal GameObject Top => m_transform.m_parent == null ? this : m_transform.m_parent.m_gameObject.Top;
        internal bool IsLive => !m_destroyed && activeInHierarchy && !Top.m_asset;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            EngineHost.Refresh(this);
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is RectTransform rt && m_transform == null) m_transform = rt;
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = Attach(componentType);
            EngineHost.Added(this, new List<Component> { c });
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_components) if (c is T t) list.Add(t);
            foreach (var child in go.m_transform.m_children) Collect(child.m_gameObject, includeInactive, list);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.SceneObjects()) if (go.IsLive && go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        [NonSerialized] internal bool m_awoken, m_enabledSent, m_started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.RefreshComponent(this);
            }
        }

    }
}
