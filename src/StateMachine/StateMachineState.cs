/*
 * Holds one state's name, its handlers and its re-entry flag; only GameStateMachine can create
 * one, since the constructor is internal, and it calls Enter and Exit when it changes state,
 * passing the state's own name to each handler.
 */
namespace StateMachine
{
    /// <summary>
    /// One normal state: its name and its three handlers.
    /// </summary>
    public class StateMachineState
    {
        private readonly string mName;
        private dealStateEnterHandle mEnterHandle;
        private dealStateExcuteHandle mExcuteHandle;   //保留，没有调用
        private dealStateExitHandle mExitHandle;
        private bool mCanReEnter;

        internal StateMachineState(string stateName)
        {
            mName = stateName;
        }

        internal string Name => mName;
        internal bool CanReEnter => mCanReEnter;

        /// <summary>
        ///     设置进入、执行、退出回调
        /// </summary>
        public void SetCallbackAsMultiFuctions(dealStateEnterHandle enter, dealStateExcuteHandle excute, dealStateExitHandle exit)
        {
            mEnterHandle = enter;
            mExcuteHandle = excute;
            mExitHandle = exit;
        }

        /// <summary>
        ///     设置是否可以重复进入：可以则切到自身时先退出再进入，否则什么都不做
        /// </summary>
        public void SetStateCanReEnter(bool canReEnter)
        {
            mCanReEnter = canReEnter;
        }

        internal void Enter()
        {
            // A state with no enter handler is entered silently; because the handler receives the
            // state's name, one method can serve several states.
            mEnterHandle?.Invoke(mName);
        }

        internal void Exit()
        {
            mExitHandle?.Invoke(mName);
        }
    }
}
