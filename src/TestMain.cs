/*
 * Starts the TimerManager singleton in Awake and ticks it in every Update, so this component
 * drives the timers once per frame.
 */
using UnityEngine;
using ValroVo;
using ValroVo.SceneObj;
using Spine.Unity;
using Spine;
using ValroVo.Utils;
using ValroVo.Timer;
using DG.Tweening;
using UnityEngine.UI;

public class TestMain : MonoBehaviour
{
	void Awake()
    {
        Singleton<TimerManager>.Instance.OnStart();
    }

    void Update()
    {
        Singleton<TimerManager>.Instance.OnUpdate();
    }
}
