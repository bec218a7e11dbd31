using UnityEngine;

public static class MathUtil
{
    // 等比缩放 a，使其恰好放入 b 的最大比例
    public static float GetScaleLetRectATouchRectB(Vector2 a, Vector2 b)
    {
        return Mathf.Min(b.x / a.x, b.y / a.y);
    }
}
