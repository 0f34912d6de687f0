/*
 * Gives scene characters their base state: alive and moving flags, hit points and speed, an
 * Animator, a state machine and an AI slot. OnInit runs the entity's own init first, then marks
 * the character alive and not moving, starts the "stand" animation, and finally calls the
 * InitGameStateMachine hook that subclasses override.
 */
using UnityEngine;

namespace ValroVo.SceneObj
{
    public abstract class SceneCharacter : SceneEntity
    {
        protected string mCurAnimate;

        protected Animator mAnimator;

        protected StateMachine.GameStateMachine mStateMachine;

        protected ValroVo.AI.AIBase mAI;

        /// <summary>
        /// Starts at Invalid; the public setter lets other code write the result.
        /// </summary>
        protected ELogicResult mLogicResult = ELogicResult.Invalid;

        protected float mHp;
        protected float mMaxHp;
        protected float mSpeed;

        protected bool mAlive;
        // 存活
        public bool Alive { get => mAlive; }

        public ELogicResult LogicResult { get=>mLogicResult; set=>mLogicResult = value; }

        protected bool mMoving;
        // 移动
        public bool Moving { get => mMoving; }

        /// <summary>
        /// InitGameStateMachine runs last, so subclass overrides already see the Animator and the
        /// alive flag set.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();
            InitConfig();
            InitAnimator();
            InitGameStateMachine();
        }

        void InitConfig()
        {
            mAlive = true;
            mMoving = false;
        }
        void InitAnimator()
        {
            mAnimator = transform.GetComponent<Animator>();
            if (mAnimator)
            {
                // Starts the "stand" state on layer 0 from its beginning; the Animator's
                // controller needs a state with that name.
                mAnimator.Play("stand", 0, 0.0f);
            }
        }

        public virtual void BeAttacked()
        {

        }

        protected virtual void InitGameStateMachine()
        {

        }
    }
}
