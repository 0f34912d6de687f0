// Stand-in for Unity's Animator (with AnimatorClipInfo and AnimationClip), AudioSource and ParticleSystem:
// no controller, sound or particles; each keeps the state the scripts read back and logs what it plays.
using System;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip mClip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            mClip = clip;
        }

        public AnimationClip clip => mClip;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private AnimationClip mCurrent;

        public void Play(string stateName) => Play(stateName, 0, 0);

        /// <summary>
        /// Layer and normalized time are ignored here; Unity starts the state on that layer at that
        /// point.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            mCurrent = new AnimationClip { name = stateName };
            Debug.Log(name + " animator " + stateName);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            mCurrent == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(mCurrent) };
    }

    public class AudioSource : Behaviour
    {
        private bool mMute;

        public bool mute
        {
            get => mMute;
            set
            {
                mMute = value;
                Debug.Log(name + " audio mute " + (value ? "on" : "off"));
            }
        }

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public void Play() => Log(clip);

        public void PlayOneShot(AudioClip clip) => Log(clip);

        private void Log(AudioClip played) =>
            Debug.Log(name + " audio " + (played != null ? played.name : "(no clip)") + (mMute ? " (muted)" : ""));
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() => Debug.Log(name + " particles play");

        /// <summary>
        /// Does nothing here; Unity's Simulate fast-forwards the particles by t seconds.
        /// </summary>
        public void Simulate(float t)
        {
        }

        public void Stop() => Debug.Log(name + " particles stop");
    }
}
