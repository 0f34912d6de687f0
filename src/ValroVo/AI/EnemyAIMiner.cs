/*
 * Drives a miner enemy. The first call switches the enemy from Stand to Run and starts a looping
 * walk sound. Later calls move it toward the screen while game control is on. Each call that gets
 * past the logic switch also adds Global.EnemyThinkFrame to a frame counter. The enemy's motion
 * state is toggled and the counter reset once it has spent RunFrame frames in Run or
 * UndergroundFrame frames in Undergroud.
 */
using ValroVo.Audio;
using ValroVo.SceneObj;

namespace ValroVo.AI
{
    /// <summary>
    /// 矿工AI
    /// </summary>
    public class EnemyAIMiner : EnemyAIBase
    {
        private readonly uint RunTime = 3; //跑动时间
        private readonly uint UndergroundTime = 2;//地底时间
        private readonly uint RunFrame;//动作跑动帧数
        private readonly uint UndergroundFrame;//动作地底帧数
        private uint mCurFrame;//当前帧数

        public EnemyAIMiner(SceneEnemy enemy) : base(enemy)
        {
            // Durations are seconds times Global.SecondFrame, e.g. 3 seconds at 60 frames per
            // second gives 180 frames.
            RunFrame = RunTime * Global.SecondFrame;
            UndergroundFrame = UndergroundTime * Global.SecondFrame;
            mCurFrame = 0;
        }

        public override void AI()
        {
            // The constructor only accepts a SceneEnemy, so this cast holds.
            var enemy = (SceneEnemy) mCharacter;
            switch (mCharacter.LogicResult)
            {
                case ELogicResult.Stand:
                    mCharacter.LogicResult = ELogicResult.Run;
                    
                    Singleton<AudioManager>.Instance.PlaySound(ESoundName.MonsterWalk, true);
                    break;
                case ELogicResult.Run:
                    // Without game control the call returns before the counter is advanced, so the
                    // run and underground timers pause as well.
                    if (!Singleton<GameManager>.Instance.GameControl)
                    {
                        return;
                    }

                    //没有在目标点上才会移动
                    if (!mCharacter.Moving)
                    {
                        // MoveNearScreen is requested only when the current move has finished, so
                        // a move in progress is not restarted.
                        enemy.MoveNearScreen();
                    }
                    break;
            }

            // The counter grows by the think interval, because AI runs once per think rather than
            // once per frame.
            mCurFrame += Global.EnemyThinkFrame;
            switch (enemy.MotionState)
            {
                //地底行走
                case EMotionState.Run:
                    // Example: with EnemyThinkFrame 6 and RunFrame 180, the counter reaches 180 on
                    // the 30th counted call and the state toggles.
                    if (mCurFrame < RunFrame)
                    {
                        return;
                    }

                    mCurFrame = 0;
                    enemy.ChangeMotionState();

                    break;

                //冒头攻击
                case EMotionState.Undergroud:
                    // Same rule for the underground phase, e.g. 120 frames at 60 frames per
                    // second.
                    if (mCurFrame < UndergroundFrame)
                    {
                        return;
                    }

                    mCurFrame = 0;
                    enemy.ChangeMotionState();
                    break;
            }
        }
    }
}
