/*
 * A network wait overlay whose single text line is set through Set.
 */
using UnityEngine.UI;

// 网络等待遮罩，可显示一行说明文字
public class NetworkBlockFloating : Floating
{
    public Text textInfo;

    // null 清空文字
    public void Set(string text)
    {
        textInfo.text = text ?? "";
    }
}
