/*
 * Starts and ticks the game's managers from one place. OnStart keeps the canvas for MainCanvas,
 * then starts each manager through its lazily created Singleton instance in a fixed order.
 * OnUpdate then ticks its managers on every call, passing elapsed time to the pool and real time
 * to the fight and system-info managers.
 */
using UnityEngine;

namespace ValroVo
{
    public class LogicManager : Singleton<LogicManager>
    {
        GameObject mCanvas;
        public GameObject MainCanvas
        {
            get => mCanvas;
        }

        public void OnStart(GameObject canvas)
        {
            mCanvas = canvas;

            Singleton<StorageManager>.Instance.OnStart();
            Singleton<ValroVo.Audio.AudioManager>.Instance.OnStart();
            Singleton<ValroVo.UI.UIManager>.Instance.OnStart();
            Singleton<Gameloop>.Instance.OnStart();
            Singleton<ConfigManager>.Instance.OnStart();
            Singleton<TaskManager>.Instance.OnStart();
            Singleton<ValroVo.Timer.TimerManager>.Instance.OnStart();
            Singleton<PoolManager>.Instance.OnStart();
            Singleton<FightManager>.Instance.OnStart();
            Singleton<SysInfoCtrl>.Instance.OnStart();
        }
        /// <summary>
        /// StorageManager and EventManager get no time value; PoolManager gets elapseTime, and the
        /// rest get realTime.
        /// </summary>
        public void OnUpdate(long elapseTime, long realTime)
        {
            Singleton<StorageManager>.Instance.OnUpdate();
            Singleton<PoolManager>.Instance.OnUpdate(elapseTime);
            Singleton<ValroVo.MEvent.EventManager>.Instance.OnUpdate();

            Singleton<FightManager>.Instance.OnUpdate(realTime);
            Singleton<FightManager>.Instance.OnUpdate(realTime);
            Singleton<SysInfoCtrl>.Instance.OnUpdate(realTime);
        }
    }
}
