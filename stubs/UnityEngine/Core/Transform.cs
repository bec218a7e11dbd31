// Stand-in for UnityEngine.Transform and RectTransform: hierarchy plus stored positions (world = parent + local, plainly).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;
        private Vector3 m_LocalEuler;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            // World position is the parent's position plus the local one, ignoring the parent's
            // rotation and scale. World Euler angles are likewise plain sums, unlike Unity's full
            // hierarchical transforms.
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return m_Parent == null ? m_LocalEuler : m_Parent.eulerAngles + m_LocalEuler; }
            set { m_LocalEuler = m_Parent == null ? value : value - m_Parent.eulerAngles; }
        }

        public Quaternion localRotation { get { return Quaternion.Euler(m_LocalEuler); } set { m_LocalEuler = value.eulerAngles; } }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, we = eulerAngles;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays) { position = wp; eulerAngles = we; }
            Engine.ActiveChanged(go, was);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    // 每个 GameObject 的 transform 都是 RectTransform，GetComponent<RectTransform>() 总能取到
    public sealed class RectTransform : Transform
    {
        private Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }
}
