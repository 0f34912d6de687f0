/*
 * Shows a found-monster picture over a Spine appear animation, then hides it and plays the
 * disappear animation when a one-shot timer fires, closing once that animation completes. The id
 * comes from FindMonsterCtrl. Removal clears the timer and runs the callback given through
 * SetCloseCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using ValroVo;
using ValroVo.UI;
using ValroVo.Timer;
using Spine.Unity;
using UnityEngine.Events;

/// <summary>
/// 发现怪物弹窗
/// </summary>
public class FindMonsterDialog : DialogBase
{
    [SerializeField] private SkeletonGraphic spine = null;
    [SerializeField] private Image image = null;
    private readonly float CommonImgWidth = 300f;
    private UnityAction mCloseCallback;

    protected override void InitUI()
    {
        int _id = FindMonsterCtrl.Instance.MonsterId;
        // An id of 0 or a sprite that fails to load leaves the image as authored, but the
        // animation and timer still start.
        if (_id != 0 && LoadHelper.LoadRes(Global.IconFindMonsterDirPath, _id.ToString(), out Sprite _sprite))
        {
            image.sprite = _sprite;
            // The rect takes the texture's pixel size and a uniform scale fits its width to
            // CommonImgWidth: a 600-pixel-wide texture gets scale 0.5 and keeps its aspect ratio.
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(_sprite.texture.width, _sprite.texture.height);
            float _scale = CommonImgWidth / _sprite.texture.width;
            image.transform.localScale = new Vector3(_scale, _scale, 1);
        }

        spine.AnimationState.SetAnimation(0, "ChuXian", false);
        TimerManager.Once(eTimerName.FindMonsterDialogClose, 1000, true, BeforeClose);
    }

    protected override void InitEvent()
    {
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
        // Stops the pending timer, so BeforeClose does not run after the dialog has already gone.
        TimerManager.Clear(eTimerName.FindMonsterDialogClose, BeforeClose);
        if(mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    protected override void OnUpdate()
    {
    }

    private void BeforeClose(object[] args)
    {
        image.gameObject.SetActive(false);
        spine.AnimationState.SetAnimation(0, "XiaoShi", false);
        // Close is tied to the Complete event, so the dialog closes only once the disappear
        // animation has played through.
        spine.AnimationState.Complete += (trackEntry) => { Close(); };
    }

    public void SetCloseCallback(UnityAction callback)
    {
        mCloseCallback = callback;
    }
}
