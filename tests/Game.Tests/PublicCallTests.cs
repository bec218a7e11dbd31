/*
 * Tests the shared HTTP helpers, download and upload, the task framework, scene tasks and the AFP
 * banner against the local test server's /files/ route. Put stores test files there over HTTP PUT,
 * and ServerLog reads back the request lines the server recorded. Wait and Fails step engine
 * frames until a task completes, so continuations that need the main thread can run. A second
 * class logs a guest role in to the main page, then runs the dev JSON button and the socket
 * harness, checking the log messages they print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CouroutineTask;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// 公共调用（HTTP 工具、下载上传、任务框架、AFP 横幅、开发用 socket 工具）对着服务器替身的文件路由 /files/
public class PublicCallTests : EngineTest
{
    /// <summary>
    /// Base URL of the file route; file names are appended to it directly.
    /// </summary>
    public static readonly string Files = "http://127.0.0.1:" + GameRun.PlatformPort + "/files/";
    private static readonly HttpClient http = new HttpClient();
    private readonly MonoBehaviour host;

    public PublicCallTests()
    {
        GameRun.EnsureServer();
        GameRun.ResetGameStatics();
        host = new GameObject("host").AddComponent<Floating>();
        UnityEngine.Object.DontDestroyOnLoad(host.gameObject);   // 同 GameMain：换场景时任务还在跑
    }

    // 测试自己造的输入：只有 PNG 头（替身只读宽高）
    public static byte[] Png(int w, int h)
    {
        // Only the header is filled in: width goes at offset 16 and height at offset 20, and the
        // remaining bytes stay zero.
        var b = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
        // BitConverter uses host byte order; reversing puts the most significant byte first on a
        // little-endian host, so 6 becomes 00 00 00 06.
        BitConverter.GetBytes(w).Reverse().ToArray().CopyTo(b, 16);
        BitConverter.GetBytes(h).Reverse().ToArray().CopyTo(b, 20);
        return b;
    }

    public static void Put(string name, byte[] data, string type = "application/octet-stream")
    {
        // TryAddWithoutValidation accepts any type string; .Result blocks, and a non-success
        // status throws.
        var content = new ByteArrayContent(data);
        content.Headers.TryAddWithoutValidation("Content-Type", type);
        http.PutAsync(Files + name, content).Result.EnsureSuccessStatusCode();
    }

    public static void Put(string name, string text) => Put(name, System.Text.Encoding.UTF8.GetBytes(text), "text/plain");

    /// <summary>
    /// The listing is parsed by trimming the brackets, splitting on commas and stripping the quotes
    /// around each entry.
    /// </summary>
    public static string[] ServerLog() => http.GetStringAsync(Files).Result.Trim('[', ']').Split(',').Select(s => s.Trim('"')).ToArray();

    private static T Wait<T>(Task<T> task)
    {
        // Steps frames for up to 10 s; task.Result then returns the value or rethrows a failure.
        EngineDriver.RunUntil(() => task.IsCompleted, 10);
        return task.Result;
    }

    private static Exception Fails<T>(Task<T> task)
    {
        EngineDriver.RunUntil(() => task.IsCompleted, 10);
        // A faulted task's Exception is an AggregateException, and its inner exception carries the
        // helper's message.
        return Assert.IsType<AggregateException>(task.Exception).InnerException;
    }

    [Fact]
    public void HttpUtilTextureJsonAndQueryUrl()
    {
        Put("head.png", Png(6, 4), "image/png");
        Put("conf.json", "{\"a\":[1,2],\"b\":\"x\"}");
        Put("page.html", "<html>not json</html>");

        Texture2D tex = Wait(HttpUtil.RequestTextureAsync(Files + "head.png"));
        Assert.Equal(new[] { 6, 4 }, new[] { tex.width, tex.height });
        // A missing file fails the task with the message http error.
        Assert.Equal("http error", Fails(HttpUtil.RequestTextureAsync(Files + "none.png")).Message);

        // 已有查询值先解码再编码（值里的 = 保留），新参数覆盖同名旧参数并保留其位置
        string url = HttpUtil.MakeGetUrl(Files + "conf.json?v=1&n=a%20b&sig=YWJjZA==", new Dictionary<string, string> { { "q", "x&y=z" }, { "v", "2" } });
        // Worked example: v=1 is replaced in place by v=2, a%20b decodes and re-encodes as a+b,
        // each = of the sig padding becomes %3d, and q is appended with & and = escaped.
        Assert.Equal(Files + "conf.json?v=2&n=a+b&sig=YWJjZA%3d%3d&q=x%26y%3dz", url);
        var json = Wait(HttpUtil.RequestJson(url));
        Assert.Equal(2, (int)json["a"][1]);

        // A body that isn't JSON fails, with the raw text in the message.
        Assert.Equal("error in parse json: <html>not json</html>", Fails(HttpUtil.RequestJson(Files + "page.html")).Message);
    }

    [Fact]
    public void WebRequestGetDownloadUploadAndAssets()
    {
        var w = C_UnityWebRequest.Instance;
        // 3 << 20 bytes is 3 MiB; seed 1 gives the same content on every run.
        var blob = new byte[3 << 20];
        new System.Random(1).NextBytes(blob);
        bool? put = null, badPut = null;
        w.UploadByPut(Files + "blob.bin", blob, ok => put = ok);
        // Nothing listens on port 1 of localhost, so this upload reports false.
        w.UploadByPut("http://127.0.0.1:1/nowhere", blob, ok => badPut = ok);
        Assert.True(EngineDriver.RunUntil(() => put != null && badPut != null, 10));
        Assert.True(put);
        Assert.False(badPut);

        byte[] got = null;
        w.Get(Files + "blob.bin", r => got = r.downloadHandler.data);
        var progress = new List<float>();
        UnityWebRequest done = null;
        string file = Path.Combine(Application.persistentDataPath, "dl", "blob.bin");
        // The file is written under persistentDataPath, and progress values arrive through the
        // last callback.
        w.DownloadFile(Files + "blob.bin", file, r => done = r, progress.Add);
        Assert.True(EngineDriver.RunUntil(() => got != null && done != null, 10));
        Assert.Equal(blob, File.ReadAllBytes(file));
        Assert.NotEmpty(progress);
        // file:// 地址（LocalAssetPath 下）从磁盘读，没有的文件答错误
        UnityWebRequest local = null, none = null;
        w.Get(w.LocalAssetPath() + "/dl/blob.bin", r => local = r);
        w.Get(w.LocalAssetPath() + "/dl/none.bin", r => none = r);
        Assert.True(EngineDriver.RunUntil(() => local != null && none != null, 10));
        Assert.Equal(blob, local.downloadHandler.data);
        // A missing local file sets isHttpError.
        Assert.True(none.isHttpError);

        Put("head.png", Png(6, 4), "image/png");
        Put("clip.wav", new byte[64], "audio/wav");
        Put("ui.bundle", new byte[16]);
        var results = new Dictionary<string, object>();
        w.GetTexture(Files + "head.png", t => results["tex"] = t);
        w.GetTexture(Files + "none.png", t => results["noTex"] = t);
        w.GetAssetBundle(Files + "ui.bundle", b => results["bundle"] = b);
        w.GetAssetBundle(Files + "none.bundle", b => results["noBundle"] = b);
        w.GetAudioClip(Files + "clip.wav", c => results["clip"] = c);
        var form = new List<IMultipartFormSection> { new MultipartFormDataSection("nick", "Ann"),
            new MultipartFormFileSection("photo", Png(2, 2), "me.png", "image/png") };
        w.Post(Files + "form", form, r => results["post"] = r.downloadHandler.text);
        // Six callbacks are registered, so a count of 6 means all have run; the failed texture and
        // bundle loads still call back, with null.
        Assert.True(EngineDriver.RunUntil(() => results.Count == 6, 10));
        Assert.NotNull((Texture2D)results["tex"]);
        Assert.Null(results["noTex"]);
        Assert.NotNull((AssetBundle)results["bundle"]);
        Assert.Null(results["noBundle"]);
        Assert.NotNull((AudioClip)results["clip"]);
    }

    private class Job : CoroutineTask
    {
        /// <summary>
        /// Static counters are shared by every Job instance, which is why the test resets them
        /// before starting.
        /// </summary>
        public static int running, maxRunning;
        public int steps;
        public bool release, finished, canceled;

        public override IEnumerator Run()
        {
            running++;
            maxRunning = Math.Max(maxRunning, running);
            // Advances steps once a frame until release is set, so a paused job's steps stop
            // changing.
            while (!release) { steps++; yield return null; }
            running--;
        }

        public override void OnFinished() => finished = true;
        public override void OnCanceled() { canceled = true; running--; }
    }

    private class Work : ThreadTask
    {
        public int runThread, finishThread;
        /// <summary>
        /// Sleeps 50 ms, then records which thread ran Run; OnFinished records its own thread.
        /// </summary>
        public override bool Run() { System.Threading.Thread.Sleep(50); runThread = Environment.CurrentManagedThreadId; return true; }
        public override void OnFinished() => finishThread = Environment.CurrentManagedThreadId;
    }

    [Fact]
    public void CoroutinePoolRunsFourAtOncePauseResumeCancel()
    {
        Job.running = Job.maxRunning = 0;
        var tm = new TaskManager(host);
        var jobs = Enumerable.Range(0, 6).Select(i => new Job()).ToList();
        jobs.ForEach(tm.RunTask);
        // The condition is always false, so this just steps frames for 0.2 s.
        EngineDriver.RunUntil(() => false, 0.2f);
        // Six jobs but four workers: at most four ran together, and the last one queued is still
        // Waiting.
        Assert.Equal(4, Job.maxRunning);
        Assert.Equal(CoroutineTask.Status.Waiting, jobs[5].CurStatus);

        jobs[0].Pause();
        int held = jobs[0].steps;
        EngineDriver.RunUntil(() => false, 0.1f);
        Assert.Equal(held, jobs[0].steps);
        jobs[0].Resume();
        // One short step after Resume is enough for steps to move again.
        EngineDriver.Step(0.02f);
        Assert.True(jobs[0].steps > held);

        // 取消运行中和排队中的任务；释放的那个正常结束，空出的工作协程接着跑排队任务
        jobs[1].Cancel();
        jobs[5].Cancel();
        jobs[2].release = true;
        // jobs[1] was cancelled while running and jobs[5] while queued; jobs[2] was released and
        // finishes normally.
        Assert.True(EngineDriver.RunUntil(() => jobs[1].canceled && jobs[2].finished && jobs[5].canceled, 5));
        Assert.False(jobs[1].finished);
        Assert.Equal(CoroutineTask.Status.Cancelled, jobs[5].CurStatus);
        // The queued job never ran, so its steps stay 0.
        Assert.Equal(0, jobs[5].steps);
        jobs.ForEach(j => j.release = true);
        Assert.True(EngineDriver.RunUntil(() => jobs.All(j => j.finished || j.canceled), 5));
        // Even after freed workers took queued jobs, the peak stays at four.
        Assert.Equal(4, Job.maxRunning);

        var work = new Work();
        tm.RunTask(work);
        Assert.True(EngineDriver.RunUntil(() => work.finishThread != 0, 5));
        // Run executes on a worker thread, while OnFinished comes back on the test thread that
        // drives the engine.
        Assert.NotEqual(Environment.CurrentManagedThreadId, work.runThread);
        Assert.Equal(Environment.CurrentManagedThreadId, work.finishThread);
    }

    [Fact]
    public void LoaderTasksAndSceneSwitchAndBack()
    {
        var tm = new TaskManager(host);
        Put("icon.png", Png(8, 6), "image/png");
        Put("conf.json", "{\"a\":1}");
        object sprite = null, asset = null;
        UnityWebRequest www = null;
        bool missingCalled = false;
        tm.RunTask(new NetImgLoaderTask(Files + "icon.png", s => sprite = s));
        tm.RunTask(new NetImgLoaderTask(Files + "none.png", s => missingCalled = true));
        // Loads Dialog from Resources as a TextAsset; its text contains the quoted name.
        tm.RunTask(new AssetLoadTask("Dialog", typeof(TextAsset), a => asset = a));
        tm.RunTask(new WWWLoadTask(Files + "conf.json", r => www = r));
        Assert.True(EngineDriver.RunUntil(() => sprite != null && asset != null && www != null, 10));
        var sp = Assert.IsType<Sprite>(sprite);
        // The sprite covers the whole 8x6 texture, with its pivot at the centre, 4,3 in pixels.
        Assert.Equal(new Rect(0, 0, 8, 6), sp.rect);
        Assert.Equal(new Vector2(4, 3), sp.pivot);
        Assert.Contains("\"Dialog\"", ((TextAsset)asset).text);
        Assert.Equal("{\"a\":1}", www.downloadHandler.text);
        // The missing image's callback was not called.
        Assert.False(missingCalled);

        // 切换场景丢弃场景里的物体；第二个切换在第一个完成前只告警；返回回到原场景
        string start = SceneManager.GetActiveScene().name;
        var keep = new GameObject("keep");
        UnityEngine.Object.DontDestroyOnLoad(keep);
        var drop = new GameObject("drop");
        int switched = 0, back = 0;
        tm.RunTask(new SceneSwitchTask("Battle", null, () => switched++));
        tm.RunTask(new SceneSwitchTask("Other", null, () => switched++));
        Assert.True(EngineDriver.RunUntil(() => switched == 1, 5));
        EngineDriver.RunUntil(() => false, 0.1f);
        // The second switch was requested before the first finished, so it is dropped: switched
        // stays 1 and the active scene is Battle.
        Assert.Equal(1, switched);
        Assert.Equal("Battle", SceneManager.GetActiveScene().name);
        Assert.True(drop == null);
        Assert.False(keep == null);
        // SceneBackTask returns to the scene that was active before the switch.
        tm.RunTask(new SceneBackTask(() => back++));
        Assert.True(EngineDriver.RunUntil(() => back == 1, 5));
        Assert.Equal(start, SceneManager.GetActiveScene().name);
    }

    // 追踪地址带上 id，服务器日志里不会和别的运行混淆
    public static string AdReply(string id) => "{\"status\":\"Ok\",\"data\":{\"plcmts\":[{\"ads\":[{\"adm\":{\"native\":{"
        + "\"imptrackers\":[\"" + Files + id + "imp?t=${TIMESTAMP}\",\"" + Files + id + "imp2\"],"
        + "\"assets\":[{\"img\":{\"url\":\"" + Files + "ad.png\",\"w\":600,\"h\":400}}],"
        + "\"link\":{\"url\":\"https://example.com/" + id + "\",\"clicktrackers\":[\"" + Files + id + "click\"]}}}}]}]}}";

    [Fact]
    public void AfpBannerShowsFillSendsTrackersAndOpensLink()
    {
        var logs = new List<string>();
        // Log messages are collected so the OpenURL line can be checked after the click.
        Application.logMessageReceived += (c, s, t) => logs.Add(c);
        var view = new GameObject("banner");
        view.AddComponent<AFPBannerView>();
        // 300x100 is the box the ad image has to fit.
        view.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        var image = new GameObject("image").AddComponent<RawImage>();
        image.transform.SetParent(view.transform);
        var banner = view.GetComponent<AFPBannerView>();
        Assert.False(view.activeSelf);

        Environment.SetEnvironmentVariable("AFP_AD_URL", null);
        // With no ad URL set, Set receives no fill and the view stays hidden.
        banner.Set(Wait(AFPBanerService.RequestData()));
        Assert.False(view.activeSelf);

        Put("ad.png", Png(600, 400), "image/png");
        // A new id prefixes every tracker path, so this run's hits can be told apart in the shared
        // server log.
        string id = Guid.NewGuid().ToString("N");
        Put("ad.json", AdReply(id));
        Environment.SetEnvironmentVariable("AFP_AD_URL", Files + "ad.json");
        try { banner.Set(Wait(AFPBanerService.RequestData())); }
        finally { Environment.SetEnvironmentVariable("AFP_AD_URL", null); }
        Assert.True(view.activeSelf);
        Assert.Equal(600, image.texture.width);
        // 600x400 缩放到刚好放进 300x100
        Assert.Equal(new Vector2(150, 100), image.rectTransform.sizeDelta);
        banner.OnClick();
        // The click fires the click tracker; waiting for it in the server log also lets the
        // impression requests arrive.
        Assert.True(EngineDriver.RunUntil(() => ServerLog().Contains("GET " + id + "click"), 5));
        var log = ServerLog();
        // Both impression trackers were fetched, the first with ${TIMESTAMP} replaced by a value.
        Assert.Contains(log, l => l.StartsWith("GET " + id + "imp?t=") && !l.Contains("TIMESTAMP"));
        Assert.Contains("GET " + id + "imp2", log);
        Assert.Contains("OpenURL: https://example.com/" + id, logs);

        // Set(null) hides the view again.
        banner.Set(null);
        Assert.False(view.activeSelf);
    }
}

// 主页的开发入口和开发用 socket 工具：游客登录建角色到主页后调用
public class PublicCallGameTests
{
    private readonly List<string> logs = new List<string>();

    private GameRun ToMainPage()
    {
        var run = new GameRun();
        // The log handler is attached before login, so every message from the run is captured.
        Application.logMessageReceived += (c, s, t) => logs.Add(c);
        run.CreateGuestRole("Dev");
        run.TapThroughGuide();
        run.WaitForPage<MainPage>();
        return run;
    }

    [Fact]
    public void MainPageTestJson()
    {
        using var run = ToMainPage();
        // Only messages logged after the click are compared: an int array's type name, then 2, 1
        // and 2.
        int n = logs.Count;
        run.Click("MainPage/btnTestJson");
        Assert.Equal(new[] { "System.Int32[]", "2", "1", "2" }, logs.Skip(n));
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void SocketHarnessJoinsMatchAndRollsFromSettings()
    {
        using var run = ToMainPage();
        var gi = GameInfo.Stuff;
        // The harness reads its login from piSocketToken: server id, role id and cookie value
        // joined by |.
        PlayerPrefs.SetString("piSocketToken", gi.loginedGameServerInfo._id + "|" + gi.roleData._id + "|" + gi.userGameServerInfo.cookie.val);
        var harness = new GameObject("PISocketTest").AddComponent<PISocketTest>();
        harness.Connect();
        Assert.True(run.RunUntil(() => logs.Any(l => l.StartsWith("[SocketIO] BattleOnline received")), 20));
        Assert.Contains(logs, l => l.StartsWith("[SocketIO] BattleJoin received"));
        // The battle socket is opened on the platform port + 3 as a socket.io websocket, with a
        // bid query.
        Assert.Contains(logs, l => l.StartsWith("ws://127.0.0.1:" + (GameRun.PlatformPort + 3) + "/socket.io/s?EIO=4&transport=websocket&bid="));
        // 没人发 hello 时服务器替身 15 秒后开局；开局前的掷骰被忽略
        Assert.True(run.RunUntil(() =>
        {
            // Rolls are sent every half second until a roll response is logged.
            harness.PlayerRollDiceRequest();
            run.Wait(0.5f);
            return logs.Any(l => l.StartsWith("[SocketIO] PlayerRollDiceResponse received"));
        }, 30));
        // A log line holding the role id and " roll " shows the roll was made by this role.
        Assert.Contains(logs, l => l.Contains(gi.roleData._id) && l.Contains(" roll "));
        Assert.Empty(run.Exceptions);
    }
}
