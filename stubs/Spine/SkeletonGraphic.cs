// Stand-in for the Spine runtime's SkeletonGraphic (Spine.Unity): a component that only carries its
// animation state, which exists from the start (also before Awake and while inactive).
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        [NonSerialized] private Spine.AnimationState mState;

        public Spine.AnimationState AnimationState => mState ??= new Spine.AnimationState(this);
    }
}
