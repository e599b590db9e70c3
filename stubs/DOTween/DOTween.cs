// Stand-in for DOTween (DG.Tweening): tweens that run once per frame on simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease { Linear, InBack, OutBack, InQuart, InQuint, OutQuint, InOutSine, InOutQuad, InElastic, OutElastic, OutBounce }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum PathType { CatmullRom }
    public enum PathMode { Full3D }

    // A running tween: begin() reads the start value, apply(k) sets the value at eased progress k.
    public class Tween {
        internal object target;
        internal float duration, delay, time;
        internal int loops = 1;
        internal bool killed;
        internal Func<float, float> ease = t => 1 - (1 - t) * (1 - t); // OutQuad, DOTween's default
        internal Action begin, onComplete;
        internal Action<float> apply;

        // Advances by dt; true once the last loop has ended.
        internal bool Step(float dt) {
            if ((delay -= dt) > 0) return false;
            dt = Math.Min(dt, -delay);
            delay = 0;
            begin?.Invoke(); // first step after the delay: read the start value
            begin = null;
            time += dt;
            for (; loops != 1 && duration > 0 && time >= duration; time -= duration)
                if (loops > 0) loops--;
            float t = duration > 0 ? Math.Min(time / duration, 1) : 1;
            apply(ease(t));
            return t >= 1;
        }
    }

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        class Runner : MonoBehaviour {
            void Update() {
                float dt = Time.deltaTime;
                foreach (var tw in tweens.ToArray()) {
                    if (tw.killed) continue;
                    if (tw.target is UnityEngine.Object o && !o) tw.killed = true;
                    else if (tw.Step(dt)) { tw.killed = true; tw.onComplete?.Invoke(); }
                }
                tweens.RemoveAll(tw => tw.killed);
            }
        }

        internal static Tween Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp) {
            if (!runner) {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            T from = default;
            var tw = new Tween { target = target, duration = duration, begin = () => from = get() };
            tw.apply = k => set(lerp(from, end, k));
            tweens.Add(tw);
            return tw;
        }

        // Unclamped lerps that land exactly on b at k = 1.
        internal static float L(float a, float b, float k) => k == 1 ? b : a + (b - a) * k;
        internal static Vector2 L2(Vector2 a, Vector2 b, float k) => new Vector2(L(a.x, b.x, k), L(a.y, b.y, k));
        internal static Vector3 L3(Vector3 a, Vector3 b, float k) => new Vector3(L(a.x, b.x, k), L(a.y, b.y, k), L(a.z, b.z, k));
        internal static Color LC(Color a, Color b, float k) => new Color(L(a.r, b.r, k), L(a.g, b.g, k), L(a.b, b.b, k), L(a.a, b.a, k));

        internal static Tween F(object t, Func<float> get, Action<float> set, float end, float d) => Make(t, get, set, end, d, L);

        public static Tween To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, L2);

        public static Tween ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration) =>
            F(null, () => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);

        // Stops the target's tweens; complete first sets each to its end value and runs its OnComplete.
        internal static void Kill(object target, bool complete) {
            foreach (var tw in tweens.ToArray())
                if (tw.target == target && !tw.killed) {
                    tw.killed = true;
                    if (!complete) continue;
                    tw.begin?.Invoke();
                    tw.apply(tw.ease(1));
                    tw.onComplete?.Invoke();
                }
        }

        const float S = 1.70158f, C = 2 * Mathf.PI / 3, N = 7.5625f, D = 2.75f;

        internal static float Eval(Ease e, float t) => t >= 1 ? 1 : e switch {
            Ease.InBack => t * t * ((S + 1) * t - S),
            Ease.OutBack => 1 - Eval(Ease.InBack, 1 - t),
            Ease.InQuart => t * t * t * t,
            Ease.InQuint => t * t * t * t * t,
            Ease.OutQuint => 1 - Eval(Ease.InQuint, 1 - t),
            Ease.InOutSine => (1 - Mathf.Cos(Mathf.PI * t)) / 2,
            Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
            Ease.InElastic => t <= 0 ? 0 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * C),
            Ease.OutElastic => 1 - Eval(Ease.InElastic, 1 - t),
            Ease.OutBounce => t < 1 / D ? N * t * t
                : t < 2 / D ? N * (t - 1.5f / D) * (t - 1.5f / D) + 0.75f
                : t < 2.5f / D ? N * (t - 2.25f / D) * (t - 2.25f / D) + 0.9375f
                : N * (t - 2.625f / D) * (t - 2.625f / D) + 0.984375f,
            _ => t
        };
    }

    public static class TweenSettingsExtensions {
        public static Tween SetEase(this Tween t, Ease ease) { t.ease = k => DOTween.Eval(ease, k); return t; }
        public static Tween SetEase(this Tween t, AnimationCurve curve) { if (curve != null) t.ease = curve.Evaluate; return t; }
        public static Tween SetDelay(this Tween t, float delay) { t.delay = delay; return t; }
        public static Tween SetLoops(this Tween t, int loops) { t.loops = loops; return t; }
        public static Tween SetTarget(this Tween t, object target) { t.target = target; return t; }
        public static Tween OnComplete(this Tween t, Action action) { t.onComplete = action; return t; }
    }
}
