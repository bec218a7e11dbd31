/*
 * Exercises framework calls against the game's own Resources: dialogs, object and list pools,
 * singletons, key-value tables, launch-URL parsing with a native call, localization, screen
 * matching, tween sequences and floating pages. The constructor resets game statics before
 * starting the engine on a new temporary folder, then collects every log message so tests can
 * assert on them. ProbeSystem and PooledThing only count their lifecycle hooks, which lets the
 * tests show how often a pool or singleton initialises. Frame advances the engine by one 1/60 s
 * step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UiEffect;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Counts Init calls; the singleton test expects 1 even after a duplicate component is added.
/// </summary>
public class ProbeSystem : Singleton<ProbeSystem>
{
    public int inits;
    protected override void Init() { inits++; }
}

/// <summary>
/// The pool test expects inits to stay 1 across Get, Return and Get of the same object, and returns
/// to rise by one per Return.
/// </summary>
public class PooledThing : IPoolObject
{
    public int inits, returns;
    public void OnInitialize() { inits++; }
    public void OnReturn() { returns++; }
}

// 框架公共调用：对话框、池与单例、本地化、键值表、原生桥、屏幕适配、序列动画、浮层；用游戏自己的 Resources
public class PublicCallCoreTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "public-core-" + Guid.NewGuid().ToString("N"));
    private readonly List<string> logs = new List<string>();
    private UIEngine ui => UIEngine.Stuff;

    public PublicCallCoreTests()
    {
        GameRun.ResetGameStatics();
        EngineDriver.Start(dir);
        // Stores the message text of each log; the dialog test looks for the banner no-fill line
        // among them.
        Application.logMessageReceived += (c, s, t) => logs.Add(c);
    }

    public void Dispose()
    {
        EngineDriver.Shutdown();
        Directory.Delete(dir, true);
    }

    private static void Frame() => EngineDriver.Step(1f / 60f);

    [Fact]
    public void DialogFormsLabelsReversedBannerAndDialogEx()
    {
        ui.Forward<RuleInfoNewPage>();
        var results = new List<string>();
        // 设置页的退出登录形式：自定义按钮文字、左右对调、带横幅
        Util.Dialog(DialogStyle.DS_ConfirmCancel, "Exception", "bye?", r => results.Add(r), true, "PI_LOGOUT_BTN", "PI_COMMON_CANCEL_B", true);
        var d = Assert.IsType<Dialog>(ui.Top);
        // Button labels are swapped: the cancel-side label shows the PI_LOGOUT_BTN text and the
        // OK-side label shows Cancel, while the title key Exception translates to Error.
        Assert.Equal(new[] { "Error", "Log out", "Cancel" }, new[] { d.textTitle.text, d.textCancel.text, d.textOk.text });
        Assert.Equal(new Vector3(-124, -58, 0), d.btnCancel.transform.localPosition);
        Assert.Contains(logs, l => l.Contains("no fill for BANNER_HEIGHT_50"));
        // With the swap, btnCancel carries the confirm answer, so this click adds ok; the btnOk
        // click at the second call adds cancel.
        d.btnCancel.onClick.Invoke();
        Assert.IsType<RuleInfoNewPage>(ui.Top);
        Util.Dialog(DialogStyle.DS_ConfirmCancel, "Exception", "bye?", r => results.Add(r), false, "PI_LOGOUT_BTN", "PI_COMMON_CANCEL_B", true);
        d.btnOk.onClick.Invoke();

        // 默认标题和按钮文字；同一个对话框换成只有确定时取消按钮隐藏；三参数形式没有回调
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "note");
        // d is the same pooled Dialog shown again; an empty title falls back to Notice, and OK
        // keeps its default label.
        Assert.Equal(new[] { "Notice", "OK" }, new[] { d.textTitle.text, d.textOk.text });
        Assert.False(d.btnCancel.gameObject.activeSelf);
        Assert.False(d.textCancel.gameObject.activeInHierarchy);   // the label lies under its button
        // With the cancel button hidden, OK moves to x 0 and keeps y -58.
        Assert.Equal(new Vector3(0, -58, 0), d.btnOk.transform.localPosition);
        d.btnOk.onClick.Invoke();
        Assert.IsType<RuleInfoNewPage>(ui.Top);
        // 预制体上的关闭消息：只有确定时算确定，否则算取消
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "a", r => results.Add(r), false);
        // The close button is found by name on the prefab; on a confirm-only dialog it answers ok,
        // on confirm-cancel it answers cancel.
        d.transform.Find("btnClose").GetComponent<Button>().onClick.Invoke();
        Util.Dialog(DialogStyle.DS_ConfirmCancel, "", "b", r => results.Add(r));
        d.transform.Find("btnClose").GetComponent<Button>().onClick.Invoke();
        Assert.IsType<RuleInfoNewPage>(ui.Top);
        // The four answers come from swapped btnCancel, swapped btnOk, then the two close buttons;
        // the three-argument call added none.
        Assert.Equal(new[] { "ok", "cancel", "ok", "cancel" }, results);

        // DialogEx：标题按 key 翻译，监听在 Start 里接上
        var ex = ui.Forward<DialogEx>();
        // SetInfo fills the texts, but the click listeners are only attached in Start, so one
        // frame must pass before btnOk is clicked.
        ex.SetInfo(DialogStyle.DS_ConfirmCancel, "Exception", "x", r => results.Add("ex-" + r));
        Frame();
        Assert.Equal(new[] { "Error", "OK", "Cancel" }, new[] { ex.textTitle.text, ex.textOk.text, ex.textCancel.text });
        ex.btnOk.onClick.Invoke();
        // Forwarding DialogEx again returns the same instance ex, which is why its title now reads
        // Notice for the empty key.
        ui.Forward<DialogEx>().SetInfo(DialogStyle.DS_ConfirmCancel, "", "y", r => results.Add("ex-" + r));
        Assert.Equal("Notice", ex.textTitle.text);
        // Escape on a DialogEx answers cancel and closes it, leaving RuleInfoNewPage on top.
        EngineDriver.PressKey(KeyCode.Escape);
        Frame();
        Assert.IsType<RuleInfoNewPage>(ui.Top);
        // Skip(4) drops the plain-dialog answers, leaving only the two from DialogEx.
        Assert.Equal(new[] { "ex-ok", "ex-cancel" }, results.Skip(4));
    }

    [Fact]
    public void PoolsAndSingletons()
    {
        var a = ObjectPool.Get<PooledThing>();
        ObjectPool.Return(a);
        Assert.Equal(1, a.returns);
        // The returned object comes back from the next Get without a second OnInitialize; with the
        // pool empty again, the following Get builds a new one.
        Assert.Same(a, ObjectPool.Get<PooledThing>());
        Assert.Equal(1, a.inits);
        Assert.NotSame(a, ObjectPool.Get<PooledThing>());

        var list = UiEffectListPool<int>.Get();
        list.Add(3);
        UiEffectListPool<int>.Release(list);
        // Release clears the list, so the same list is handed back empty.
        Assert.Same(list, UiEffectListPool<int>.Get());
        Assert.Empty(list);

        var loader = Single<ResLoader>.Instance;
        Assert.Same(loader, Single<ResLoader>.Instance);
        // Setting Instance to null makes the next read create a new loader.
        Single<ResLoader>.Instance = null;
        Assert.NotSame(loader, Single<ResLoader>.Instance);

        var s = ProbeSystem.ins;
        Assert.Same(s, ProbeSystem.GetInstance());
        Assert.Equal("Systems", s.transform.parent.name);
        Assert.Equal(1, s.inits);
        // A second component of the same type removes itself within one frame; Unity's overloaded
        // == then reports it as null, and Init is not run again.
        var dup = new GameObject("dup").AddComponent<ProbeSystem>();
        Frame();
        Assert.True(dup == null);
        Assert.Same(s, ProbeSystem.Ptr);
        Assert.Equal(1, s.inits);
        // 场景切换后仍在
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Battle");
        // The load is started asynchronously and one frame stepped before checking that the
        // singleton is still alive.
        Frame();
        Assert.False(s == null);
        // OnDestroyThis destroys the object and clears the instance, so the next ins read builds a
        // new one whose inits is 1.
        s.OnDestroyThis();
        Assert.True(s == null);
        Assert.False(ProbeSystem.HasInstance());
        Assert.NotSame(s, ProbeSystem.ins);
        Assert.Equal(1, ProbeSystem.ins.inits);
        // 退出后不再创建
        EngineDriver.Shutdown();
        // After Shutdown, ins answers null instead of creating; the engine is restarted so Dispose
        // still has a running engine to shut down.
        Assert.True(ProbeSystem.ins == null);
        EngineDriver.Start(dir);
    }

    [Fact]
    public void KeyValueTableIntentAndDownstreamCall()
    {
        // Pairs are split on | and each key from its value on a backtick, so this text gives rate
        // → 0.5 and 7 → 2; key 7 is read with an int index, while ContainsKey("8") and t[8] fail.
        var t = new KeyValueTable<float>("base", "rate`0.5|7`2");
        Assert.Equal(2, t.Count);
        Assert.Equal(0.5f, t["rate"]);
        Assert.Equal(2f, t[7]);
        Assert.True(t.ContainsKey(7));
        Assert.False(t.ContainsKey("8"));
        Assert.Throws<KeyNotFoundException>(() => t[8]);
        // A repeated key keeps its last value: a`x then a`b reads b.
        Assert.Equal("b", new KeyValueTable<string>("s", "a`x|a`b")["a"]);
        // The trailing | leaves an empty pair, and Assert.Throws demands exactly Exception, not a
        // subclass.
        Assert.Throws<Exception>(() => new KeyValueTable<int>("bad", "1`2|"));

        // IntentService reads the launch URL from this variable and turns each query key=value
        // into a Param entry.
        Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "ludo://open?room=123456&from=fb");
        try
        {
            var p = IntentService.Param;
            Assert.Equal("123456", p["room"]);
            Assert.Equal("fb", p["from"]);
            string result = null;
            // Floating is only a MonoBehaviour here, used to host the coroutine.
            var host = new GameObject("host").AddComponent<Floating>();
            host.StartCoroutine(CallNative(r => result = r));
            Frame();
            Assert.Equal("ludo://open?room=123456&from=fb", result);
            // A key with no value and an empty trailing piece still leave room readable.
            Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "ludo://open?room=123456&from&");
            Assert.Equal("123456", IntentService.Param["room"]);
            // A URL with no query gives an empty Param; the finally block clears the variable for
            // later tests.
            Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "ludo://open");
            Assert.Empty(IntentService.Param);
        }
        finally { Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", null); }
    }

    private static IEnumerator CallNative(Action<string> done)
    {
        // Yielding the call waits until the native side answers, after which result holds its
        // reply, here the launch URL.
        var call = new DownstreamCall("IntentServiceNative", "GetUrl");
        yield return call;
        done(call.result);
    }

    [Fact]
    public void LocalizationGetFormatSwitchSetLoad()
    {
        // English is the starting language and is saved under Language; an unknown key comes back
        // unchanged.
        Assert.Equal("OK", Localization.Get("PI_COMMON_CONFIRM_B"));
        Assert.Equal("en", PlayerPrefs.GetString("Language"));
        Assert.Equal(Localization.LanguageType.English, Localization.GetCurrentLangageType());
        Assert.Equal("NO_SUCH_KEY", Localization.Get("NO_SUCH_KEY"));
        // Format places 10 into the translated pattern.
        Assert.Equal("Bet 10 tickets on this draw?", Localization.Format("PI_TREASURE_record_8", 10));

        int refreshed = 0;
        LocalizationManager.OnLocalize += () => refreshed++;
        // OnLocalize fires once for the switch; it is cleared in finally so the counter handler
        // doesn't stay attached.
        try { Localization.SwitchLanguage("zh-Hans"); }
        finally { LocalizationManager.OnLocalize = null; }
        Assert.Equal(1, refreshed);
        Assert.Equal("确定", Localization.Get("PI_COMMON_CONFIRM_B"));
        Assert.Equal(Localization.LanguageType.ChineseSimplified, Localization.GetCurrentLangageType());
        Assert.Equal("zh-Hans", PlayerPrefs.GetString("Language"));
        // zh-Hans is index 1 in the list, after en.
        Assert.Equal(1, Localization.mLanguageIndex);

        // Set 接受不在语言清单里的表，并把它加进清单
        Localization.Set("zh-HMT", new Dictionary<string, string> { { "PI_COMMON_CONFIRM_B", "確定" } });
        Assert.Equal("確定", Localization.Get("PI_COMMON_CONFIRM_B"));
        Assert.Equal(Localization.LanguageType.ChineseTraditional, Localization.GetCurrentLangageType());
        // The new table's name is appended after the two known languages.
        Assert.Equal(new[] { "en", "zh-Hans", "zh-HMT" }, Localization.mLanguages);
        // Load takes a TextAsset and makes its language the current one.
        Localization.Load(Resources.Load<TextAsset>("Localization/en"));
        Assert.Equal("en", Localization.language);
        Assert.Equal("Notice", Localization.Get("PI_NOTICE"));
        // 还没有语言时读 language（如 GetCurrentLangageType）取保存的选择
        Localization.mLanguage = null;
        PlayerPrefs.SetString("Language", "zh-Hans");
        Assert.Equal(Localization.LanguageType.ChineseSimplified, Localization.GetCurrentLangageType());
        Assert.Equal("zh-Hans", PlayerPrefs.GetString("Language"));

        var txt = new GameObject("label").AddComponent<LocalizationText>();
        // InitValue gives a new text its defaults: grey with 50/255 in each channel, a 160x30 rect
        // and the UI layer.
        LocalizationManager.InitValue(txt);
        Assert.Equal(new Color(50 / 255f, 50 / 255f, 50 / 255f), txt.color);
        Assert.Equal(new Vector2(160, 30), txt.GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(LayerMask.NameToLayer("UI"), txt.gameObject.layer);
    }

    [Fact]
    public void ScreenMatchSequencesAndPopFloating()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>().matchWidthOrHeight = 1;
        canvas.AddComponent<ScreenMatch>();
        // ScreenMatch runs in the first frame and changes the match from 1, height, to 0, width.
        Frame();
        // 720x1280 不比参考比例宽：按宽适配
        Assert.Equal(0, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);

        var target = new GameObject("target").transform;
        new GameObject("seq").AddComponent<Sequences>().target = target;
        // The frame runs Start; the following steps advance the sequence by one second each.
        Frame();
        EngineDriver.Step(1f);
        // After 1 s the target is at y 2 and turned 135 degrees about y; after 2 s its y scale is
        // 0.2 and its x position 4, compared to one or two decimals.
        Assert.Equal(2f, target.position.y, 1);
        Assert.Equal(135f, target.eulerAngles.y, 1);
        EngineDriver.Step(1f);
        Assert.Equal(0.2f, target.localScale.y, 2);
        Assert.Equal(4f, target.position.x, 2);

        var pop = ui.ShowFloating<PopFloating>();
        Assert.Equal("UIRoot", pop.transform.parent.name);
        Assert.True(pop.gameObject.activeSelf);
        // Hiding only deactivates the floating page, so the next ShowFloating returns the same
        // instance.
        ui.HideFlaoting<PopFloating>();
        Assert.False(pop.gameObject.activeSelf);
        Assert.Same(pop, ui.ShowFloating<PopFloating>());
    }
}
