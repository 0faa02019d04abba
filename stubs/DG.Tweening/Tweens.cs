// Stand-in for the tween library: linear tweens ticked by the stand-in engine's frames. Not the game.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        Action onComplete;

        Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
        }

        internal static Tween Start(float duration, Action<float> apply)
        {
            var t = new Tween(duration, apply);
            running.Add(t);
            return t;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal static void Tick(float dt)
        {
            foreach (var t in running.ToArray())
            {
                t.elapsed += dt;
                // Progress here is linear, elapsed over duration and capped at 1, and a duration
                // of 0 or less ends on the first tick; DOTween's own tweens ease with OutQuad
                // unless told otherwise.
                float k = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                t.apply(k);
                if (k < 1) continue;
                running.Remove(t);
                t.onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = getter();
            return Tween.Start(duration, k => setter(from + (endValue - from) * k));
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, Action callback) => Tween.Start(delay, k => { }).OnComplete(callback);
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = target.rotation, to = Quaternion.Euler(endValue);
            return Tween.Start(duration, k => target.rotation = Quaternion.Slerp(from, to, k));
        }

        public static Tween DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.z;
            return Tween.Start(duration, k => target.position.z = from + (endValue - from) * k);
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            return Tween.Start(duration, k => target.color.a = from + (endValue - from) * k);
        }
    }
}
