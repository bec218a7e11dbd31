using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game as the player runs it: engine started on a data folder, GameMain created, driven frame by frame.
// The servers stand-in is started once per test run when its platform port is not answering, and killed at exit.
public sealed class GameRun : IDisposable
{
    public const int PlatformPort = 18080;
    public static readonly string RepoRoot = FindRepoRoot();
    static Process server;

    public string DataPath { get; }
    public readonly List<string> Exceptions = new List<string>();   // exceptions ("<Type>: <message>") and errors as logged
    readonly List<string> traces = new List<string>();

    // dataPath null: a fresh temp folder; pass an earlier run's DataPath to start again on the same PlayerPrefs
    public GameRun(string dataPath = null)
    {
        EnsureServer();
        ResetGameStatics();
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
        if (dataPath == null)
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(DataPath, true); } catch (Exception) { } };
        EngineDriver.Start(DataPath);
        Application.logMessageReceived += OnLog;
        new GameObject("GameMain").AddComponent<GameMain>();
    }

    public UIEngine UI => StuffObject<UIEngine>.Stuff;
    public Page Top => UI.Top;

    public bool RunUntil(Func<bool> condition, float timeoutSeconds = 30) => EngineDriver.RunUntil(condition, timeoutSeconds);

    // one command through the game's own NetworkManager, run until its reply is in (its cache updates GameInfo)
    public System.Threading.Tasks.Task Request(int cmd, Dictionary<string, string> form = null)
    {
        var t = NetworkManager.Stuff.RequestMustSuccessAsync(cmd, form ?? new Dictionary<string, string>());
        Assert.True(RunUntil(() => t.IsCompleted));
        return t;
    }

    // a new guest logs in and creates a role named after the prefix; the name is returned
    public string CreateGuestRole(string prefix)
    {
        WaitForPage<LoginPage>();
        Click("LoginPage/loginButtonGroup/btnGusetLogin");
        WaitForPage<RoleCreatPage>();
        string name = prefix + new System.Random().Next(100000, 999999);
        Type("RoleCreatPage/namInput", name);
        Click("RoleCreatPage/btnContinue");
        return name;
    }

    // a new role's guide as the player taps it: talk, the store button, talk on the store, then the exchange guide, the store and the day's announcements closed
    public void TapThroughGuide()
    {
        for (int step = 0; step < 3; step++)
        {
            Assert.True(RunUntil(() => Top is GuidePage && GameInfo.Stuff.roleData.step == step));
            Click("GuidePage/btnTocher");
        }
        WaitForPage<ExchengeGuidePage>();
        Click("ExchengeGuidePage/btnClose");
        WaitForPage<StorePage>();
        Click("StorePage/btnClose");
        WaitForPage<AnnounceBoardPage>();
        Click("AnnounceBoardPage/btnClose");
    }

    public void Wait(float seconds)
    {
        var end = Time.realtimeSinceStartup + seconds;
        EngineDriver.RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 5);
    }

    // runs until a page of type T is on top, then two more frames so its Start has run; fails with the top page and the logged exceptions
    public T WaitForPage<T>(float timeoutSeconds = 30) where T : Page
    {
        if (!RunUntil(() => Top is T, timeoutSeconds))
            throw new Exception("timed out waiting for " + typeof(T).Name + "; top is " + (Top == null ? "none" : Top.name)
                + "; exceptions:\n" + string.Join("\n", traces));
        EngineDriver.Step(1f / 60f);
        EngineDriver.Step(1f / 60f);
        return (T)Top;
    }

    // path from a direct child of UIRoot down, e.g. "LoginPage/loginButtonGroup/btnGusetLogin" (an active first element wins)
    public GameObject Find(string path)
    {
        var root = GameObject.Find("UIRoot") ?? throw new Exception("no UIRoot");
        string[] p = path.Split(new[] { '/' }, 2);
        Transform first = null;
        foreach (Transform t in root.transform)
            if (t.name == p[0] && (first == null || (!first.gameObject.activeSelf && t.gameObject.activeSelf))) first = t;
        var found = first == null ? null : p.Length == 1 ? first : first.Find(p[1]);
        return found == null ? throw new Exception("not found: " + path) : found.gameObject;
    }

    public T Get<T>(string path) where T : Component
        => Find(path).GetComponent<T>() ?? throw new Exception("no " + typeof(T).Name + " on " + path);

    public string Text(string path) => Get<Text>(path).text;

    public void Click(string path)
    {
        var b = Get<Button>(path);
        // as a player, waits a while for the control to show (the login buttons wait for the remote config) on the top page or a floating
        var page = Find(path.Split('/')[0]).GetComponent<Page>();
        if (!RunUntil(() => b.gameObject.activeInHierarchy && b.interactable && (page == null || page == Top), 10)) throw new Exception(path + " is not clickable");
        b.onClick.Invoke();
        EngineDriver.Step(1f / 60f);
    }

    public void Type(string path, string text)
    {
        var f = Get<InputField>(path);
        f.text = text;
        f.onEndEdit.Invoke(text);
        EngineDriver.Step(1f / 60f);
    }

    bool shut;

    public void Shutdown()
    {
        if (shut) return;
        shut = true;
        EngineDriver.Shutdown();
        ResetGameStatics();
    }

    public void Dispose() => Shutdown();

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Exception && type != LogType.Error) return;
        Exceptions.Add(condition);
        traces.Add(condition + "\n" + stackTrace);
    }

    // A new run is a new player process: the game's static fields (Localization, manifest cache, entrace, login
    // servers, singletons...) go back to their initial values. Types holding static readonly fields are left alone.
    public static void ResetGameStatics()
    {
        var types = new HashSet<Type>();
        foreach (var t in typeof(GameMain).Assembly.GetTypes())
            for (var k = t; k != null && k.Assembly == typeof(GameMain).Assembly; k = k.BaseType)
                if (!k.ContainsGenericParameters) types.Add(k);
        const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var t in types)
        {
            var fields = t.GetFields(flags).Where(f => !f.IsLiteral).ToArray();
            if (fields.Length == 0 || fields.Any(f => f.IsInitOnly)) continue;
            foreach (var f in fields) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer == null) continue;
            // ConstructorInfo.Invoke cannot run a type initializer again; a one-call method can
            var rerun = new DynamicMethod("cctor", null, System.Type.EmptyTypes, t.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }
    }

    static string FindRepoRoot()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "stubs", "server", "server.js"))) return d.FullName;
        throw new Exception("repo root not found above " + AppContext.BaseDirectory);
    }

    static bool PortAnswers()
    {
        try
        {
            using var c = new TcpClient();
            return c.ConnectAsync("127.0.0.1", PlatformPort).Wait(500) && c.Connected;
        }
        catch (Exception) { return false; }
    }

    public static void EnsureServer()
    {
        if (server != null && !server.HasExited || PortAnswers()) return;
        string dir = Path.Combine(RepoRoot, "stubs", "server");
        if (!Directory.Exists(Path.Combine(dir, "node_modules")))
            Process.Start(new ProcessStartInfo("npm", "ci") { WorkingDirectory = dir, RedirectStandardOutput = true }).WaitForExit();
        server = Process.Start(new ProcessStartInfo("node", "server.js") { WorkingDirectory = dir, RedirectStandardOutput = true });
        server.OutputDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(true); } catch (Exception) { } };
        var sw = Stopwatch.StartNew();
        while (!PortAnswers())
        {
            if (server.HasExited || sw.Elapsed.TotalSeconds > 20) throw new Exception("servers stand-in did not start");
            System.Threading.Thread.Sleep(100);
        }
    }
}
