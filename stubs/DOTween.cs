// Stand-in for the DOTween plug-in: the shortcut tweens, settings and eases that the game uses.
// Tweens advance with the engine's frame loop, take their start value when their delay ends,
// ease as named (OutQuad unless set), and call OnComplete when done. A tween whose target was
// destroyed is dropped, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here. DOTween's Ease also has InOutSine, the bounce eases and many
    /// more, so from OutSine on these numeric values do not match DOTween's.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutCirc,
        OutBack,
        OutElastic
    }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f, period;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, killed;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener To<T>(Component target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener { target = target, duration = duration };
            T start = default(T);
            t.begin = () => start = getter();
            t.apply = f => setter(lerp(start, end, f));
            tweens.Add(t);
            return t;
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || t.target != target)
                    continue;
                if (complete)
                    Finish(t);
                t.killed = true;
                count++;
            }
            tweens.RemoveAll(t => t.killed);
            return count;
        }

        internal static void KillAll()
        {
            // Internal and without arguments here, and it drops tweens without calling OnComplete.
            // DOTween's public KillAll(bool complete = false) can complete them first and returns
            // the number killed.
            tweens.Clear();
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                    continue;
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.killed = true;
                    continue;
                }
                t.elapsed += deltaTime;
                if (t.elapsed < t.delay)
                    continue;
                if (!t.started)
                {
                    t.started = true;
                    t.begin();
                }
                float position = t.duration <= 0 ? 1 : Math.Min(1, (t.elapsed - t.delay) / t.duration);
                t.apply(Evaluate(t.ease, position, t.overshoot, t.period));
                if (position >= 1)
                    Finish(t);
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Finish(Tween t)
        {
            if (t.killed)
                return;
            t.killed = true;
            if (!t.started)
            {
                t.started = true;
                t.begin();
            }
            t.apply(1);
            if (t.onComplete != null)
            {
                try
                {
                    // An OnComplete error is always caught and logged here as an exception.
                    // DOTween catches callback errors only in safe mode, logging a warning, and
                    // otherwise lets them propagate.
                    t.onComplete();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        /// <summary>Eased progress for a linear position from 0 to 1.</summary>
        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((overshoot + 1) * t + overshoot) + 1;
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1)
                        return t <= 0 ? 0 : 1;
                    float p = period == 0 ? 0.3f : period, a = overshoot, s;
                    if (a < 1)
                    {
                        a = 1;
                        s = p / 4;
                    }
                    else
                    {
                        s = p / (2 * (float)Math.PI) * (float)Math.Asin(1 / a);
                    }
                    return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) + 1;
                default:
                    return -t * (t - 2);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            return DOTween.To(target, getter, setter, end, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            // DOTween's DOMoveY also takes an optional snapping flag that rounds values to
            // integers; this stub has no such argument.
            return DOTween.To(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        /// <summary>FastBeyond360 turns the full way given; Fast takes the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(target, () => Start(target.eulerAngles, endValue, mode), v => target.eulerAngles = v, endValue, duration);
        }

        static Vector3 Start(Vector3 from, Vector3 to, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360)
                return from;
            Func<float, float, float> near = (f, t) => t - ((t - f) % 360 + 540) % 360 + 180;
            return new Vector3(near(from.x, to.x), near(from.y, to.y), near(from.z, to.z));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            // As with DOMoveY, DOTween's optional snapping argument is missing here.
            return DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.overshoot = overshoot;
            return t.SetEase(ease);
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.period = period;
            return t.SetEase(ease, amplitude);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
