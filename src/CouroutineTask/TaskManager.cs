/*
 * Entry point that hands tasks to the two static pools; constructing it initialises both pools
 * with the given MonoBehaviour, so it must be created before any task runs.
 */
using UnityEngine;

namespace CouroutineTask
{
    public class TaskManager
    {
        public TaskManager(MonoBehaviour behaviour)
        {
            CoroutinePool.Init(behaviour);
            ThreadPool.Init(behaviour);
        }

        public void RunTask(CoroutineTask task)
        {
            CoroutineTask(task);
        }

        public void RunTask(ThreadTask task)
        {
            ThreadTask(task);
        }

        public void RunTask(ICoroutineTask task)
        {
            // The as cast yields null for an implementation that is not a CoroutineTask, and that
            // null is passed on to the pool.
            CoroutineTask(task as CoroutineTask);
        }

        public void RunTask(IThreadTask task)
        {
            ThreadTask(task as ThreadTask);
        }

        static void CoroutineTask(CoroutineTask task)
        {
            CoroutinePool.AddTask(task);
        }

        static void ThreadTask(ThreadTask task)
        {
            ThreadPool.AddTask(task);
        }
    }
}
