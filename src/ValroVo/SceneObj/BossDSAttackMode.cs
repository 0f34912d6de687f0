/*
 * Holds a list of position groups for the boss attack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValroVo.SceneObj
{
    public struct BossDSAttackMode
    {
        public List<List<Vector3>> positions;
    }
}
