// Stand-in for DOTween (the tweening library): the settings and control extensions of tweens, and
// the shortcut tweens of transforms, UI graphics and canvas groups.
using System;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.m_ease = ease; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.m_started) { t.m_delay = Math.Max(0f, delay); }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t == null ? t : SetLoops(t, loops, t.m_loopType);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null) { return t; }
            t.m_loops = loops < 0 ? (t.m_parent != null ? 1 : -1) : Math.Max(1, loops);
            t.m_loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) { t.m_independent = isIndependentUpdate; }
            return t;
        }

        /// <summary>
        /// updateType is ignored here; DOTween runs the tween in the normal, late, fixed or manual
        /// update it names.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            return SetUpdate(t, isIndependentUpdate);
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) { t.m_onComplete = action; }
            return t;
        }

        /// <summary>Tweens from the given value to the current one; the target jumps to the given value now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t?.DoFrom();
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.m_killed) { t.m_playing = true; }
            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && !t.m_killed;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.m_killed && t.m_playing && !t.m_complete;
        }

        /// <summary>A yield instruction for an engine coroutine that waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitWhile(() => t != null && !t.m_killed && !t.m_complete);
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) { d -= 360f; }
            else if (d < -180f) { d += 360f; }
            return d;
        }

        private static Vector3 ShortestEuler(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        /// <summary>
        /// snapping is ignored here; DOTween rounds the values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Func<Quaternion> get = () => local ? target.localRotation : target.rotation;
            Action<Quaternion> set = q => { if (local) { target.localRotation = q; } else { target.rotation = q; } };
            if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
            {
                Func<Vector3, Vector3, float, Vector3> lerp = mode == RotateMode.Fast ? ShortestEuler : Lerp;
                return Tweener.Create(target, () => get().eulerAngles, v => set(Quaternion.Euler(v)), endValue, duration, lerp);
            }
            // Axis-add modes turn by the given angles from the start rotation, about local or world axes.
            var tweener = new Tweener(target, duration);
            Quaternion start = Quaternion.identity;
            tweener.m_startup = () => { start = get(); };
            tweener.m_apply = e =>
            {
                Quaternion turn = Quaternion.Euler(endValue * e);
                set(mode == RotateMode.LocalAxisAdd ? start * turn : turn * start);
            };
            DOTween.Add(tweener);
            return tweener;
        }

        /// <summary>Moves along a path from the current position through the waypoints, at constant speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // gizmoColor is ignored here; DOTween draws the path in the editor in that color.
            var tweener = new Tweener(target, duration);
            Path route = null;
            tweener.m_startup = () =>
            {
                var points = new Vector3[path.Length + 1];
                points[0] = target.position;
                Array.Copy(path, 0, points, 1, path.Length);
                route = new Path(pathType, points, resolution);
            };
            tweener.m_apply = e => target.position = route.GetPoint(e);
            DOTween.Add(tweener);
            return tweener;
        }

        /// <summary>Shakes the scale randomly around its start, fading out, and ends back at the start.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            // randomness is ignored here; DOTween uses it to spread the shake directions.
            var tweener = new Tweener(target, duration);
            Vector3 start = Vector3.one;
            Vector3[] offsets = null;
            tweener.m_startup = () =>
            {
                start = target.localScale;
                int shakes = Math.Max(2, (int)Math.Round(vibrato * duration));
                offsets = new Vector3[shakes + 1];
                for (int i = 1; i < shakes; i++)
                {
                    float power = strength * (fadeOut ? 1f - (float)i / shakes : 1f);
                    offsets[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * power;
                }
            };
            tweener.m_apply = e =>
            {
                float f = Mathf.Clamp01(e) * (offsets.Length - 1);
                int i = Math.Min((int)f, offsets.Length - 2);
                target.localScale = start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], f - i);
            };
            DOTween.Add(tweener);
            return tweener;
        }

        /// <summary>Punches the scale towards start + punch, springing back and forth to the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var tweener = new Tweener(target, duration);
            Vector3 start = Vector3.one;
            tweener.m_startup = () => { start = target.localScale; };
            tweener.m_apply = e =>
            {
                float t = Mathf.Clamp01(e);
                float swing = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato));
                if (swing < 0f) { swing *= Mathf.Clamp01(elasticity); }
                target.localScale = start + punch * (swing * (1f - t));
            };
            DOTween.Add(tweener);
            return tweener;
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweener.Create(target, () => target.color, c => target.color = c, endValue, duration, LerpColor);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.alpha, a => target.alpha = a, endValue, duration, Mathf.LerpUnclamped);
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
