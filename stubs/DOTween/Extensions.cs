// Stand-in for DOTween's extension methods (DG.Tweening): the settings (TweenSettingsExtensions), Kill
// (TweenExtensions), and the shortcuts the game uses on Transform (ShortcutExtensions), on TextMesh Pro text
// (DOTween Pro's ShortcutExtensionsTMPText) and on UI components (DOTweenModuleUI). Each shortcut makes a
// tween of one property of its target; DOLocalMoveX/Y, DOAnchorPosX and DOFade change only their axis or alpha.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// The ease is ignored in this stub, so every tween runs linearly, unlike DOTween, which
        /// shapes the tween's progress with the chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.active) t.id = objectId;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.startedUp) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.startedUp) t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active || t == null || !t.active || t.parent != null || ReferenceEquals(s, t)) return s;
            DOTween.Adopt(t);
            s.AddTween(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.AddCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Kills the tween (after jumping to its end and completing it, with complete). A tween inside a
        // Sequence is the Sequence's to kill.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            DOTween.KillTween(t, complete);
        }
    }

    internal static class Lerp
    {
        public static float Float(float a, float b, float t) => a + (b - a) * t;
        public static Vector2 V2(Vector2 a, Vector2 b, float t) => new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        public static Vector3 V3(Vector3 a, Vector3 b, float t) => new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        public static Color Col(Color a, Color b, float t) => new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));

        public static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        public static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;
        public static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

        public static TweenerCore<T, T, TOptions> Make<T, TOptions>(object target, float duration, Func<T> getter, Action<T> setter,
            Func<T, T> endFrom, Func<T, T, float, T> interpolate) where TOptions : struct
        {
            var t = new TweenerCore<T, T, TOptions>(target, duration, getter, setter, endFrom, interpolate);
            DOTween.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Lerp.Make<Vector3, VectorOptions>(target, duration, () => target.localScale, v => target.localScale = v,
                _ => endValue, Lerp.V3);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Lerp.Make<Vector3, VectorOptions>(target, duration, () => target.position, v => target.position = Lerp.Snap(v, snapping),
                _ => endValue, Lerp.V3);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make<Vector3, VectorOptions>(target, duration, () => target.localPosition,
                v => { var p = target.localPosition; p.x = Lerp.Snap(v.x, snapping); target.localPosition = p; },
                s => new Vector3(endValue, s.y, s.z), Lerp.V3);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make<Vector3, VectorOptions>(target, duration, () => target.localPosition,
                v => { var p = target.localPosition; p.y = Lerp.Snap(v.y, snapping); target.localPosition = p; },
                s => new Vector3(s.x, endValue, s.z), Lerp.V3);

        // The punch ends where it started; nothing is drawn, so the scale stays.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Lerp.Make<Vector3, VectorOptions>(target, duration, () => target.localScale, v => target.localScale = v, s => s, Lerp.V3);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration) =>
            Lerp.Make<Color, ColorOptions>(target, duration, () => target.color, c => target.color = c, _ => endValue, Lerp.Col);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration) =>
            Lerp.Make<Color, ColorOptions>(target, duration, () => target.color,
                c => { var cur = target.color; cur.a = c.a; target.color = cur; },
                s => new Color(s.r, s.g, s.b, endValue), Lerp.Col);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make<float, FloatOptions>(target, duration, () => target.value, v => target.value = Lerp.Snap(v, snapping),
                _ => endValue, Lerp.Float);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Lerp.Make<Vector2, VectorOptions>(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = Lerp.Snap(v, snapping),
                _ => endValue, Lerp.V2);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Lerp.Make<Vector2, VectorOptions>(target, duration, () => target.anchoredPosition,
                v => { var p = target.anchoredPosition; p.x = Lerp.Snap(v.x, snapping); target.anchoredPosition = p; },
                s => new Vector2(endValue, s.y), Lerp.V2);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            Lerp.Make<Color, ColorOptions>(target, duration, () => target.color,
                c => { var cur = target.color; cur.a = c.a; target.color = cur; },
                s => new Color(s.r, s.g, s.b, endValue), Lerp.Col);
    }
}
