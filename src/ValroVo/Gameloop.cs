using ValroVo.Audio;
using ValroVo.Timer;
using ValroVo.UI;

namespace ValroVo
{
    /// <summary>
    ///     游戏流程：登录、主界面、游戏中；切换时先退出当前状态再进入新状态
    /// </summary>
    public class Gameloop : Singleton<Gameloop>
    {
        private enum EGameState
        {
            Invalid = -1,       //无效
            Login,              //登录
            MainGame,           //主界面
            GamePlaying,        //游戏中
        }

        /// <summary>
        /// Invalid matches no case in ExitState, so the first change only enters.
        /// </summary>
        private EGameState mState = EGameState.Invalid;

        public void OnStart()
        {
            ChangeState(EGameState.Login);
        }

        public void ToLoginState()
        {
            ChangeState(EGameState.Login);
        }

        public void ToMainGameState()
        {
            ChangeState(EGameState.MainGame);
        }

        /// <summary>
        /// Replay calls this while already playing: the play state is left, then entered again.
        /// </summary>
        public void ToGamePlayingState()
        {
            ChangeState(EGameState.GamePlaying);
        }

        /// <summary>
        /// There is no same-state check: a change to the current state exits it and enters it
        /// again.
        /// </summary>
        private void ChangeState(EGameState state)
        {
            // Exit runs while the old state is still current, and it is told the next state, which
            // MainGame uses to skip closing layers.
            ExitState(mState, state);
            // Set before entering, so a state change started from inside an enter step exits this
            // new state.
            mState = state;
            EnterState(state);
        }

        private void EnterState(EGameState state)
        {
            switch (state)
            {
                case EGameState.Login:
                    Singleton<AudioManager>.Instance.PlayMusic(EMusicName.Bgm0);
                    Singleton<UIManager>.Instance.ShowLayer<LoginView>(EUIName.LoginView);
                    break;
                case EGameState.MainGame:
                    Singleton<AudioManager>.Instance.PlayMusic(EMusicName.Bgm0);
                    Singleton<UIManager>.Instance.ShowLayer<MainNavigateView>(EUIName.MainNavigateView);
                    Singleton<LevelSelectCtrl>.Instance.OpenLevelSelectView();
                    break;
                case EGameState.GamePlaying:
                    // BattleView reads the level info at its Start, next frame, so the game is
                    // started in this same call.
                    Singleton<UIManager>.Instance.EnterGamePlayingState();
                    Singleton<GameManager>.Instance.OnGameStart();
                    Singleton<AudioManager>.Instance.PlayMusic(EMusicName.Bgm1);
                    break;
            }
        }

        private void ExitState(EGameState state, EGameState nextState)
        {
            switch (state)
            {
                case EGameState.Login:
                    // LoginView closes itself before it changes the state.
                    break;
                case EGameState.MainGame:
                    // Entering play closes every layer itself.
                    if (nextState != EGameState.GamePlaying)
                    {
                        // Reached when going to Login, or to MainGame again.
                        Singleton<UIManager>.Instance.CloseAllLayer();
                    }
                    break;
                case EGameState.GamePlaying:
                    // Unbinding first keeps a replay from binding the game events twice.
                    Singleton<GameManager>.Instance.RemoveEvent();
                    Singleton<FightManager>.Instance.ClearAll();
                    Singleton<EffectManager>.Instance.ClearAll();
                    // Only these three timer names are cleared; other timers keep running.
                    TimerManager.ClearAll(eTimerName.CreateEnemy);
                    TimerManager.ClearAll(eTimerName.SummonCreateHero);
                    TimerManager.ClearAll(eTimerName.SettlementDialogOpen);
                    Singleton<UIManager>.Instance.ExitGamePlayingState();
                    break;
            }
        }
    }
}
