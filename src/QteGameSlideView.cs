/*
 * Runs a timing minigame: an arrow sweeps back and forth across a bar, and lifting the first touch
 * while the arrow is inside the central zone deals one point of damage through ReduceHp. InitEvent
 * sizes the sweep and the zone from the bar width. OnTitleMoveComplete starts the endless sweep
 * and enables input, and Update checks each frame for the touch ending.
 */
using System;
using static AutoConfig;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 滑动小游戏
/// </summary>
public class QteGameSlideView : QteGameBaseView
{
    [SerializeField]
    private Transform sprSkull = null;
    [SerializeField]
    private Transform sprArrow = null;
    [SerializeField]
    private Transform sprBarre = null;
        
    private readonly float Speed = 1f;
    
    private float SlideLength = 0;
    private float ClickLength = 144;
    
    private bool mCanClick = false;
    
    protected override void InitEvent()
    {
        base.InitEvent();

        SlideLength = sprBarre.GetComponent<RectTransform>().sizeDelta.x;
        // The hit zone is a quarter of the bar, centred at zero: a 576-wide bar gives ClickLength
        // 144, so posX must lie within ±72.
        ClickLength = SlideLength * 0.25f;
    }
    
    private void Update()
    {
        if (!mCanClick) return;
        
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                CheckArrowPosition();
            }
        }
    }
    
    protected override void OnTitleMoveComplete()
    {
        MoveSprArrow();
        
        mCanClick = true;
    }

    protected override void SprSkullBeAttack()
    {
        UIUtils.ShakeImage(sprSkull);
    }
    
    /// <summary>
    /// 移动箭头
    /// </summary>
    private void MoveSprArrow(bool right = true)
    {
        float targetX = 0f;
        
        if (right)
        {
            targetX += SlideLength / 2;
        }
        else
        {
            targetX -= SlideLength / 2;
        }
        
        // Duration scales with distance so the arrow's speed stays constant: a full sweep of
        // SlideLength takes Speed seconds, and a move starting from x 0 takes half that.
        float duration = Math.Abs(targetX - sprArrow.localPosition.x) / SlideLength * Speed;
        
        var tween = sprArrow.DOLocalMoveX(targetX, duration);
        tween.SetUpdate(UpdateType.Normal, true);
        tween.SetEase(Ease.Linear);
        
        tween.onComplete = () =>
        {
            // Each finished tween starts the next one toward the opposite end, so the sweep never
            // stops.
            MoveSprArrow(!right);
        };
    }
    
    /// <summary>
    /// 检测箭头位置
    /// </summary>
    private void CheckArrowPosition()
    {
        float posX = sprArrow.localPosition.x;

        if (posX >= -ClickLength / 2 && posX <= ClickLength / 2)
        {
            // 掉血
            ReduceHp(1);
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickButton);
            return;
        }
        Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickButtonOther);
    }
}
