namespace CouroutineTask
{
    // 任务接口：CoroutineTask 实现 ITask<IEnumerator> 与 ICoroutineTask，ThreadTask 实现 ITask<bool> 与 IThreadTask；调用都走具体类
    public interface ITask<T>
    {
    }

    public interface ICoroutineTask
    {
    }

    public interface IThreadTask
    {
    }
}
