/*
 * Base class for work done on a pool thread; InternalRun sets Finished once Run returns, and the
 * main-thread poller then calls OnFinished.
 */
namespace CouroutineTask
{
    public abstract class ThreadTask : ITask<bool>, IThreadTask
    {
        protected volatile bool m_Finished;              // To signal another thread, use "volatile" variable.

        public bool Finished => m_Finished;

        public ThreadTask()
        {
            m_Finished = false;
        }

        public abstract void OnFinished();

        public abstract bool Run();

        internal void InternalRun(object state)
        {
            Run();
            // If Run throws, this line is skipped and Finished stays false.
            m_Finished = true;
        }
    }
}
