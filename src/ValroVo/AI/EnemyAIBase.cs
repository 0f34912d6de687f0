/*
 * Enemy AI base that only passes the character on to AIBase.
 */
using ValroVo.SceneObj;

namespace ValroVo.AI
{
    public abstract class EnemyAIBase : AIBase
    {
        public EnemyAIBase(SceneCharacter character) : base(character)
        {
        }
    }
}
