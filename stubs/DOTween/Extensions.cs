// Stand-in for DOTween's extension methods: the shortcuts that create tweens on a Transform, an Image
// and a CanvasGroup (the target is the receiver), the per-target DOKill/DOPause/DOPlay, the settings
// (SetEase, SetLoops, SetUpdate, OnComplete, Append, AppendCallback) and Pause/Play/Kill.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static T Make<T>(T tween, Component target, float duration) where T : Tweener
        {
            tween.target = target;
            tween.duration = duration;
            return tween;
        }

        private static float Lerp(float a, float b, float f) => a + (b - a) * f;

        /// <summary>A Vector3 tween of the chosen axes; the other axes keep their live value.</summary>
        private static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Transform t, Func<Vector3> get, Action<Vector3> set,
            Vector3 end, float duration, bool x, bool y, bool z)
        {
            var tween = Make(new TweenerCore<Vector3, Vector3, VectorOptions>(), t, duration);
            Vector3 start = default;
            tween.startup = () => start = get();
            tween.apply = f =>
            {
                var v = get();
                if (x) v.x = Lerp(start.x, end.x, f);
                if (y) v.y = Lerp(start.y, end.y, f);
                if (z) v.z = Lerp(start.z, end.z, f);
                set(v);
            };
            return tween;
        }

        /// <summary>
        /// This stub ignores the snapping argument, whereas DOTween rounds the tweened values to
        /// whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration,
            bool snapping = false) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, true, true, true);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0, 0), duration, true, false, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration,
            bool snapping = false) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration, false, true, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, true, true, true);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, true, true, true);

        /// <summary>FastBeyond360: from the current angles (z taken in 0..360) to the end angles, the full way.</summary>
        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform t, Func<Vector3> get, Action<Vector3> set,
            Vector3 end, float duration)
        {
            var tween = Make(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(), t, duration);
            Vector3 start = default;
            tween.startup = () =>
            {
                start = get();
                start.z = ((start.z % 360) + 360) % 360;
            };
            tween.apply = f => set(new Vector3(Lerp(start.x, end.x, f), Lerp(start.y, end.y, f), Lerp(start.z, end.z, f)));
            return tween;
        }

        /// <summary>
        /// This stub ignores the RotateMode argument: every mode lerps each Euler angle from start
        /// to end, with z first wrapped into 0..360. DOTween's default Fast mode takes the shortest
        /// way round instead.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            Rotate(target, () => target.rotation.euler, v => target.rotation = Quaternion.Euler(v.x, v.y, v.z), endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            Rotate(target, () => target.mLocalEuler, v => target.mLocalEuler = v, endValue, duration);

        public static int DOKill(this Component target, bool complete = false)
        {
            var list = TweenPlayer.Of(target);
            foreach (var tween in list) TweenPlayer.Kill(tween, complete);
            return list.Count;
        }

        public static int DOPause(this Component target)
        {
            var list = TweenPlayer.Of(target).FindAll(t => !t.paused);
            foreach (var tween in list) tween.paused = true;
            return list.Count;
        }

        public static int DOPlay(this Component target)
        {
            var list = TweenPlayer.Of(target).FindAll(t => t.paused);
            foreach (var tween in list) tween.paused = false;
            return list.Count;
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(Component target, Func<Color> get, Action<Color> set,
            Color end, float duration)
        {
            var tween = Make(new TweenerCore<Color, Color, ColorOptions>(), target, duration);
            Color start = default;
            tween.startup = () => start = get();
            tween.apply = f => set(new Color(Lerp(start.r, end.r, f), Lerp(start.g, end.g, f), Lerp(start.b, end.b, f), Lerp(start.a, end.a, f)));
            return tween;
        }

        internal static TweenerCore<float, float, FloatOptions> FloatTween(Component target, Func<float> get, Action<float> set,
            float end, float duration)
        {
            var tween = Make(new TweenerCore<float, float, FloatOptions>(), target, duration);
            float start = 0;
            tween.startup = () => start = get();
            tween.apply = f => set(Lerp(start, end, f));
            return tween;
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) =>
            ShortcutExtensions.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ShortcutExtensions.FloatTween(target, () => target.alpha, a => target.alpha = a, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t.loopType);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// This stub ignores the UpdateType, whereas DOTween uses it to choose which Unity update
        /// loop advances the tween.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t == null || t.killed || t.parent != null || s.started) return s;
            t.parent = s;
            TweenPlayer.Active.Remove(t);
            s.Add(t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s.started) return s;
            s.Add(null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.paused = true;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.paused = false;
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) TweenPlayer.Kill(t, complete);
        }
    }
}
