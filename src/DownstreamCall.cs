/*
 * Coroutine yield object for one native call: it starts the call through NativeBridge on
 * construction and keeps the coroutine waiting until the callback stores result.
 */
using UnityEngine;

public class DownstreamCall : CustomYieldInstruction
{
    /// <summary>
    /// true表示java端还没有返回结果
    /// </summary>
    private bool wait;

    /// <summary>
    /// java端方法的执行结果
    /// </summary>
    public string result;

    /// <summary>
    /// wait is set before InvokeCall, so a callback that fires during the call still leaves wait
    /// false.
    /// </summary>
    public DownstreamCall(string clazz, string method, string arg = null)
    {
        //通知java端 让其执行java方法
        wait = true;
        //通知端带有回调参数
        NativeBridge.InvokeCall(clazz, method, arg, OnResult);
    }

    /// <summary>
    /// 这是一个回调函数 只有java端处理完毕回返回执行结果
    /// </summary>
    /// <param name="result"></param>
    private void OnResult(string result)
    {
        //收到java端返回的结果了
        this.result = result;
        // result is written before wait clears, so code after the yield reads the final value.
        wait = false;
    }

    /// <summary>
    /// 只要wait为true那么一直返回true 即 不往下执行
    /// 协程返回true时表示不往下执行 返回false时表示往下执行
    /// </summary>
    public override bool keepWaiting
    {
        get { return wait; }
    }
}
