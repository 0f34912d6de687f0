// Stand-in for the Spine runtime's animation state (Spine.AnimationState, TrackEntry, Animation): there is
// no skeleton data; each animation lasts a fixed time, advances by Time.deltaTime in the frame's tween
// step while its object is active, and raises Complete at each end (a non-looping one then holds).
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Spine
{
    /// <summary>
    /// Spine's Animation also holds timelines and a duration read from skeleton data; this one has
    /// only a name.
    /// </summary>
    public class Animation
    {
        private readonly string mName;

        internal Animation(string name)
        {
            mName = name;
        }

        public string Name => mName;
    }

    public class TrackEntry
    {
        private readonly Animation mAnimation;
        internal readonly bool loop;
        internal readonly float duration;
        internal float time;
        internal bool held;

        internal TrackEntry(string animationName, bool loop)
        {
            mAnimation = new Animation(animationName);
            this.loop = loop;
            duration = AnimationState.Duration;
        }

        public Animation Animation => mAnimation;

        /// <summary>
        /// Only Complete exists here; Spine's TrackEntry also raises Start, Interrupt, End, Dispose
        /// and Event.
        /// </summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal void RaiseComplete() => AnimationState.Call(Complete, this);
    }

    public class AnimationState
    {
        /// <summary>How long every animation lasts, in seconds (the same each loop).</summary>
        internal const float Duration = 1f;

        private static readonly List<AnimationState> States = new List<AnimationState>();

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        private readonly SkeletonGraphic owner;
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(SkeletonGraphic owner)
        {
            this.owner = owner;
            States.Add(this);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            UnityEngine.Scene.TweenSteps.Add(Step);
        }

        /// <summary>
        /// Any name is accepted here, whereas Spine throws when the skeleton data has no animation
        /// of that name.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(animationName, loop);
            tracks[trackIndex] = entry;
            Debug.Log(owner.name + " spine " + animationName);
            return entry;
        }

        internal TrackEntry Current(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        private static void Step()
        {
            foreach (var state in States.ToArray())
            {
                if (!state.owner)
                {
                    States.Remove(state);
                    continue;
                }
                if (state.owner.gameObject.activeInHierarchy) state.Update(Time.deltaTime);
            }
        }

        private void Update(float dt)
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                var entry = pair.Value;
                if (entry.held) continue;
                entry.time += dt;
                while (entry.time >= entry.duration && !entry.held && Current(pair.Key) == entry)
                {
                    if (entry.loop) entry.time -= entry.duration;
                    else
                    {
                        entry.time = entry.duration;
                        entry.held = true;
                    }
                    entry.RaiseComplete();
                    Call(Complete, entry);
                    if (!owner || !owner.gameObject.activeInHierarchy) return;
                }
            }
        }

        internal static void Call(TrackEntryDelegate handler, TrackEntry entry)
        {
            if (handler == null) return;
            try
            {
                handler(entry);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
