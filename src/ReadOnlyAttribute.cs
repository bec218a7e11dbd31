using UnityEngine;

// 检视面板里只读显示的字段标记，运行时无作用
public class ReadOnlyAttribute : PropertyAttribute
{
}
