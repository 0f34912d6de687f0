/*
 * Maps int keys to BossBrownSharkAttackMode values in one public dictionary, created empty with
 * each instance.
 */
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UObj = UnityEngine.Object;

namespace ValroVo.SceneObj
{
    //棕鲨鱼技能信息
    public class BrownSharkSkillInfos
    {
        public Dictionary<int, BossBrownSharkAttackMode> skillInfo =
            new Dictionary<int, BossBrownSharkAttackMode>();
    }
}
