// Stand-in for the DOTween library's transform tweens, advanced by the engine's frames (Unity engine is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only two eases, while DOTween's Ease has many more, such as Linear and
    /// InOutSine.
    /// </summary>
    public enum Ease { OutQuad, OutBack }

    public abstract class Tween
    {
        internal UnityEngine.Object m_target;
        internal float m_duration, m_delay, m_elapsed;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onComplete;
        internal bool m_started, m_done;

        internal abstract void Begin();
        internal abstract void Apply(float eased);

        internal void Kill()
        {
            m_done = true;
            TweenManager.s_tweens.Remove(this);
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class Vector3Tweener : Tweener
    {
        internal Func<Vector3> m_get;
        internal Action<Vector3> m_set;
        internal Vector3 m_from, m_to;

        internal override void Begin() => m_from = m_get();

        internal override void Apply(float eased)
        {
            m_set(Vector3.LerpUnclamped(m_from, m_to, eased));
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();

        internal static void Step(float dt)
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (t.m_done) continue;
                if (!t.m_target) { t.Kill(); continue; }
                t.m_elapsed += dt;
                if (t.m_elapsed < t.m_delay - 1e-4f) continue;
                if (!t.m_started) { t.m_started = true; t.Begin(); }
                float p = t.m_duration <= 0 ? 1f : Math.Max(0f, (t.m_elapsed - t.m_delay) / t.m_duration);
                if (p > 0.9999f) p = 1f;
                t.Apply(Evaluate(t.m_ease, p));
                if (p < 1f) continue;
                t.Kill();
                try { t.m_onComplete?.Invoke(); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Add(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration)
        {
            var t = new Vector3Tweener { m_target = target, m_get = get, m_set = set, m_to = to, m_duration = duration };
            TweenManager.s_tweens.Add(t);
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Add(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Add(target, () => target.position, v => target.position = v, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
    }
}
