/*
 * Base class for a coroutine job whose Run enumerator is stepped by hand in InternalRun, so steps
 * can be held while the task is paused and skipped when it is cancelled. Pause and Resume only
 * switch between Running and Paused, and Cancel only sets a flag that the loop reads before each
 * step. Exactly one of OnFinished or OnCanceled is called when the loop ends.
 */
using System.Collections;
using UnityEngine;

namespace CouroutineTask
{
    public abstract class CoroutineTask : ICoroutineTask, ITask<IEnumerator>
    {
        public enum Status
        {
            Waiting,
            Running,
            Paused,
            Finished,
            Cancelled,
        }

        protected Status m_Status;
        protected delegate IEnumerator CoroutineAble();
        protected CoroutineAble m_Method;
        protected bool m_NeedCanceled;
        protected bool m_LocalRes;

        public Status CurStatus { get => m_Status; internal set => m_Status = value; }

        public CoroutineTask()
        {
            m_Method = Run;
            m_Status = Status.Waiting;
            m_NeedCanceled = false;
        }

        public abstract void OnFinished();

        public abstract void OnCanceled();

        public abstract IEnumerator Run();

        public virtual void Pause()
        {
            if (m_Status == Status.Running)
                m_Status = Status.Paused;
        }

        public virtual void Resume()
        {
            if (m_Status == Status.Paused)
                m_Status = Status.Running;
        }

        public virtual void Cancel()
        {
            // Takes effect only when InternalRun reaches its loop, so a task still waiting in the
            // queue is cancelled one frame after it starts.
            m_NeedCanceled = true;
        }

        internal IEnumerator InternalRun()
        {
            m_Status = Status.Running;

            // To make OnCancel called after pause if the runned task is canceled.
            yield return null;

            // Run is first called here, one frame after the task starts.
            var task = m_Method();
            bool isNormalEnded = true;
            while (m_Status == Status.Running || m_Status == Status.Paused)
            {
                // Checking the flag before the pause test means a paused task is still cancelled
                // on its next frame.
                if (m_NeedCanceled)
                {
                    isNormalEnded = false;
                    m_Status = Status.Cancelled;
                    break;
                }

                if (m_Status == Status.Paused)
                {
                    yield return null;
                }
                else if (task != null && task.MoveNext())
                {
                    yield return task.Current;
                }
                else
                {
                    // A null enumerator, or one with no steps left, ends the task normally.
                    m_Status = Status.Finished;
                }
            }

            if (isNormalEnded)
                OnFinished();
            else
                OnCanceled();
        }
    }
}
