using System;

// 逻辑失败：Message 为服务器返回的 err（本地化键），Unity 日志为 "NetworkException: <err>"
public class NetworkException : Exception
{
    public NetworkException(string err) : base(err)
    {
    }
}

// 静默失败：GameNetwork 的日志处理忽略此类异常（如放弃挂起的请求）
public class SilentException : Exception
{
    public SilentException(string msg) : base(msg)
    {
    }
}
