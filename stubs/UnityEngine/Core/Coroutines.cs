// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Unity 的 CustomYieldInstruction 本身就是 IEnumerator：MoveNext 返回 keepWaiting
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_Done;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_Done; } }

        // 完成后再加的处理函数立即调用（与 Unity 相同）
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        // 任意线程可调：在帧循环里标记完成并触发 completed
        readonly int m_Session = Engine.s_Session;
        internal void Complete() { if (m_Session == Engine.s_Session) Engine.Post(CompleteNow); }

        internal void CompleteNow()
        {
            if (m_Done) return;
            m_Done = true;
            var c = m_Completed;
            m_Completed = null;
            if (c != null) Engine.Guard(() => c(this));
        }
    }

    internal enum WaitKind { Frame, Seconds, EndOfFrame, Coroutine, Async }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Finished;
        internal WaitKind m_Kind;
        internal int m_ResumeFrame;
        float m_ResumeTime;
        object m_Wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(root);
        }

        internal bool Ready()
        {
            if (m_Owner == null || !m_Owner.gameObject.activeInHierarchy) { Stop(); return false; }
            if (Time.frameCount < m_ResumeFrame) return false;
            switch (m_Kind)
            {
                case WaitKind.Seconds: return Time.time >= m_ResumeTime;
                case WaitKind.EndOfFrame: return false;
                case WaitKind.Coroutine: return ((Coroutine)m_Wait).m_Finished;
                case WaitKind.Async: return ((AsyncOperation)m_Wait).isDone;
                default: return true;
            }
        }

        internal void Stop()
        {
            m_Finished = true;
            Engine.s_Coroutines.Remove(this);
        }

        internal void Advance()
        {
            while (true)
            {
                var e = m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish();
                    return;
                }
                if (m_Finished) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Finish(); return; }
                    continue;
                }
                var cur = e.Current;
                if (cur is IEnumerator nested) { m_Stack.Push(nested); continue; }
                SetWait(cur);
                return;
            }
        }

        void SetWait(object cur)
        {
            m_Wait = cur;
            m_ResumeFrame = Time.frameCount + 1;
            m_Kind = WaitKind.Frame;
            if (cur is WaitForSeconds ws) { m_Kind = WaitKind.Seconds; m_ResumeTime = Time.time + ws.m_Seconds; }
            else if (cur is WaitForEndOfFrame) { m_Kind = WaitKind.EndOfFrame; m_ResumeFrame = Engine.s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
            else if (cur is AsyncOperation) m_Kind = WaitKind.Async;
            else if (cur is Coroutine c && !c.m_Finished) { m_Kind = WaitKind.Coroutine; m_ResumeFrame = 0; c.m_Waiters.Add(this); }
        }

        // 子协程结束时，等它的父协程在同一帧继续
        void Finish()
        {
            Stop();
            foreach (var w in m_Waiters.ToArray())
                if (!w.m_Finished && ReferenceEquals(w.m_Wait, this) && w.m_Owner != null) w.Advance();
            m_Waiters.Clear();
        }
    }
}
