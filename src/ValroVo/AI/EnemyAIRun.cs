/*
 * Run-type enemy AI: a standing enemy is switched to Run, and on later calls a running enemy that
 * has stopped moving is sent on with MoveNearScreen.
 */
using ValroVo.SceneObj;

namespace ValroVo.AI
{
    public class EnemyAIRun : EnemyAIBase
    {
        public EnemyAIRun(SceneEnemy enemy) : base(enemy) { }
        
        public override void AI()
        {
            switch (mCharacter.LogicResult)
            {
                case ELogicResult.Stand:
                    mCharacter.LogicResult = ELogicResult.Run;
                    break;
                case ELogicResult.Run:
                    // Without game control nothing happens, but the state stays Run for the next
                    // call.
                    if (!Singleton<GameManager>.Instance.GameControl) return;
                    if (!mCharacter.Moving)
                    {
                        ((SceneEnemy)mCharacter).MoveNearScreen();
                    }
                    break;
            }
        }
    }
}
