// Stand-in for the native (Java) bridge: the launch URL comes from GAME_LAUNCH_URL (sync or by callback); other calls answer "".
using System;

public static class NativeBridge
{
    public static string SyncCall(string clazz, string method)
    {
        if (clazz == "IntentServiceNative" && method == "GetUrl")
        {
            return Environment.GetEnvironmentVariable("GAME_LAUNCH_URL") ?? "";
        }
        return "";
    }

    public static void InvokeCall(string clazz, string method, string arg, Action<string> callback)
    {
        callback?.Invoke(SyncCall(clazz, method));
    }
}
