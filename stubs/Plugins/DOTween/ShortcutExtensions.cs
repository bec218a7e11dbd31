// Stands in for DOTween's shortcut and settings extension methods (DG.Tweening) that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => t.position, v => t.position = v, endValue);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => t.position, v => { Vector3 p = t.position; p.x = v.x; t.position = p; }, new Vector3(endValue, 0, 0));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => t.position, v => { Vector3 p = t.position; p.y = v.y; t.position = p; }, new Vector3(0, endValue, 0));
        }

        /// <summary>
        /// snapping is ignored here, while DOTween rounds the tweened values to whole numbers when
        /// it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => t.localScale, v => t.localScale = v, endValue);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => t.localScale, v => { Vector3 s = t.localScale; s.y = v.y; t.localScale = s; }, new Vector3(0, endValue, 0));
        }

        /// <summary>
        /// Each Euler angle is blended separately, so going from 350 to 10 degrees turns the long
        /// way through 180; DOTween's default rotate mode takes the shorter turn.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, endValue);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return To(g, duration, () => new Vector3(g.alpha, 0, 0), v => g.alpha = v.x, new Vector3(endValue, 0, 0));
        }

        // Arcs of height jumpPower on the way to endValue.
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // snapping is ignored here too, where DOTween would round the positions to whole
            // numbers.
            Tweener tw = To(t, duration, () => t.position, v => t.position = v, endValue);
            Action<float> line = tw.apply;
            tw.apply = f =>
            {
                line(f);
                float h = f * numJumps % 1f;
                Vector3 p = t.position;
                p.y += jumpPower * 4f * h * (1f - h);
                t.position = p;
            };
            return DOTween.Sequence().Append(tw);
        }

        // Straight segments through the way points, from the local position at start.
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Ignore, int resolution = 10)
        {
            Tweener tw = new Tweener(t, duration);
            List<Vector3> pts = new List<Vector3>();
            tw.startup = () => { pts.Add(t.localPosition); pts.AddRange(path); };
            tw.apply = f =>
            {
                float total = 0;
                for (int i = 1; i < pts.Count; i++) total += Dist(pts[i - 1], pts[i]);
                float d = f * total;
                for (int i = 1; i < pts.Count; i++)
                {
                    float len = Dist(pts[i - 1], pts[i]);
                    if (d <= len || i == pts.Count - 1)
                    {
                        t.localPosition = Lerp(pts[i - 1], pts[i], len > 0 ? Math.Min(d / len, 1f) : 1f);
                        return;
                    }
                    d -= len;
                }
            };
            return DOTween.Add(tw);
        }

        static Tweener To(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue)
        {
            Tweener tw = new Tweener(target, duration);
            Vector3 a = default(Vector3), b = endValue;
            tw.startup = () => { a = get(); if (tw.relative) b = new Vector3(a.x + endValue.x, a.y + endValue.y, a.z + endValue.z); };
            tw.apply = f => set(Lerp(a, b, f));
            return DOTween.Add(tw);
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        static float Dist(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x, y = b.y - a.y, z = b.z - a.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>
        /// DOTween's own default ease is OutQuad, so every tween here moves at a steady speed even
        /// when SetEase is never called.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; } // eases are not modelled: linear
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T Play<T>(this T t) where T : Tween { t.isPlaying = true; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
