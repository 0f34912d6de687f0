/*
 * A swipe-direction QTE. When the title finishes, mCanCutLine turns on and an arrow in one of four
 * directions appears on the skull. Each frame, Update records where touch 0 began and ended. A
 * long enough swipe that starts low enough is compared with mDir through GameMath.CheckDir. A
 * match lowers the skull's HP through the base class, which shakes the skull and may win the game,
 * and then rolls a new arrow.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.UI;
using ValroVo.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// QTE动画 第二版界面View
/// </summary>
public class QteGameCutView : QteGameBaseView
{
    [SerializeField]
    private Transform sprSkull;//脸上图标

    [SerializeField]
    private Transform sprArrow;//箭头

    private EDir mDir;//箭头指向 输出EDir枚举

    private Vector2 mClickDown;//点击开始点

    private Vector2 mClickUp;//点击结束点

    /// <summary>
    /// Gates Update. It is false from OnDisplay until the title animation completes.
    /// </summary>
    private bool mCanCutLine = false;

    private void Update()
    {
        if (false == mCanCutLine)
            return;

        if (Input.touchCount > 0)
        {
            //点击
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // The position comes from Input.mousePosition rather than from the touch, and
                    // GameMath.ChangePosition converts it.
                    mClickDown = GameMath.ChangePosition(Input.mousePosition);
                }
            }

            //抬起
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    mClickUp = GameMath.ChangePosition(Input.mousePosition);
                    // Releases less than 1 unit from the press count as taps and are ignored.
                    if ((mClickUp - mClickDown).sqrMagnitude < 1f)
                    {
                        return;
                    }

                    //开始位置在屏幕下二分之一的前70%内才可以
                    if (mClickDown.y < Screen.height / 2 * 0.7f)
                    {
                        // The limit is Screen.height / 2 with integer division, then times 0.7.
                        // For example, a height of 1920 gives 960 × 0.7 = 672, and only swipes
                        // starting below that are checked.
                        CheckLineDir();
                    }
                }
            }
        }
    }

    protected override void OnDisplay()
    {
        base.OnDisplay();
        mCanCutLine = false;
        HideArrow();
    }

    protected override void OnTitleMoveComplete()
    {
        mCanCutLine = true;
        RandomArrow();
    }

    protected override void SprSkullBeAttack()
    {
        //震动 UI弹动特效
        sprSkull.ShakeImage();
    }


    /// <summary>
    /// 随机一个箭头
    /// </summary>
    private void RandomArrow()
    {
        // Random.Range with int arguments excludes the upper bound, so mDir is one of 0 to 3.
        mDir = (EDir)Random.Range(0, 4);
        ShowArrow();
    }

    /// <summary>
    /// 显示箭头
    /// </summary>
    private void ShowArrow()
    {
        if (null == sprArrow)
            return;
        sprArrow.gameObject.SetActive(true);
        sprArrow.transform.localPosition = sprSkull.transform.localPosition;
        // Rotation is mDir × 90 degrees about Z. For example, 0 gives 0°, 1 gives 90° and 3 gives
        // 270°.
        sprArrow.transform.rotation = Quaternion.Euler(0, 0, ((int)mDir) * 90);
    }

    /// <summary>
    /// 隐藏箭头
    /// </summary>
    private void HideArrow()
    {
        sprArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// 计算是否满足条件
    /// </summary>
    private void CheckLineDir()
    {
        // The throw sound plays for every checked swipe. A wrong direction changes nothing else
        // and keeps the same arrow.
        AudioManager.Instance.PlaySound(ESoundName.ThrowDarts);
        var dir = mClickUp - mClickDown;

        //计算屏幕上方向
        if (mDir == GameMath.CheckDir(dir))
        {
            //匹配 减小骷髅血量
            ReduceHp();

            //改变箭头方向
            RandomArrow();
        }
    }
}
