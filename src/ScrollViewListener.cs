/*
 * Snaps a horizontal ScrollRect to evenly spaced pages: on release it picks the nearest page, and
 * the arrow buttons step one page, both setting the shared CurrentTheme and a target that Update
 * eases toward each frame.
 */
using System.Collections.Generic;
using ValroVo;
using ValroVo.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewListener : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	private ScrollRect mRect;
	/// <summary>
	/// Normalized page positions i / (n - 1), e.g. 0, 0.5, 1 for three children; left empty when
	/// there is at most one child.
	/// </summary>
	private readonly List<float> mPosList = new List<float>();
	private float mTargetHorizontal;
	/// <summary>
	/// Starts true so nothing snaps before the first drag or page call.
	/// </summary>
	private bool mIsDrag = true;
	private float mStartTime;
	private readonly float Speed = 4f;

	private void Start()
	{
		mRect = GetComponent<ScrollRect>();
		var num = mRect.content.transform.childCount;
		if (num > 1)
			for (var i = 0; i < num; i++)
				mPosList.Add(i * 1f / (num - 1));
	}

	private void Update()
	{
		if (!mIsDrag)
		{
			mStartTime += Time.deltaTime;
			// t grows by Speed per second, so after 0.25 s it reaches 1 and Lerp lands exactly on
			// the target.
			var t = mStartTime * Speed;
			mRect.horizontalNormalizedPosition = Mathf.Lerp(mRect.horizontalNormalizedPosition, mTargetHorizontal, t);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		mIsDrag = true;
		Singleton<AudioManager>.Instance.PlaySound(ESoundName.ThemeSlide);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		var horizontalNormalizedPosition = mRect.horizontalNormalizedPosition;
		// Nearest page wins and ties keep the lower index; released at 0.7 with pages 0, 0.5, 1
		// gives distances 0.7, 0.2, 0.3, so page 1.
		var index = 0;
		var min = Mathf.Abs(mPosList[index] - horizontalNormalizedPosition);
		for (var i = 1; i < mPosList.Count; i++)
		{
			var offset = Mathf.Abs(mPosList[i] - horizontalNormalizedPosition);
			if (!(offset < min)) continue;
			index = i;
			min = offset;
		}

		var theme = Singleton<LevelSelectCtrl>.Instance.CurrentTheme;
		Singleton<LevelSelectCtrl>.Instance.CurrentTheme = index;
		mTargetHorizontal = mPosList[index];
		mIsDrag = false;
		mStartTime = 0;

		// The role marker moves only when the page changed; this expects the parent to hold a
		// LevelSelectView.
		if (theme != index) transform.parent.GetComponent<LevelSelectView>().MoveSprRole();
	}

	public void MovePrePage()
	{
		if (Singleton<LevelSelectCtrl>.Instance.CurrentTheme <= 0) return;
		Singleton<LevelSelectCtrl>.Instance.CurrentTheme--;
		MoveTo();

		// Theme index plus 2 maps to the scene event enum. Only values from home1 to home6 are
		// sent.
		var theme = (DPEnterScene.EType) (Singleton<LevelSelectCtrl>.Instance.CurrentTheme + 2);
		if (theme >= DPEnterScene.EType.home1 && theme <= DPEnterScene.EType.home6)
			Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(theme);
	}

	public void MoveNextPage()
	{
		// Stops at the last page position.
		if (Singleton<LevelSelectCtrl>.Instance.CurrentTheme >= mPosList.Count - 1) return;

		Singleton<LevelSelectCtrl>.Instance.CurrentTheme++;
		MoveTo();

		var theme = (DPEnterScene.EType) (Singleton<LevelSelectCtrl>.Instance.CurrentTheme + 2);
		if (theme >= DPEnterScene.EType.home1 && theme <= DPEnterScene.EType.home6)
			Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(theme);
	}

	private void MoveTo()
	{
		// Resetting the timer restarts the ease from the current position.
		mTargetHorizontal = mPosList[Singleton<LevelSelectCtrl>.Instance.CurrentTheme];
		mIsDrag = false;
		mStartTime = 0;
	}
}
