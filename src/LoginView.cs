/*
 * Runs the splash step: plays a role animation that switches to a loop after its first pass,
 * requests a splash ad and logs its events, and on the next button closes itself and enters
 * gameplay while the guide is unfinished, or the main state after it.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LoginView : ViewBase
{
	[SerializeField] private SkeletonGraphic spineRole;
	[SerializeField] private Button btnNext;

	private bool mTag;

	protected override void InitUI()
	{
		spineRole.AnimationState.SetAnimation(0, "default", false);
		spineRole.AnimationState.Complete += AnimationStateComplete;

		Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.afterLoading);
		
		Singleton<AdManager>.Instance.ShowSplashAd(AdCallback);
		Singleton<DataPointCtrl>.Instance.SendSplashAdEvent(DPSplashAD.ESceneType.cold,DPSplashAD.EOPType.request,"1");
	}

	protected override void InitEvent()
	{
		btnNext.onClick.AddListener(OnClickBtnNext);
	}

	protected override void OnDisplay()
	{
	}

	protected override void RemoveFromStage()
	{
	}

	protected override void OnUpdate()
	{
	}

	private void OnClickBtnNext()
	{
		Close();

		if (!Singleton<GuideCtrl>.Instance.GuideComplete)
			Singleton<Gameloop>.Instance.ToGamePlayingState();
		else
		{
			Singleton<Gameloop>.Instance.ToMainGameState();
		}
	}

	private void AnimationStateComplete(Spine.TrackEntry trackEntry)
	{
		// Complete fires again on every loop, so the flag switches to the looping animation only
		// once.
		if (mTag)
			return;
		mTag = true;
		spineRole.AnimationState.SetAnimation(0, "continue", true);
	}

	private void AdCallback(AdState state, string[] err)
	{
		switch (state)
		{
			case AdState.Skip:
			case AdState.Close:
				Singleton<DataPointCtrl>.Instance.SendSplashAdEvent(DPSplashAD.ESceneType.cold, DPSplashAD.EOPType.skip,"0");
				break;
			// Errors show a message instead of logging an event; Finish does nothing.
			case AdState.Error:
				Singleton<SysInfoCtrl>.Instance.AppendMsg("广告准备中，请稍后再试");
				break;
			case AdState.Click:
				Singleton<DataPointCtrl>.Instance.SendSplashAdEvent(DPSplashAD.ESceneType.cold, DPSplashAD.EOPType.click,"0");
				break;
			case AdState.Show:
				Singleton<DataPointCtrl>.Instance.SendSplashAdEvent(DPSplashAD.ESceneType.cold, DPSplashAD.EOPType.show,"0");
				// Records on AdManager that the ad was shown.
				Singleton<AdManager>.Instance.AdShow = true;
				break;
			case AdState.Finish:
				break;
		}
	}
}
