// Stand-in for Unity's Application, Debug, Time, Screen, SystemInfo, LayerMask, JsonUtility and their enums.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform { OSXEditor = 0, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_DataPath = "";
        public static event LogCallback logMessageReceived;

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath { get { return s_DataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Only logs the URL, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineDriver.QuitRequested = true; }

        internal static void ClearLogHandlers() { logMessageReceived = null; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            if (Engine.IsMainThread) Engine.Guard(() => h(condition, stackTrace, type));
            else Engine.Post(() => logMessageReceived?.Invoke(condition, stackTrace, type));
        }
    }

    // 输出到标准输出并触发 Application.logMessageReceived
    public class Debug
    {
        [ThreadStatic] static bool t_InLog;

        static void Write(string text, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            Console.WriteLine(prefix + text);
            if (t_InLog) return;
            t_InLog = true;
            try { Application.RaiseLog(text, stackTrace, type); }
            finally { t_InLog = false; }
        }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(Str(message), "", LogType.Log); }
        public static void LogWarning(object message) { Write(Str(message), "", LogType.Warning); }
        public static void LogError(object message) { Write(Str(message), "", LogType.Error); }
        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)Engine.s_Clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // deltaTime is not capped here, while Unity clamps it to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 size, unlike Unity, which reports the real screen or window.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public class SystemInfo
    {
        // 按机器名和数据目录算出的稳定标识：同一数据目录每次相同
        public static string deviceUniqueIdentifier
        {
            get
            {
                var h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Application.persistentDataPath));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                // Only built-in layer names are known, so a layer added in project settings gives
                // -1 here but its index in Unity.
                default: return -1;
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Public properties are filled too, while Unity's JsonUtility fills only serializable
        /// fields and ignores properties.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
