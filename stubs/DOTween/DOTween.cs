// Stand-in for DOTween (DG.Tweening): tweens that really interpolate over the engine's frames, with
// eases, loops, sequences, speed-based tweens, OnComplete, Restart and Kill, and the shortcut
// methods the game calls. A tween whose target is destroyed, or whose setter throws, is killed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a vector tween; the game only imports this namespace.</summary>
    public struct VectorOptions
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration, delay, elapsed, delayElapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, speedBased, started, playing = true, complete, killed, nested;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        /// <summary>Captures the start value, when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Sets the value for a share of one loop, already eased.</summary>
        internal abstract void Apply(float t, int loop);

        internal void Update(float dt)
        {
            if (killed || !playing) return;
            if (!ReferenceEquals(target, null) && !target)
            {
                Kill();
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started) { Startup(); started = true; }
            elapsed += dt;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            if (elapsed >= total)
            {
                elapsed = total;
                Goto(total);
                complete = true;
                playing = false;
                onComplete?.Invoke();
                if (autoKill) Kill();
            }
            else Goto(elapsed);
        }

        internal void Goto(float position)
        {
            if (!started) { Startup(); started = true; }
            int loop;
            float t;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            if (duration <= 0f || position >= total)
            {
                loop = Math.Max(loops, 1) - 1;
                t = 1f;
            }
            else
            {
                loop = (int)(position / duration);
                t = (position - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(Evaluate(ease, t), loop);
        }

        static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                default: return t * (2 - t);
            }
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { Goto(FullDuration); onComplete?.Invoke(); }
            killed = true;
            DOTween.active.Remove(this);
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed) return;
            elapsed = 0f;
            delayElapsed = includeDelay ? 0f : delay;
            complete = false;
            playing = true;
            if (started) Goto(0f);
            if (!nested && !DOTween.active.Contains(this)) DOTween.active.Add(this);
        }

        public bool IsActive() { return !killed; }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        internal Func<T, T, float> distance;
        T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.active.Add(this);
        }

        internal override void Startup()
        {
            startValue = getter();
            if (speedBased && distance != null) duration = duration > 0 ? distance(startValue, endValue) / duration : 0f;
        }

        internal override void Apply(float t, int loop)
        {
            setter(lerp(startValue, endValue, t));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();
        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.active.Add(this);
        }

        public Sequence Append(Tween t)
        {
            Adopt(duration, t);
            duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        void Adopt(float at, Tween t)
        {
            DOTween.active.Remove(t);
            t.nested = true;
            children.Add(new KeyValuePair<float, Tween>(at, t));
        }

        internal override void Startup() { }

        internal override void Apply(float t, int loop)
        {
            float position = t * duration;
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var c = children[i];
                if (position < c.Key && c.Value.started) c.Value.Goto(0f);
            }
            // Children are only moved through Goto, which invokes no callbacks, so a child's own
            // OnComplete never runs inside a sequence, while DOTween calls a nested tween's
            // callbacks as the sequence passes it.
            foreach (var c in children)
                if (position >= c.Key) c.Value.Goto(Math.Min(position - c.Key - c.Value.delay, c.Value.duration * Math.Max(c.Value.loops, 1)));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        public static float timeScale = 1f;

        static DOTween()
        {
            // Tweens advance in the engine's late frame, whereas DOTween's default update type
            // runs them in Update, so a tween's value can lag one step behind other Update code.
            Host.LateFrame += UpdateAll;
            Host.OnReset(() => active.Clear());
        }

        static void UpdateAll()
        {
            foreach (var t in active.ToArray())
            {
                try
                {
                    t.Update(Time.deltaTime * timeScale);
                }
                catch (Exception)
                {
                    t.Kill();
                }
            }
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t) { distance = (a, b) => Math.Abs(b - a) };
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t) { distance = (a, b) => (b - a).magnitude };
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Lerp) { distance = Vector3.Distance };
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Target(Tweener t, UnityEngine.Object target)
        {
            t.target = target;
            return t;
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return Target(DOTween.To(() => g.color, c => g.color = c, endValue, duration), g);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Target(DOTween.To(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration), g);
        }

        public static Tweener DOScale(this Transform tr, float endValue, float duration)
        {
            return tr.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform tr, Vector3 endValue, float duration)
        {
            return Target(DOTween.To(() => tr.localScale, s => tr.localScale = s, endValue, duration), tr);
        }

        /// <summary>
        /// snapping is ignored and the size is never rounded, while DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform rt, Vector2 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => rt.sizeDelta, s => rt.sizeDelta = s, endValue, duration), rt);
        }

        /// <summary>
        /// snapping is ignored here, as in DOLocalMoveY below, while DOTween rounds the position to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform tr, Vector3 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => tr.localPosition, p => tr.localPosition = p, endValue, duration), tr);
        }

        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => tr.localPosition.y, y => { var p = tr.localPosition; p.y = y; tr.localPosition = p; }, endValue, duration), tr);
        }

        /// <summary>LocalAxisAdd turns by the angles given from where the transform is; the other modes turn to them.</summary>
        public static Tweener DOLocalRotate(this Transform tr, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = Quaternion.identity;
            Vector3 startEuler = Vector3.zero;
            var t = new TweenerCore<float>(() =>
            {
                start = tr.localRotation;
                startEuler = tr.localEulerAngles;
                return 0f;
            }, share =>
            {
                // Outside LocalAxisAdd the Euler angles are lerped one by one, so from 350 to 10
                // degrees the transform turns back through 340 degrees, where DOTween's Fast mode
                // takes the short 20-degree way.
                if (mode == RotateMode.LocalAxisAdd) tr.localRotation = start * Quaternion.Euler(endValue * share);
                else tr.localEulerAngles = DOTween.Lerp(startEuler, endValue, share);
            }, 1f, duration, (a, b, s) => a + (b - a) * s);
            t.distance = (a, b) => endValue.magnitude;
            return Target(t, tr);
        }
    }
}
