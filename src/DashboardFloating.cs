using UnityEngine.UI;

// 开发者面板：显示当前环境和栈顶页面
public class DashboardFloating : Floating
{
    public Text textInfo;

    void Update()
    {
        Page top = StuffObject<UIEngine>.Stuff.Top;
        textInfo.text = "entrace: " + EntraceManager.Entrace + "\npage: " + (top != null ? top.name : "");
    }
}
