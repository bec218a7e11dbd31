// 异步操作结果（广告服务等）
public class Result<T>
{
    /// <summary>
    /// Pairs a status value of any type with an error message.
    /// </summary>
    public T status;
    public string errorMsg;
}
