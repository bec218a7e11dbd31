/*
 * Runs queued CoroutineTask jobs on the MonoBehaviour given to Init, using at most four worker
 * coroutines that each drain the shared waiting queue one task at a time. Init must run before
 * AddTask, because it creates the queue and the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CouroutineTask
{
    internal static class CoroutinePool
    {
        public const int MaxCoroutines = 4;

        private static MonoBehaviour s_Behaviour;
        private static Queue<CoroutineTask> s_WaitingQueue;
        private static Dictionary<CoroutineTask, bool> s_RunningDic;
        private static int s_InUseCoroutines;

        internal static void Init(MonoBehaviour behaviour)
        {
            s_Behaviour = behaviour;
            s_WaitingQueue = new Queue<CoroutineTask>();
            s_RunningDic = new Dictionary<CoroutineTask, bool>(MaxCoroutines);
        }

        internal static void AddTask(CoroutineTask task)
        {
            s_WaitingQueue.Enqueue(task);

            // A new worker starts only when fewer than four are active; otherwise the task waits
            // in the queue until a running worker dequeues it.
            if (s_InUseCoroutines < MaxCoroutines)
            {
                ++ s_InUseCoroutines;
                s_Behaviour.StartCoroutine(MainCoroutine());
            }
        }

        static IEnumerator MainCoroutine()
        {
            CoroutineTask task;
            while (s_WaitingQueue.Count > 0)
            {
                task = s_WaitingQueue.Dequeue();
                s_RunningDic[task] = true;

                // Convert "task.Run" to an IEnumerator object.
                // To make it possible to pause and cancel task effectively.
                yield return s_Behaviour.StartCoroutine(task.InternalRun());
                // Reached only after the task's own coroutine has ended, whether finished or
                // cancelled, so the dictionary holds just the tasks that are running now.
                s_RunningDic.Remove(task);
            }

            // The worker leaves once the queue is empty, freeing its slot; the guard keeps the
            // count from dropping below zero.
            if (s_InUseCoroutines > 0)
            {
                --s_InUseCoroutines;
            }
        }
    }
}
