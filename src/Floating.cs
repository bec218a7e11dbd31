using UnityEngine;

// 浮层基类：位于页面之上，由 UIEngine 按类型显示和隐藏，每种一个实例
public class Floating : MonoBehaviour
{
}
