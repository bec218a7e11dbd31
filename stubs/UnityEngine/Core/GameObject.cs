// Stand-in for UnityEngine.GameObject: components, active state, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_Active = true;
        [NonSerialized] internal bool m_DontDestroy;
        [NonSerialized] internal bool m_IsPrefab;
        [NonSerialized] private readonly Transform m_Transform;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, unlike Unity, where a plain Transform is
            // used unless a UI RectTransform is needed.
            m_Transform = new RectTransform();
            Attach(m_Transform);
            Engine.s_All.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        // 预制体模板（Resources 里的空白预制体）不在场景中：activeSelf 可为 true，但永不 activeInHierarchy
        internal bool ActiveChain
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_Active) return false;
                return true;
            }
        }

        public bool activeInHierarchy { get { return !destroyed && ActiveChain && !m_Transform.root.gameObject.m_IsPrefab; } }

        public void SetActive(bool value)
        {
            if (m_Active == value || destroyed) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour b) Engine.s_Behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name);
                return null;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy) Engine.WakeAndEnable(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !ActiveChain) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var t in m_Transform.m_Children)
            {
                var r = t.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) return;
            foreach (var c in m_Components)
                if (c is T t) list.Add(t);
            foreach (var t in m_Transform.m_Children) t.gameObject.Collect(list, includeInactive);
        }

        // 名字里带 "/" 时按路径匹配（以 "/" 开头则从根开始）
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.s_All.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
            }
            return null;
        }
    }
}
