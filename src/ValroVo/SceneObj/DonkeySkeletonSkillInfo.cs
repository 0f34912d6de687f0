/*
 * Holds jagged float position arrays, split into positive and negative sets.
 */
using UnityEngine;

namespace ValroVo.SceneObj
{
    internal struct DonkeySkeletonSkillInfo
    {
        public float[][] positionsPositive;
        public float[][] positionsNegative;
    }
}
