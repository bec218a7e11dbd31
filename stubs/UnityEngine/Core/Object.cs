// Stand-in for UnityEngine.Object: names, fake-null, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string m_Name = "";
        [NonSerialized] private int m_Id = Interlocked.Increment(ref s_NextId);

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode() { return m_Id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.m_Id = Interlocked.Increment(ref s_NextId);
            o.name = name + "(Clone)";
            return o;
        }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

        /// <summary>
        /// allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy assets
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child is handled by marking its root, while Unity applies this only to root
            // objects and warns otherwise.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent); }
    }
}
