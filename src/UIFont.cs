using UnityEngine;
/// <summary>
/// 本地化控件(file\data字体)
/// </summary>
public class UIFont : MonoBehaviour
{
    /// <summary>
    /// 使用的字体
    /// </summary>
    public Font UseFont;
}
