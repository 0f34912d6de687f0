/*
 * Holds a mapping from an integer key to a list of BossDSAttackMode entries.
 */
using System.Collections.Generic;

namespace ValroVo.SceneObj
{
    public class DragonSkeletonSkillInfos
    {
        public Dictionary<int, List<BossDSAttackMode>> skillInfo = new Dictionary<int, List<BossDSAttackMode>>();
    }
}
