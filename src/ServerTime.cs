/*
 * ProtocolInit stores server time minus local time, and Now adds that offset to the local clock
 * through the shared instance. For example, server 10:05 against local 10:00 puts Now five minutes
 * ahead.
 */
using System;

// 服务器时间：每次成功回复时记下服务器与本机的时差
public class ServerTime
{
    private TimeSpan offset = TimeSpan.Zero;

    public void ProtocolInit(long serverMs)
    {
        // 平台服务器的回复可能没有 time
        if (serverMs <= 0)
        {
            return;
        }
        offset = DateTimeOffset.FromUnixTimeMilliseconds(serverMs).LocalDateTime - DateTime.Now;
    }

    public static DateTime Now
    {
        get { return DateTime.Now + Single<ServerTime>.Instance.offset; }
    }
}
