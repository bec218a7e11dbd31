// Stands in for the DOTween plugin (DG.Tweening): tweens and sequences advanced by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum Ease { Linear, InCubic }
    public enum PathType { Linear }
    public enum PathMode { Ignore }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal int loops = 1;
        internal LoopType loopType;
        internal float elapsed, start; // elapsed: time inside the tween (all loops); start: place in a parent sequence
        internal float content;                        // time inside one cycle as last rendered
        internal bool relative, isPlaying = true, isNested, isComplete, killed, rendered;

        internal abstract float CycleDuration { get; }
        internal abstract void Render(float to);       // render the cycle's content at time `to`
        internal abstract bool TargetGone { get; }

        public float Duration(bool includeLoops = true)
        {
            return !includeLoops ? CycleDuration : loops < 0 ? float.PositiveInfinity : CycleDuration * loops;
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0) GoTo(Duration());
            killed = true;
        }

        // Moves the tween to `to` (forward or back) cycle by cycle; OnComplete fires when the end is reached going forward.
        internal void GoTo(float to)
        {
            float cd = CycleDuration, full = Duration();
            to = Math.Max(0, Math.Min(to, full));
            if (rendered && to == elapsed) return;
            rendered = true;
            int c0 = CycleOf(elapsed, cd), c1 = CycleOf(to, cd), dir = to >= elapsed ? 1 : -1;
            for (int c = c0; ; c += dir)
            {
                if (c != c0) Render(CycleTime(c, dir > 0 ? 0 : cd, cd)); // Restart jumps back to the beginning
                bool last = c == c1;
                Render(CycleTime(c, last ? to - c * cd : dir > 0 ? cd : 0, cd));
                if (last) break;
            }
            elapsed = to;
            if (to < full) isComplete = false;
            else if (dir > 0 && !isComplete)
            {
                isComplete = true;
                DOTween.Fire(onComplete);
            }
        }

        int CycleOf(float t, float cd)
        {
            if (cd <= 0) return 0;
            int c = (int)(t / cd);
            return loops < 0 ? c : Math.Min(c, Math.Max(loops, 1) - 1);
        }

        float CycleTime(int c, float p, float cd)
        {
            return loopType == LoopType.Yoyo && (c & 1) == 1 ? cd - p : p;
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        internal override float CycleDuration { get { return duration; } }
        internal override bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        internal override void Render(float to)
        {
            if (startup != null) // start values are read when the tween first renders
            {
                startup();
                startup = null;
            }
            content = to;
            apply(duration > 0 ? Math.Min(to / duration, 1f) : 1f);
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float lastStart;

        internal override float CycleDuration
        {
            get
            {
                float d = 0;
                foreach (Tween c in children) d = Math.Max(d, c.start + c.Duration());
                return d;
            }
        }

        internal override bool TargetGone { get { return children.Exists(c => c.TargetGone); } }

        public Sequence Append(Tween t) { return Insert(CycleDuration, t); }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.isNested = true;
            t.start = lastStart = atPosition;
            int i = children.FindLastIndex(c => c.start <= atPosition);
            children.Insert(i + 1, t);
            return this;
        }

        internal override void Render(float to)
        {
            bool forward = to >= content, atEnd = to >= CycleDuration;
            content = to;
            for (int k = 0; k < children.Count; k++)
            {
                Tween c = children[forward ? k : children.Count - 1 - k];
                if (forward ? to < c.start : !c.rendered) continue;
                c.GoTo(atEnd ? c.Duration() : to - c.start);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static TweenRunner runner;

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null) // none yet, or destroyed by the engine's shutdown
            {
                active.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            active.Add(t);
            return t;
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.isNested) { active.Remove(t); continue; }
                if (!t.isPlaying) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                t.GoTo(t.elapsed + dt);
                if (t.isComplete) t.Kill();
            }
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }
}
