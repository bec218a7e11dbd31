/*
 * UIEngine calls Show when a page reaches the top, Cover when another page goes over it and Hide
 * when it leaves the stack. Active guards OnActive and OnInactive so each fires once per change.
 * OnPush fires at most once per page instance.
 */
using UnityEngine;

// 界面基类：由 UIEngine 压栈、显示和隐藏；页面自己的 Awake/Start 照常由引擎调用
public class Page : MonoBehaviour
{
    public object param;

    private bool pushed;

    // 在栈顶显示中（OnNavigatedTo 之前置 true，被盖住或隐藏时置 false）
    public bool Active { get; private set; }

    public virtual void OnNavigatedTo()
    {
    }

    public virtual void OnNavigatedFrom()
    {
    }

    protected virtual void OnActive()
    {
    }

    protected virtual void OnInactive()
    {
    }

    public virtual void OnPush()
    {
    }

    // 返回 true 表示页面自己处理了返回键，false 时 UIEngine 执行 Back
    public virtual bool OnGlobleBack()
    {
        return false;
    }

    // 激活物体（首次时先跑页面的 Awake），再依次回调；回调里若已导航到别的页面就停下，返回是否仍在栈顶
    internal bool Show(UIEngine engine, bool push)
    {
        // 引导层下面的页面一直显示着，重新回到栈顶时不再重复 OnActive
        bool wasActive = Active;
        Active = true;
        gameObject.SetActive(true);
        OnNavigatedTo();
        // OnNavigatedTo may itself navigate elsewhere; then the remaining callbacks are skipped
        // and false is returned.
        if (engine.Top != this)
        {
            return false;
        }
        if (!wasActive)
        {
            OnActive();
        }
        if (push && !pushed && engine.Top == this)
        {
            pushed = true;
            OnPush();
        }
        return engine.Top == this;
    }

    // 被别的页面盖住：照常回调，物体保持激活，页面上的协程和动画继续
    internal void Cover()
    {
        // Cover on an inactive page does nothing, so Hide after Cover does not repeat OnInactive
        // or OnNavigatedFrom.
        if (!Active)
        {
            return;
        }
        Active = false;
        OnInactive();
        OnNavigatedFrom();
    }

    // 出栈时隐藏
    internal void Hide()
    {
        Cover();
        gameObject.SetActive(false);
    }
}
