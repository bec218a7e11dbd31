/*
 * Runs a ThreadTask's Run on a .NET thread-pool thread and starts a coroutine that polls Finished
 * each frame, so that OnFinished is called on the Unity main thread. Init must be called first.
 */
using System.Threading;
using System.Collections;
using UnityEngine;

namespace CouroutineTask
{
    class ThreadPool
    {
        private static MonoBehaviour s_Behaviour;

        internal static void Init(MonoBehaviour behaviour)
        {
            s_Behaviour = behaviour;
        }

        internal static void AddTask(ThreadTask task)
        {
            if (!task.Finished)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(task.InternalRun);
                s_Behaviour.StartCoroutine(CallbackInMainThread(task));
            }
            else
            {
                // A task can be queued only while it is unfinished.
                throw new System.Exception("Task has been finished !");
            }
        }

        static IEnumerator CallbackInMainThread(ThreadTask task)
        {
            while (!task.Finished)
            {
                yield return null;
            }

            task.OnFinished();
        }
    }
}
