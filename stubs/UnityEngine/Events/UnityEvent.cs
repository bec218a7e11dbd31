// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): runtime listeners, and the persistent ones a prefab joins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();
        // 预制体里连上的监听：目标、公开方法名、可选的固定参数；先于代码加的监听调用，RemoveAllListeners 不动它们
        internal readonly List<KeyValuePair<Object, string[]>> m_Persistent = new List<KeyValuePair<Object, string[]>>();

        internal void AddPersistent(Object target, string method, string arg)
        {
            m_Persistent.Add(new KeyValuePair<Object, string[]>(target, new[] { method, arg }));
        }

        // 固定参数转成方法的参数类型；没有固定参数时，一个参数的方法收事件的值
        protected void InvokePersistent(object value, bool hasValue)
        {
            foreach (var p in m_Persistent.ToArray())
            {
                if (p.Key == null) continue;
                string arg = p.Value[1];
                foreach (var m in p.Key.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var ps = m.GetParameters();
                    // A method is chosen by name and argument count alone, taking the first public
                    // instance match; Unity also matches the argument type stored with the
                    // persistent call.
                    if (m.Name != p.Value[0] || ps.Length != (arg != null || hasValue ? 1 : 0)) continue;
                    var args = ps.Length == 0 ? new object[0]
                        : new[] { arg != null ? Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) : value };
                    m.Invoke(p.Key, BindingFlags.DoNotWrapExceptions, null, args, null);
                    break;
                }
            }
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }

        // 调用期间增删监听不影响本次调用
        protected Delegate[] Snapshot()
        {
            return m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
