using System.Collections;

namespace CouroutineTask
{
    // 任务接口：CoroutineTask 实现 ITask<IEnumerator> 与 ICoroutineTask，ThreadTask 实现 ITask<bool> 与 IThreadTask
    public interface ITask<T>
    {
        T Run();

        void OnFinished();
    }

    public interface ICoroutineTask
    {
        IEnumerator Run();

        void OnFinished();

        void OnCanceled();

        void Pause();

        void Resume();

        void Cancel();
    }

    public interface IThreadTask
    {
        bool Finished { get; }

        bool Run();

        void OnFinished();
    }
}
