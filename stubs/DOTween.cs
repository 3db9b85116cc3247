// Stand-in for the tween library (DG.Tweening): tweens that move a value from where it stands to an end
// value over a duration with an ease, sequences that play their tweens one after another, OnComplete,
// and killing by target. Advanced once a frame by the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only three eases, and OutQuad is the default. DOTween's Ease enum has many
    /// more, such as InOutSine and OutBounce.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCirc }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        internal object target;
        internal bool killed, complete;
        internal TweenCallback onComplete;
        public bool IsPlaying() => !killed && !complete;
        public void Kill() => killed = true;

        /// <summary>Advances by dt; returns the time left over once complete.</summary>
        internal abstract float Advance(float dt);

        internal void Finish()
        {
            complete = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        readonly float duration;
        Action<float> apply;
        float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override float Advance(float dt)
        {
            if (apply == null) apply = setup();
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            apply(curve != null ? curve.Evaluate(t) : ease == Ease.Linear ? t
                : ease == Ease.OutCirc ? (float)Math.Sqrt(1 - (t - 1) * (t - 1)) : t * (2 - t));
            return elapsed >= duration ? elapsed - duration : -1;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly Queue<Tween> tweens = new Queue<Tween>();

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            tweens.Enqueue(t);
            return this;
        }

        internal override float Advance(float dt)
        {
            while (tweens.Count > 0)
            {
                var current = tweens.Peek();
                float left = current.killed ? dt : current.Advance(dt);
                if (left < 0) return -1;
                tweens.Dequeue();
                if (!current.killed) current.Finish();
                dt = left;
            }
            return dt;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new Tweener(null, duration, () => { float start = getter(); return p => setter(start + (endValue - start) * p); }));

        public static Sequence Sequence() => Add(new Sequence());

        internal static int Kill(object target)
        {
            var hit = tweens.Where(t => ReferenceEquals(t.target, target)).ToArray();
            foreach (var t in hit) t.Kill();
            return hit.Length;
        }

        internal static void Step()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed && t.target is UnityEngine.Object o && !o) t.Kill();
                if (t.killed) { tweens.Remove(t); continue; }
                if (t.Advance(Time.deltaTime) >= 0)
                {
                    tweens.Remove(t);
                    t.Finish();
                }
            }
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t is Tweener tw) tw.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            if (t is Tweener tw) tw.curve = curve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            DOTween.Add(new Tweener(target, duration, () => { var start = get(); return p => set(Vector3.LerpUnclamped(start, end, p)); }));

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.localScale, v => t.localScale = v, endValue);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, endValue);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            DOTween.Add(new Tweener(t, duration, () =>
            {
                float start = t.position.x;
                return p => t.position = new Vector3(start + (endValue - start) * p, t.position.y, t.position.z);
            }));

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(new Tweener(t, duration, () =>
            {
                var start = t.rotation.eulerAngles;
                var end = start + new Vector3(Delta(start.x, endValue.x), Delta(start.y, endValue.y), Delta(start.z, endValue.z));
                return p => t.rotation = Quaternion.Euler(Vector3.LerpUnclamped(start, end, p));
            }));

        static float Delta(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

        public static Tweener DOColor(this Light light, Color endValue, float duration) =>
            DOTween.Add(new Tweener(light, duration, () =>
            {
                var start = light.color;
                return p => light.color = new Color(start.r + (endValue.r - start.r) * p, start.g + (endValue.g - start.g) * p,
                    start.b + (endValue.b - start.b) * p, start.a + (endValue.a - start.a) * p);
            }));

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration) =>
            DOTween.Add(new Tweener(group, duration, () => { float start = group.alpha; return p => group.alpha = start + (endValue - start) * p; }));

        /// <summary>
        /// This stub ignores the complete argument, so each tween on the target is only marked
        /// killed and stays where it stands. In DOTween, DOKill(true) first completes the tweens
        /// and sends them to their end values.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }
}
