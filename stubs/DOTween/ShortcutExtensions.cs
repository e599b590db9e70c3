// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* methods src/ calls.
using System;
using UnityEngine;
using static DG.Tweening.DOTween;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        static readonly System.Random rnd = new System.Random();

        /// <summary>
        /// These values give DOShakePosition its uniform x/y jitter, and that method ignores its
        /// vibrato, randomness and snapping arguments, which in DOTween set how many shakes there
        /// are, how far their directions spread and whether values round to whole numbers.
        /// </summary>
        static float R() => (float)rnd.NextDouble() * 2 - 1;

        // Damped oscillation ending on 0; elasticity scales the swings back past the start.
        static float Punch(float k, int vibrato, float elasticity) {
            float s = k >= 1 ? 0 : Mathf.Sin(k * vibrato * Mathf.PI) * (1 - k);
            return s < 0 ? s * elasticity : s;
        }

        static float Wrap(float a) => ((a % 360) + 540) % 360 - 180;

        static Tween Pos(Transform t, Vector3 end, float d, Func<Vector3, Vector3, float, Vector3> lerp) =>
            Make(t, () => t.localPosition, v => t.localPosition = v, end, d, lerp);

        static Tween Scale(Transform t, Vector3 end, float d, Func<Vector3, Vector3, float, Vector3> lerp) =>
            Make(t, () => t.localScale, v => t.localScale = v, end, d, lerp);

        public static Tween DOLocalMove(this Transform t, Vector3 end, float d) => Pos(t, end, d, L3);

        public static Tween DOLocalMoveX(this Transform t, float end, float d) =>
            F(t, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, end, d);

        public static Tween DOLocalMoveY(this Transform t, float end, float d) =>
            F(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, end, d);

        public static Tween DOLocalMoveZ(this Transform t, float end, float d) =>
            F(t, () => t.localPosition.z, v => { var p = t.localPosition; p.z = v; t.localPosition = p; }, end, d);

        public static Tween DOScale(this Transform t, Vector3 end, float d) => Scale(t, end, d, L3);

        public static Tween DOScale(this Transform t, float end, float d) => Scale(t, new Vector3(end, end, end), d, L3);

        public static Tween DOScaleX(this Transform t, float end, float d) =>
            F(t, () => t.localScale.x, v => { var s = t.localScale; s.x = v; t.localScale = s; }, end, d);

        // Tweens Euler angles: Fast takes the short way round, LocalAxisAdd adds end to the start.
        public static Tween DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, d, (a, b, k) => L3(a,
                mode == RotateMode.LocalAxisAdd ? a + b
                : mode == RotateMode.Fast ? a + new Vector3(Wrap(b.x - a.x), Wrap(b.y - a.y), Wrap(b.z - a.z)) : b, k));

        /// <summary>
        /// This tweens the local Euler angles the same way as DOLocalRotate, whereas DOTween's
        /// DORotate tweens the world rotation, so the two differ whenever the parent is rotated.
        /// </summary>
        public static Tween DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) => t.DOLocalRotate(end, d, mode);

        public static Tween DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1) =>
            Scale(t, punch, d, (a, b, k) => L3(a, a + b, Punch(k, vibrato, elasticity)));

        public static Tween DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1) =>
            Pos(t, punch, d, (a, b, k) => L3(a, a + b, Punch(k, vibrato, elasticity)));

        // Random x/y jitter every frame, back on the start at the end.
        public static Tween DOShakePosition(this Transform t, float d, float strength, int vibrato, float randomness, bool snapping, bool fadeOut) =>
            Pos(t, Vector3.zero, d, (a, b, k) => k >= 1 ? a : a + new Vector3(R(), R(), 0) * (strength * (fadeOut ? 1 - k : 1)));

        // Straight segments from the start through the waypoints, equal time each.
        public static Tween DOLocalPath(this Transform t, Vector3[] path, float d, PathType type, PathMode mode) =>
            Pos(t, Vector3.zero, d, (a, b, k) => {
                // The path type and mode are ignored, so the path runs in straight segments and
                // each waypoint gets an equal share of the time, whereas DOTween's CatmullRom
                // curves through the waypoints.
                float f = Mathf.Clamp01(k) * path.Length;
                int i = Math.Min((int)f, path.Length - 1);
                return L3(i == 0 ? a : path[i - 1], path[i], f - i);
            });

        public static Tween DOSizeDelta(this RectTransform t, Vector2 end, float d) =>
            Make(t, () => t.sizeDelta, v => t.sizeDelta = v, end, d, L2);

        public static Tween DOAnchorMax(this RectTransform t, Vector2 end, float d) =>
            Make(t, () => t.anchorMax, v => t.anchorMax = v, end, d, L2);

        public static Tween DOPunchAnchorPos(this RectTransform t, Vector2 punch, float d, int vibrato = 10) =>
            Make(t, () => t.anchoredPosition, v => t.anchoredPosition = v, punch, d, (a, b, k) => L2(a, a + b, Punch(k, vibrato, 1)));

        public static Tween DOFloat(this Material m, float end, string property, float d) =>
            F(m, () => m.GetFloat(property), v => m.SetFloat(property, v), end, d);

        public static Tween DOColor(this Material m, Color end, string property, float d) =>
            Make(m, () => m.GetColor(property), v => m.SetColor(property, v), end, d, LC);

        public static void DOKill(this Component target, bool complete = false) => Kill(target, complete);
        public static void DOKill(this Material target, bool complete = false) => Kill(target, complete);
    }

    public static class ShortcutExtensions43 {
        public static Tween DOColor(this SpriteRenderer s, Color end, float d) =>
            Make(s, () => s.color, v => s.color = v, end, d, LC);

        public static Tween DOFade(this SpriteRenderer s, float end, float d) =>
            F(s, () => s.color.a, v => { var c = s.color; c.a = v; s.color = c; }, end, d);
    }
}
