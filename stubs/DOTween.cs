// Stand-in for the DOTween plug-in (DG.Tweening): transform tweens that run on scaled time each
// frame, end exactly on their end value and then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutSine, OutQuad }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal Transform target;
        internal Func<Vector3> get;
        internal Action<Vector3> set;
        internal Vector3 from, to;
        internal bool angles;
        internal float duration;
        float delay, elapsed;
        bool begun;
        Ease ease;
        TweenCallback onComplete;

        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetDelay(float d) { delay = d; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>Advances the tween; true once it is over or its transform is gone.</summary>
        internal bool Step(float dt)
        {
            if (!target) return true;
            if ((delay -= dt) > 0f) return false;
            if (!begun) { begun = true; from = get(); }
            elapsed += dt;
            float k = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            if (k >= 1f)
            {
                set(to);
                onComplete?.Invoke();
                return true;
            }
            float e = ease == Ease.InOutSine ? (1 - Mathf.Cos(k * Mathf.PI)) / 2 : ease == Ease.OutQuad ? 1 - (1 - k) * (1 - k) : k;
            set(angles ? new Vector3(Mathf.LerpAngle(from.x, to.x, e), Mathf.LerpAngle(from.y, to.y, e), Mathf.LerpAngle(from.z, to.z, e))
                       : Vector3.LerpUnclamped(from, to, e));
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly List<Tweener> running = new List<Tweener>();

        static ShortcutExtensions()
        {
            Engine.afterUpdate += () =>
            {
                foreach (var t in running.ToArray()) if (t.Step(Time.deltaTime)) running.Remove(t);
            };
        }

        static Tweener Add(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration, bool angles)
        {
            var tween = new Tweener { target = t, get = get, set = set, to = to, duration = duration, angles = angles };
            running.Add(tween);
            return tween;
        }

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) => Add(t, () => t.position, v => t.position = v, to, duration, false);
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) => Add(t, () => t.localPosition, v => t.localPosition = v, to, duration, false);
        public static Tweener DORotate(this Transform t, Vector3 to, float duration) => Add(t, () => t.eulerAngles, v => t.eulerAngles = v, to, duration, true);
        public static Tweener DOLocalRotate(this Transform t, Vector3 to, float duration) => Add(t, () => t.localEulerAngles, v => t.localEulerAngles = v, to, duration, true);
    }
}
