using UnityEngine;
using ValroVo;
using ValroVo.Timer;
using ValroVo.Utils;

/// <summary>
/// The game's start component, on the scene's canvas. It starts the managers and drives them
/// every frame; nothing else calls LogicManager.
/// </summary>
public class GameMain : MonoBehaviour
{
    private long mLastTime;

    /// <summary>
    /// Managers are started in Awake so they exist before any Start method runs.
    /// </summary>
    void Awake()
    {
        // 世界节点，同时是战斗节点
        var world = transform.Find("World");
        Singleton<WorldManager>.Instance.SetWorldNode(world);
        Singleton<FightManager>.Instance.SetFightNode(world);
        Singleton<LogicManager>.Instance.OnStart(gameObject);
        mLastTime = TimeUtils.Now;
    }

    void Update()
    {
        // elapseTime is the milliseconds since the last frame, realTime the Unix milliseconds.
        long now = TimeUtils.Now;
        Singleton<LogicManager>.Instance.OnUpdate(now - mLastTime, now);
        mLastTime = now;
        // LogicManager does not tick the timers; only this component does.
        Singleton<TimerManager>.Instance.OnUpdate();
    }
}
