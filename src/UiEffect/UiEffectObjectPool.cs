/*
 * Reuses objects of T through a stack: Get pops the object released last, or builds a new one when
 * the stack is empty. The optional callbacks prepare or reset each object on its way out and back
 * in.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    // 栈式对象池：取出时调用 actionOnGet，归还时调用 actionOnRelease
    public class UiEffectObjectPool<T> where T : new()
    {
        private readonly Stack<T> m_Stack = new Stack<T>();
        private readonly UnityAction<T> m_ActionOnGet;
        private readonly UnityAction<T> m_ActionOnRelease;

        public UiEffectObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
        {
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public T Get()
        {
            // With an empty stack a new T is built, so Get works on an empty pool, and the pool
            // has no size limit.
            T element = m_Stack.Count == 0 ? new T() : m_Stack.Pop();
            if (m_ActionOnGet != null)
            {
                m_ActionOnGet(element);
            }
            return element;
        }

        public void Release(T element)
        {
            if (m_ActionOnRelease != null)
            {
                m_ActionOnRelease(element);
            }
            m_Stack.Push(element);
        }
    }
}
