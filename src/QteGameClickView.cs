/*
 * A tap-to-split QTE. The original skull starts at difficulty 3 and becomes clickable once the
 * title animation ends. Each tap destroys the tapped skull and plays a green click effect where it
 * stood. A skull above difficulty 1 first spawns three clones one level lower; each clone is
 * scaled from scales and wanders to random boundary points at a speed taken from speeds. mSkulls
 * tracks every live skull, and the game succeeds when it empties, after 1 + 3 + 9 = 13 taps from
 * the start.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.SceneObj;
using ValroVo.UI;
using ValroVo.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// QTE动画 第一版脸上界面View
/// </summary>
public class QteGameClickView : QteGameBaseView
{
    [SerializeField]
    private float[] scales = new float[2];//缩放配置

    [SerializeField]
    private float[] speeds = new float[3];//速度配置

    [SerializeField]
    private Transform sprSkull;

    private readonly int DivisionCount = 3;//骷髅等级变化后裂变数量

    private readonly uint InitDifficulty = 3; //骷髅初始等级

    /// <summary>
    /// Holds the original skull plus every live clone. Its count reaching zero is the win
    /// condition.
    /// </summary>
    private readonly List<Transform> mSkulls = new List<Transform>(); //保存骷髅对象 当界面关闭时销毁计

    protected override void OnDisplay()
    {
        base.OnDisplay();
        // Only the original skull is added here and never given a wander tween, so it stays in
        // place.
        mSkulls.Add(sprSkull);
        //为骷髅添加组件 当前初始难度为3
        sprSkull.gameObject.AddComponent<SprSkull>().Difficulty = InitDifficulty;
        //为当前Skull挂载点击监听
        sprSkull.GetComponent<QteClickSprSkull>().AddClickCallback(() =>
        {
            AudioManager.Instance.PlaySound(ESoundName.ClickButton);
            OnClickSprSkull(sprSkull);
        });
    }

    protected override void OnTitleMoveComplete()
    {
        //显示骷髅
        sprSkull.GetComponent<Button>().interactable = true;
    }

    //脸上骷髅被点击
    private void OnClickSprSkull(Transform tSkull)
    {
        var skull = tSkull.GetComponent<SprSkull>();
        if (null == skull)
            return;

        // Examples: difficulty 3 gives level 2, so three clones at difficulty 2. Difficulty 2
        // gives level 1. Difficulty 1 gives level 0, so that skull is removed without spawning.
        uint level = skull.Difficulty - 1;//判断当前骷髅是否能裂变
 
        if (level > 0)
        {
            // Index = (3 - level) - 1. Level 2 uses scales[0] and level 1 uses scales[1], so two
            // entries cover every split.
            var scale = scales[(int)(InitDifficulty - level) - 1];
            //能裂变 裂变产生等级为level的骷髅
            for (int i = 0; i < DivisionCount; ++i)
            {
                // Instantiate copies the SprSkull and QteClickSprSkull components. The difficulty
                // and the click callback are then set on each clone so that it refers to itself.
                var skullObj = Instantiate(tSkull.gameObject);
                skullObj.SetActive(true);
                skullObj.transform.SetParent(this.transform, false);
                skullObj.transform.localPosition = tSkull.transform.localPosition;
                skullObj.transform.localScale = new Vector2(scale, scale);
                mSkulls.Add(skullObj.transform);
                skullObj.GetComponent<SprSkull>().Difficulty = level;
                // AddClickCallback replaces the callback rather than adding one, so a clone ends
                // up with only its own click handler.
                skullObj.GetComponent<QteClickSprSkull>().AddClickCallback(() =>
                {
                    AudioManager.Instance.PlaySound(ESoundName.ClickButton);
                    OnClickSprSkull(skullObj.transform);
                });
                SprSkullDoMove(skullObj.transform);
            }
        }

        //删除 tSkull
        mSkulls.Remove(tSkull);
        // Unity's Destroy takes effect at the end of the frame, so tSkull.localPosition can still
        // be read below for the effect position.
        Destroy(tSkull.gameObject);

        GameObject obj;

        if (LoadHelper.LoadRes(Global.EffectScreenDirPath, "ClickGreen", out obj))
        {
            var effectObj = GameObject.Instantiate(obj);

            effectObj.transform.SetParent(gameFrame, false);
            effectObj.transform.localPosition = tSkull.localPosition;
            effectObj.GetComponent<SceneEffect>().PlayEffect();
        }

        // Checked after the clones are added, so a split skull never ends the game. Only removing
        // a difficulty-1 skull that is the last one left does.
        if (mSkulls.Count == 0)
        {
            GameSuccess();
        }
    }

    /// <summary>
    /// 为场景移动的骷髅挂载游走函数
    /// </summary>
    /// <param name="transSpr">骷髅</param>
    private void SprSkullDoMove(Transform transSpr)
    {
        //设定移动目标
        Vector2 target = GameMath.GetBoundaryPosition();
        // Targets are rerolled until neither coordinate equals the current one, so each leg moves
        // on both axes.
        while (target.x == transSpr.localPosition.x || target.y == transSpr.localPosition.y)
        {
            target = GameMath.GetBoundaryPosition();
        }

        var skull = transSpr.GetComponent<SprSkull>();
        if (null == skull)
            return;
        // Speed is the screen height divided by speeds[difficulty - 1], so a larger entry means a
        // slower skull. The tween time is then distance divided by speed.
        var speed = GameMath.GetRealSize().y / speeds[(int)skull.Difficulty - 1];
        var time = (target - new Vector2(transSpr.localPosition.x, transSpr.localPosition.y)).magnitude / speed;

        //开始乱走
        transSpr.DOLocalMove(target, time).SetEase(Ease.Linear).SetUpdate(true).onComplete = () =>
        {
            // Chaining a new leg on completion keeps the skull wandering until it is destroyed.
            SprSkullDoMove(transSpr);
        };

    }

    /// <summary>
    /// 骷髅等级组件
    /// </summary>
    public class SprSkull : MonoBehaviour
    {
        public uint Difficulty;//骷髅等级
    }
}
