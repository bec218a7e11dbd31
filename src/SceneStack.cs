/*
 * One static instance holds the scene stack for the whole run, and entries come back in last-in,
 * first-out order.
 */
using System.Collections.Generic;

// 场景返回栈：SceneBackTask 弹出上一个场景
class SceneStack
{
    private static readonly SceneStack ins = new SceneStack();

    private readonly Stack<SceneData> stack = new Stack<SceneData>();

    public static SceneStack Ins
    {
        get { return ins; }
    }

    public void Push(SceneData data)
    {
        stack.Push(data);
    }

    // 栈空时返回 null
    public SceneData Pop()
    {
        return stack.Count > 0 ? stack.Pop() : null;
    }
}
