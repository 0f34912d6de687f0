// Stand-in for DOTween's tween types and its update loop (DG.Tweening, DG.Tweening.Core,
// DG.Tweening.Plugins.Options): tweens really interpolate their targets each frame in the player loop's
// tween step, with the eases Linear, OutQuad (the default) and OutCubic, Restart and Yoyo loops,
// sequences, pause/play/kill and onComplete; a tween whose target was destroyed is killed silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist here, while DOTween has many more; OutQuad is the default ease in
    /// both.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutCubic
    }

    /// <summary>
    /// DOTween also has an Incremental loop type, which is absent here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only Normal exists here; DOTween also offers Late, Fixed and Manual updates.
    /// </summary>
    public enum UpdateType
    {
        Normal
    }

    /// <summary>
    /// Only FastBeyond360 exists here; DOTween also has Fast, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        FastBeyond360
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal Component target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool independentUpdate;
        internal bool paused, killed, complete, started;
        internal Sequence parent;
        internal float elapsed;
        internal int completedLoops;

        internal Tween()
        {
            TweenPlayer.Active.Add(this);
        }

        /// <summary>True when the target is gone: the tween is then killed silently (safe mode).</summary>
        internal virtual bool TargetLost => !ReferenceEquals(target, null) && !target;

        /// <summary>Advances by dt; returns the time left over when the tween ended in this call, else -1.</summary>
        internal abstract float Advance(float dt);

        /// <summary>Jumps to the end at once (Kill(true), DOKill(true)); nested callbacks run.</summary>
        internal abstract void Finish();
    }

    public abstract class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener()
        {
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutCubic:
                    t -= 1;
                    return t * t * t + 1;
                default:
                    return -t * (t - 2);
            }
        }

        /// <summary>Puts the target at position p (0..1 of the duration) of the given loop.</summary>
        private void Set(float p, int loop)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            apply(Evaluate(ease, p));
        }

        private void Begin()
        {
            if (started) return;
            started = true;
            startup?.Invoke();
        }

        internal override float Advance(float dt)
        {
            Begin();
            elapsed += dt;
            if (duration <= 0)
            {
                completedLoops++;
                Set(1, 0);
                return loops >= 0 && completedLoops >= loops ? elapsed : -1;
            }
            if (loops < 0 && elapsed >= duration)
            {
                int whole = (int) (elapsed / duration);
                completedLoops = (completedLoops + whole) % 2;
                elapsed -= whole * duration;
            }
            while (elapsed >= duration)
            {
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    float left = elapsed - duration;
                    elapsed = duration;
                    Set(1, completedLoops - 1);
                    return left;
                }
                elapsed -= duration;
            }
            Set(elapsed / duration, completedLoops);
            return -1;
        }

        internal override void Finish()
        {
            Begin();
            int last = loops > 0 ? loops - 1 : 0;
            elapsed = duration;
            Set(1, last);
        }
    }

    /// <summary>
    /// A sequence here plays its entries one after another and ignores its own loops. DOTween
    /// instead places children on a timeline where they can overlap (Join, Insert) and can loop the
    /// whole sequence.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> tweens = new List<Tween>();
        internal readonly List<TweenCallback> callbacks = new List<TweenCallback>();
        private int index;

        internal Sequence()
        {
        }

        internal void Add(Tween tween, TweenCallback callback)
        {
            tweens.Add(tween);
            callbacks.Add(callback);
        }

        internal override float Advance(float dt)
        {
            started = true;
            while (index < tweens.Count)
            {
                var tween = tweens[index];
                if (tween == null)
                {
                    index++;
                    TweenPlayer.Call(callbacks[index - 1]);
                    if (killed) return -1;
                    continue;
                }
                if (tween.killed || tween.complete)
                {
                    index++;
                    continue;
                }
                if (tween.TargetLost)
                {
                    TweenPlayer.KillSilently(this);
                    return -1;
                }
                float left = tween.Advance(dt);
                if (left < 0) return -1;
                tween.complete = true;
                index++;
                TweenPlayer.Call(tween.onComplete);
                if (killed) return -1;
                dt = left;
            }
            return dt;
        }

        internal override void Finish()
        {
            started = true;
            while (index < tweens.Count && !killed)
            {
                var tween = tweens[index++];
                if (tween == null)
                {
                    TweenPlayer.Call(callbacks[index - 1]);
                    continue;
                }
                if (tween.killed || tween.complete || tween.TargetLost) continue;
                tween.Finish();
                tween.complete = true;
                TweenPlayer.Call(tween.onComplete);
            }
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Unlike DOTween's PlayingTweens, this takes no list to fill; like it, it returns null
        /// when nothing is playing.
        /// </summary>
        public static List<Tween> PlayingTweens()
        {
            var list = TweenPlayer.Active.FindAll(t => t.parent == null && !t.paused && !t.killed && !t.complete);
            return list.Count > 0 ? list : null;
        }

        public static Sequence Sequence() => new Sequence();
    }

    /// <summary>DOTween's update loop, run in the frame's tween step.</summary>
    internal static class TweenPlayer
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Scene.TweenSteps.Add(Step);
        }

        private static void Step()
        {
            foreach (var tween in Active.ToArray())
            {
                if (tween.killed || tween.complete || tween.parent != null)
                {
                    Active.Remove(tween);
                    continue;
                }
                if (tween.paused) continue;
                if (tween.TargetLost)
                {
                    KillSilently(tween);
                    continue;
                }
                float left;
                try
                {
                    left = tween.Advance(tween.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    KillSilently(tween);
                    continue;
                }
                if (left < 0 || tween.killed) continue;
                tween.complete = true;
                Active.Remove(tween);
                Call(tween.onComplete);
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void KillSilently(Tween tween)
        {
            tween.killed = true;
            Active.Remove(tween);
            if (tween is Sequence s)
                foreach (var child in s.tweens)
                    if (child != null) child.killed = true;
        }

        /// <summary>Kills a tween; with complete, it first jumps to its end and runs onComplete.</summary>
        internal static void Kill(Tween tween, bool complete)
        {
            if (tween.killed || tween.complete) return;
            if (complete)
            {
                tween.Finish();
                tween.complete = true;
                Active.Remove(tween);
                Call(tween.onComplete);
                return;
            }
            KillSilently(tween);
        }

        /// <summary>The playing top-level tweens of a target (DOKill, DOPause, DOPlay).</summary>
        internal static List<Tween> Of(Component target) =>
            Active.FindAll(t => ReferenceEquals(t.target, target) && t.parent == null && !t.killed && !t.complete);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// Empty here; DOTween's TweenerCore carries the start, end and change values, the getter and
    /// setter, and the plug options.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore()
        {
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These option structs are empty; DOTween's carry settings such as snapping and axis
    /// constraints.
    /// </summary>
    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }
}
