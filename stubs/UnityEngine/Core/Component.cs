// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b && b.m_Awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    if (value && !b.m_EnableCalled) { b.m_EnableCalled = true; Engine.Call(b, Msg.OnEnable); }
                    else if (!value && b.m_EnableCalled) { b.m_EnableCalled = false; Engine.Call(b, Msg.OnDisable); }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_EnableCalled, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var mi = Engine.FindMethod(GetType(), methodName, 0);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)mi.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new object[0], null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Engine.s_Coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, this) && c.m_MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, this)) c.Stop();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // The repeat rate is not checked here, while Unity throws for a rate of zero or less.
            Engine.s_Invokes.Add(new Engine.InvokeEntry { owner = this, name = methodName, time = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke()
        {
            Engine.s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, this));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, this) && e.name == methodName);
        }
    }
}
