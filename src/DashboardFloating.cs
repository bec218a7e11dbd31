/*
 * Fills the dropdown once from EntraceManager's list, selects the current entry and writes each
 * new choice back. Every frame it rewrites the label with the current entry and the name of the
 * top page.
 */
using UnityEngine.UI;

// 开发者面板：显示当前环境和栈顶页面，可切换环境（保存后下次启动沿用）
public class DashboardFloating : Floating
{
    public Text textInfo;
    public Dropdown dropEntrace;

    void Start()
    {
        foreach (string e in EntraceManager.EntraceList)
        {
            dropEntrace.options.Add(new Dropdown.OptionData(e));
        }
        dropEntrace.value = EntraceManager.EntraceList.IndexOf(EntraceManager.Entrace);
        dropEntrace.RefreshShownValue();
        dropEntrace.onValueChanged.AddListener(i => EntraceManager.Entrace = EntraceManager.EntraceList[i]);
    }

    void Update()
    {
        Page top = StuffObject<UIEngine>.Stuff.Top;
        textInfo.text = "entrace: " + EntraceManager.Entrace + "\npage: " + (top != null ? top.name : "");
    }
}
