/*
 * Tests the UI page stack, each test on a fresh engine whose data directory is a new temporary
 * folder. EngineTest starts the engine in its constructor, then shuts it down and deletes that
 * folder in Dispose. Because xUnit makes a new instance for every test, no state carries between
 * them. The tests push pages with Forward and remove them with Back, BackTo, ForwardOrBackTo and
 * RemoveFromStack, then check Top, which pages are active, and the order TopPageChanged reported.
 * The back-key test queues Escape and steps one frame so the engine reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// 每个测试一个干净的引擎：数据目录在临时目录，Resources 用游戏的
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// The N-format GUID makes the folder name unique to this instance, so runs don't share saved
    /// data.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineDriver.Start(dir);
    }

    public virtual void Dispose()
    {
        // The engine is stopped before its folder is removed; the recursive flag also deletes any
        // subfolders it wrote.
        EngineDriver.Shutdown();
        Directory.Delete(dir, true);
    }
}

public class PageStackTests : EngineTest
{
    private UIEngine ui => UIEngine.Stuff;

    [Fact]
    public void ForwardBackBackToAndRemove()
    {
        var shown = new List<string>();
        // Records each page that becomes top, in order; the full sequence is checked at the end of
        // the test.
        ui.TopPageChanged += p => shown.Add(p.name);

        // The first page pushed is the stack bottom, which later Back calls leave in place.
        var bottom = ui.Forward<RuleInfoNewPage>();
        var rule = ui.Forward<RuleInfoPage>("T_RULE_1");
        Assert.Equal("RuleInfoPage", rule.name);
        Assert.Equal("UIRoot", rule.transform.parent.name);
        Assert.Equal("T_RULE_1", rule.texRuleInfo.text);
        // 盖住的页面保持激活（它的协程照常运行），出栈的页面隐藏
        Assert.True(bottom.gameObject.activeSelf);

        var guide = ui.Forward<ExchengeGuidePage>();
        // Clearing the text proves the point below: after Back it can only return from the param
        // stored with the page.
        rule.texRuleInfo.text = "";
        ui.Back();
        // 下面的页面重新显示，OnNavigatedTo 以保留的 param 再跑一次
        Assert.Same(rule, ui.Top);
        Assert.Equal("T_RULE_1", rule.texRuleInfo.text);
        Assert.False(guide.gameObject.activeSelf);

        // 池里的实例复用；BackTo 弹出上面的所有页面
        Assert.Same(guide, ui.Forward<ExchengeGuidePage>());
        ui.BackTo<RuleInfoNewPage>();
        Assert.Same(bottom, ui.Top);
        Assert.True(bottom.gameObject.activeSelf);
        Assert.Null(ui.FindPage<RuleInfoPage>());
        Assert.Null(ui.FindPage<ExchengeGuidePage>());
        Assert.False(rule.gameObject.activeSelf || guide.gameObject.activeSelf);

        // 不在栈里时 ForwardOrBackTo 前进
        Assert.Same(rule, ui.ForwardOrBackTo<RuleInfoPage>("T_RULE_2"));
        Assert.Equal("T_RULE_2", rule.texRuleInfo.text);

        // 移除非栈顶页面：栈顶不变，Back 跳过它
        ui.Forward<ExchengeGuidePage>();
        ui.RemoveFromStack<RuleInfoPage>();
        Assert.Same(guide, ui.Top);
        Assert.False(rule.gameObject.activeSelf);
        ui.Back();
        Assert.Same(bottom, ui.Top);
        // 移除栈顶：下面的页面重新显示
        ui.Forward<ExchengeGuidePage>();
        ui.RemoveFromStack<ExchengeGuidePage>();
        Assert.Same(bottom, ui.Top);
        Assert.True(bottom.gameObject.activeSelf);
        // 栈底不出栈
        ui.Back();
        Assert.Same(bottom, ui.Top);

        // Eleven entries: every Forward, Back, BackTo and ForwardOrBackTo, and the removal of a
        // top page, raised the event once; removing the non-top RuleInfoPage and calling Back on
        // the bottom page raised nothing.
        Assert.Equal(new[] { "RuleInfoNewPage", "RuleInfoPage", "ExchengeGuidePage", "RuleInfoPage", "ExchengeGuidePage",
            "RuleInfoNewPage", "RuleInfoPage", "ExchengeGuidePage", "RuleInfoNewPage", "ExchengeGuidePage", "RuleInfoNewPage" }, shown);
    }

    [Fact]
    public void BackKey()
    {
        var guide = ui.Forward<ExchengeGuidePage>();
        // No param here, so the stack is RuleInfoPage over the guide page over nothing else.
        ui.Forward<RuleInfoPage>();
        // 页面不处理返回键时执行 Back
        PressBack();
        Assert.Same(guide, ui.Top);
        // ExchengeGuidePage 自己吞掉返回键
        PressBack();
        Assert.Same(guide, ui.Top);
        // 屏蔽输入期间不响应
        ui.Forward<RuleInfoPage>();
        ui.OpenBlock();
        PressBack();
        Assert.IsType<RuleInfoPage>(ui.Top);
        // Once the block is closed, the same key press pops RuleInfoPage again.
        ui.CloseBlock();
        PressBack();
        Assert.Same(guide, ui.Top);
    }

    private static void PressBack()
    {
        // The key is only queued; stepping one 1/60 s frame lets the engine's update see it.
        EngineDriver.PressKey(KeyCode.Escape);
        EngineDriver.Step(1f / 60f);
    }
}
