/*
 * Hands out and takes back List<T> instances from a single static pool per element type T, shared
 * by all callers.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    public static class UiEffectListPool<T>
    {
        /// <summary>
        /// The second argument is an action that clears a list; the first is left null.
        /// </summary>
        private static readonly UiEffectObjectPool<List<T>> s_ListPool = new UiEffectObjectPool<List<T>>(null, (l) => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }
}
