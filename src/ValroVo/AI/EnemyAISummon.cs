/*
 * Summon-type enemy AI whose AI method is empty, so it never changes the enemy's state.
 */
using ValroVo.SceneObj;

namespace ValroVo.AI
{
    public class EnemyAISummon : EnemyAIBase
    {
        public EnemyAISummon(SceneEnemy enemy) : base(enemy) { }
        
        public override void AI()
        {
        }
    }
}
