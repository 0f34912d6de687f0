using System.Collections.Generic;

namespace StateMachine
{
    /// <summary>
    /// Holds groups (sinks) of normal states and the current state. Nothing ticks it, so the
    /// execute handlers are never called.
    /// </summary>
    public class GameStateMachine
    {
        private readonly Dictionary<string, List<StateMachineState>> mSinks = new Dictionary<string, List<StateMachineState>>();
        private readonly Dictionary<string, StateMachineState> mStates = new Dictionary<string, StateMachineState>();
        private StateMachineState mCurrentState;

        /// <summary>
        ///     创建状态组
        /// </summary>
        public void CreateSink(string tag)
        {
            if (!mSinks.ContainsKey(tag))
            {
                mSinks.Add(tag, new List<StateMachineState>());
            }
        }

        /// <summary>
        ///     在状态组中创建普通状态
        /// </summary>
        public StateMachineState CreateNormalState(string stateName, string tag)
        {
            CreateSink(tag);
            var state = new StateMachineState(stateName);
            mSinks[tag].Add(state);
            mStates[stateName] = state;
            return state;
        }

        /// <summary>
        ///     切换状态：退出当前状态，进入新状态
        /// </summary>
        /// <param name="stateName">状态名</param>
        /// <param name="runHandlers">false only makes the state current, without exit or enter
        /// handlers (used to set the first state before the animations are known).</param>
        public void ChangeState(string stateName, bool runHandlers = true)
        {
            if (!mStates.TryGetValue(stateName, out var state))
            {
                return;
            }

            if (!runHandlers)
            {
                mCurrentState = state;
                return;
            }

            if (state == mCurrentState && !state.CanReEnter)
            {
                return;
            }

            mCurrentState?.Exit();
            mCurrentState = state;
            state.Enter();
        }

        public bool IsInState(string stateName)
        {
            return mCurrentState != null && mCurrentState.Name == stateName;
        }
    }
}
