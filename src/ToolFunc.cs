/*
 * Attaches a GameObject under a parent at the parent's origin, with no rotation and unit scale;
 * the ref overload only forwards and never reassigns the caller's variable.
 */
using UnityEngine;

// 把新建的物体挂到 parent 下并复位本地位置、旋转和缩放
public static class ToolFunc
{
    public static void InitTransformInfo(ref GameObject go, Transform parent)
    {
        InitTransformInfo(go, parent);
    }

    public static void InitTransformInfo(GameObject go, Transform parent)
    {
        go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }
}
