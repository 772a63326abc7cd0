// Stand-in for DOTween (DG.Tweening): the tween types Tween, Tweener, TweenerCore and Sequence, with Ease,
// LoopType and TweenCallback. A tween moves its target's value from the value it has when the tween starts
// (after its delay) to the end value over its duration, on the engine's clock (see DOTween.cs for the ticking).
// Every ease runs linearly (nothing is drawn); loops restart or go back and forth (Yoyo); -1 loops for ever.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InQuad, InCubic, OutCubic, InOutCubic, OutSine, InOutSine, InBack, OutBack, InBounce }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal bool isIndependentUpdate;
        internal float delay;
        internal int loops = 1;              // -1: for ever
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal float duration;             // one loop
        internal bool active = true;         // false once killed or completed
        internal Sequence parent;            // the Sequence it was appended to, if any
        internal float elapsed;              // time played, delay included (a tween on its own)
        internal bool startedUp;
        internal bool completed;

        // Time from the start to the end, delay included; a tween for ever counts one loop inside a Sequence.
        internal float FullDuration => delay + duration * Math.Max(1, loops);

        internal abstract void Startup();
        internal abstract void Render(float loopPosition, int loopIndex);
        internal virtual void Rewind() => completed = false;

        // The target of a shortcut tween was destroyed (a Unity object that now compares equal to null).
        private bool TargetGone => target is UnityEngine.Object o && o == null;

        // Plays the tween to `time` (its delay included). Answers true when it has ended.
        internal bool Goto(float time)
        {
            if (!active) return true;
            if (TargetGone) { active = false; return true; }
            if (time < delay) return false;
            if (!startedUp)
            {
                startedUp = true;
                Startup();
                DOTween.Fire(onStart);
                if (!active) return true;
            }

            float t = time - delay;
            int loopCount = parent != null && loops < 0 ? 1 : loops;
            int loopIndex;
            float local;
            bool done;
            if (duration <= 0f)
            {
                loopIndex = 0; local = 0f; done = true;
            }
            else if (loopCount < 0)
            {
                loopIndex = (int)(t / duration); local = t - loopIndex * duration; done = false;
            }
            else if (t >= duration * loopCount)
            {
                loopIndex = loopCount - 1; local = duration; done = true;
            }
            else
            {
                loopIndex = (int)(t / duration); local = t - loopIndex * duration; done = false;
            }

            float p = duration <= 0f ? 1f : local / duration;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) p = 1f - p;
            Render(p, loopIndex);

            if (done && !completed)
            {
                completed = true;
                DOTween.Fire(onComplete);
            }
            return done;
        }

        // Jumps to the end (one loop for a tween for ever) and completes.
        internal void Complete()
        {
            if (!active || completed) return;
            if (loops < 0) loops = 1;
            Goto(FullDuration);
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public float length;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastPosition = -1f;
        private int lastLoop = -1;

        internal void AddTween(Tween t)
        {
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { start = duration, length = t.FullDuration, tween = t });
            duration += t.FullDuration;
        }

        internal void AddInterval(float interval) => duration += Math.Max(0f, interval);

        internal void AddCallback(TweenCallback callback) => items.Add(new Item { start = duration, callback = callback });

        internal override void Startup() { }

        internal override void Rewind()
        {
            base.Rewind();
            lastPosition = -1f;
            lastLoop = -1;
            foreach (var item in items)
                if (item.tween != null) { item.tween.Rewind(); }
        }

        internal IEnumerable<Tween> Nested()
        {
            foreach (var item in items) if (item.tween != null) yield return item.tween;
        }

        internal override void Render(float loopPosition, int loopIndex)
        {
            if (loopIndex != lastLoop)
            {
                if (lastLoop >= 0 && loopType == LoopType.Restart)
                {
                    foreach (var item in items) item.tween?.Rewind();
                    lastPosition = -1f;
                }
                lastLoop = loopIndex;
            }

            float position = loopPosition * duration;
            bool forward = position >= lastPosition;
            foreach (var item in items.ToArray())
            {
                float end = item.start + item.length;
                if (item.callback != null)
                {
                    if (forward && item.start > lastPosition && item.start <= position) DOTween.Fire(item.callback);
                    continue;
                }
                var tween = item.tween;
                if (!tween.active) continue;
                if (forward ? position < item.start || lastPosition > end : position > end || lastPosition < item.start) continue;
                tween.Goto(Math.Min(Math.Max(position - item.start, 0f), item.length));
            }
            lastPosition = position;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct FloatOptions { }
}

namespace DG.Tweening.Core
{
    // A tween of one value of type T1: read from the target when the tween starts, written back each frame.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> getter;
        private readonly Action<T1> setter;
        private readonly Func<T1, T1> endFrom;                 // the end value, from the start value
        private readonly Func<T1, T1, float, T1> interpolate;  // (start, end, position)
        private T1 startValue, endValue;

        internal TweenerCore(object target, float duration, Func<T1> getter, Action<T1> setter,
            Func<T1, T1> endFrom, Func<T1, T1, float, T1> interpolate)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.endFrom = endFrom;
            this.interpolate = interpolate;
        }

        internal override void Startup()
        {
            startValue = getter();
            endValue = endFrom(startValue);
        }

        internal override void Render(float loopPosition, int loopIndex) =>
            setter(interpolate(startValue, endValue, loopPosition));
    }
}
