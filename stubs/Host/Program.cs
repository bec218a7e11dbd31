// Stands in for the Unity player: data folder, real-time frame loop, the GameMain boot object, typed commands on stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static readonly ConcurrentQueue<string> queue = new ConcurrentQueue<string>();

    public static int Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "playerdata";
        data = Path.GetFullPath(data);
        Directory.CreateDirectory(data);
        EngineDriver.Start(data);
        new GameObject("GameMain").AddComponent<GameMain>();

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) queue.Enqueue(line);
            queue.Enqueue(null);
        }) { IsBackground = true };
        reader.Start();

        const double frame = 1.0 / 60;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (!EngineDriver.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineDriver.Step((float)(now - last));
            last = now;
            // 每帧最多执行一条命令，让游戏在命令之间走帧
            string cmd;
            if (now >= waitUntil && queue.TryDequeue(out cmd))
            {
                if (cmd == null || cmd.Trim() == "quit") break;
                waitUntil = now + Run(cmd.Trim());
            }
            double rest = frame - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }
        EngineDriver.Shutdown();
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }

    // 返回需要等待的秒数
    static float Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        string[] p = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = p[0], path = p.Length > 1 ? p[1] : null, rest = p.Length > 2 ? p[2] : null;
        try
        {
            switch (verb)
            {
                case "wait":
                    float s = float.Parse(path, CultureInfo.InvariantCulture);
                    Console.WriteLine("ok wait " + path);
                    return s;
                case "back":
                    EngineDriver.PressKey(KeyCode.Escape);
                    break;
                case "screen":
                    PrintScreen();
                    return 0;
                case "click":
                {
                    var b = Get<Button>(path);
                    var go = b.gameObject;
                    if (!go.activeInHierarchy) throw new Exception(path + " is inactive");
                    if (!b.interactable) throw new Exception(path + " is not interactable");
                    // A click here calls onClick directly once the Button is active in the
                    // hierarchy and interactable. Unity delivers clicks through the EventSystem's
                    // pointer raycasts, which this skips, so only the page check in Get stands in
                    // for blocking, and a Button under an active floating still receives the
                    // click.
                    Invoke(() => b.onClick.Invoke());
                    break;
                }
                case "call":
                    Call(Resolve(path), rest);
                    break;
                case "type":
                {
                    var f = Get<InputField>(path);
                    f.text = rest ?? "";
                    // The type command sets the text and then raises onEndEdit itself; in Unity,
                    // onEndEdit fires when the user finishes editing, not when text is assigned
                    // from code.
                    Invoke(() => f.onEndEdit.Invoke(f.text));
                    break;
                }
                case "toggle":
                {
                    var t = Get<Toggle>(path);
                    if (rest != "on" && rest != "off") throw new Exception("toggle needs on|off");
                    Invoke(() => t.isOn = rest == "on");
                    break;
                }
                case "select":
                {
                    var d = Get<Dropdown>(path);
                    int i = int.Parse(rest ?? "");
                    Invoke(() => d.value = i);
                    break;
                }
                default:
                    throw new Exception("unknown command " + verb);
            }
            Console.WriteLine("ok " + line);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return 0;
    }

    // 界面事件里抛出的异常像 Unity 一样记入日志，命令本身算执行了
    static void Invoke(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
    }

    static T Get<T>(string path) where T : Component
    {
        var c = Resolve(path).GetComponent<T>();
        // 盖在下面的页面收不到输入，像 Unity 里上面的页面挡住了点击
        var page = Resolve(path.Split('/')[0]).GetComponent<Page>();
        if (page != null && page != Engine.Top) throw new Exception(path + " is covered by " + Engine.Top.name);
        if (c == null) throw new Exception("no " + typeof(T).Name + " on " + path);
        return c;
    }

    static void Call(GameObject go, string rest)
    {
        if (string.IsNullOrEmpty(rest)) throw new Exception("call needs <path> <Method> [arg]");
        string[] p = rest.Split(new[] { ' ' }, 2);
        string name = p[0], arg = p.Length > 1 ? p[1] : null;
        int n = arg == null ? 0 : 1;
        foreach (var mb in go.GetComponents<MonoBehaviour>())
        {
            var m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == n);
            if (m == null) continue;
            object[] a = n == 0 ? new object[0]
                : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            Invoke(() => m.Invoke(mb, a));
            return;
        }
        throw new Exception("no public " + name + "(" + (n == 0 ? "" : "arg") + ") on " + go.name);
    }

    static UIEngine Engine => StuffObject<UIEngine>.Stuff;

    static Transform Root()
    {
        var top = Engine.Top;
        if (top == null) throw new Exception("no page yet");
        return top.transform.parent;
    }

    // UIEngine 的栈不公开，反射读出；页面按对象名列出（预制名可与类名不同）
    static List<Page> Stack() => (List<Page>)typeof(UIEngine).GetField("stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine);

    static List<Floating> Floatings()
    {
        var list = new List<Floating>();
        foreach (Transform t in Root())
        {
            var f = t.GetComponent<Floating>();
            if (f != null && t.gameObject.activeSelf) list.Add(f);
        }
        return list;
    }

    static GameObject Resolve(string path)
    {
        if (string.IsNullOrEmpty(path)) throw new Exception("missing path");
        string[] p = path.Split('/');
        Transform found = null;
        foreach (Transform t in Root())
            if (t.name == p[0] && (found == null || (!found.gameObject.activeSelf && t.gameObject.activeSelf))) found = t;
        // 逐段往下找；"name#2" 取同名的第二个子物体
        for (int i = 1; i < p.Length && found != null; i++)
        {
            string[] s = p[i].Split('#');
            int n = s.Length > 1 ? int.Parse(s[1]) : 1;
            Transform next = null;
            foreach (Transform c in found)
                if (c.name == s[0] && --n == 0) { next = c; break; }
            found = next;
        }
        if (found == null) throw new Exception("not found: " + path);
        return found.gameObject;
    }

    static void PrintScreen()
    {
        var top = Engine.Top;
        if (top == null) { Console.WriteLine("pages: (none)"); return; }
        Console.WriteLine(("pages: " + string.Join(" > ", Stack().Select(p => p.name))).TrimEnd());
        var floats = Floatings();
        Console.WriteLine(("floatings: " + string.Join(", ", floats.Select(f => f.name))).TrimEnd());
        Dump(top.transform, top.name);
        foreach (var f in floats) Dump(f.transform, f.name);
    }

    static void Dump(Transform t, string path)
    {
        var image = t.GetComponent<Image>();
        if (!t.gameObject.activeSelf) { if (image != null) Console.WriteLine(path + ": image off"); return; }
        var v = new List<string>();
        if (t.GetComponent<Button>() != null) v.Add("[button]");
        var text = t.GetComponent<Text>();
        if (text != null) v.Add(Quote(text.text));
        var input = t.GetComponent<InputField>();
        if (input != null) v.Add("input " + Quote(input.text));
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) v.Add("toggle " + (toggle.isOn ? "on" : "off"));
        if (image != null)
        {
            v.Add("image " + (image.enabled ? "on" : "off"));
            if (image.sprite != null) v.Add("sprite " + image.sprite.name);
            if (image.fillAmount < 1) v.Add("fill " + image.fillAmount.ToString(CultureInfo.InvariantCulture));
        }
        if (v.Count > 0) Console.WriteLine(path + ": " + string.Join(" ", v));
        var seen = new Dictionary<string, int>();
        foreach (Transform c in t)
        {
            int n;
            seen[c.name] = n = seen.TryGetValue(c.name, out n) ? n + 1 : 1;
            Dump(c, path + "/" + c.name + (n > 1 ? "#" + n : ""));
        }
    }

    static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
}
