/*
 * A swipe-to-throw darts QTE. When the title finishes, three spinning kunai appear at random free
 * birth points, or at points 0, 2 and 3 with pulsing guide arrows when CurrentLevel is 3. A touch
 * that begins inside a kunai throws it along the swipe direction, spawns a replacement, and
 * destroys the thrown one when its tween ends. Each frame, CheckCollide tests kunai rectangles
 * against the skull, and a hit destroys that kunai and lowers HP. mKunais is keyed by birth-point
 * index, so a point counts as free only while its key is absent.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.UI;
using ValroVo.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// QTE动画 飞镖界面View
/// </summary>
public class QteGameDartsView : QteGameBaseView
{
    [SerializeField]
    private Transform[] birthPosition = new Transform[6];//六边形出生点 用于骷髅出生生命计

    [SerializeField]
    private Transform[] sprArrows = new Transform[3];//指引

    [SerializeField]
    private Transform sprSkull;//脸上图标

    [SerializeField]
    private Transform sprKunai;//飞镖锥子模板

    private readonly int InitKunaiCount = 3;//初始飞镖数量

    private readonly float MoveDistance = 2000f;//按下飞镖后向指定方向移动的距离计

    private readonly float MoveDuration = 1f;//按下飞镖后向指定方向移动的时间计

    /// <summary>
    /// A thrown kunai keeps its key until its tween completes, so its birth point stays occupied
    /// during the flight.
    /// </summary>
    private readonly Dictionary<int, Transform> mKunais = new Dictionary<int, Transform>();//场景中的飞镖索引和对象计

    private Vector2 mClickDown;//点击开始点

    private Vector2 mClickUp;//点击结束点

    /// <summary>
    /// Input and collisions are skipped while no kunai exist, for example before the title
    /// animation ends.
    /// </summary>
    private void Update()
    {
        //没有飞镖 不判断计
        if (this.mKunais.Count <= 0)
            return;

        //点击::抬起
        if (Input.touchCount > 0)
        {
            //点击
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                mClickDown = GameMath.ChangePosition(Input.mousePosition);
            }
        }

        if (Input.touchCount > 0)
        {
            //抬起
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                mClickUp = GameMath.ChangePosition(Input.mousePosition);
                // Every release triggers a check, but only a kunai containing the press position
                // will move.
                CheckKunaiMove();
            }
        }

        CheckCollide();
    }

    protected override void OnTitleMoveComplete()
    {
        // Level 3 gets the fixed guided layout; every other level uses random free points.
        if (GameManager.Instance.CurrentLevel == 3)
        {
            //创建指导类
            CreateKunaiGuide();
        }
        else
        {
            //初始化飞镖
            CreateKunai(InitKunaiCount);
        }
    }

    protected override void SprSkullBeAttack()
    {
        sprSkull.ShakeImage();
    }

    /// <summary>
    /// 生成飞镖：在空闲的出生点中随机选取
    /// </summary>
    /// <param name="count">生成数量</param>
    private void CreateKunai(int count = 1)
    {
        // Counts of zero or less spawn nothing.
        if (count <= 0)
            return;

        //设定飞镖固定出生点的随机索引
        List<int> keys = new List<int>();
        for (int i = 0; i < birthPosition.Length; ++i)
        {
            if (false == mKunais.ContainsKey(i))
            {
                keys.Add(i);
            }
        }

        //没有该数量的飞镖插入位置
        if (keys.Count < count)
            return;

        // Shuffling the free indices makes the first count entries a random choice of free points.
        // If fewer points are free than requested, nothing spawns at all.
        GameUtils.Shuffle(ref keys);
        
        for (int i = 0; i < count; ++i)
        {
            var kunai = Instantiate(sprKunai);
            kunai.SetParent(gameFrame, false);
            kunai.gameObject.SetActive(true);
            var key = keys[i];
            // The world position is copied from the birth point, so the spawn does not depend on
            // the kunai's parent.
            kunai.position = birthPosition[key].position;
            mKunais.Add(key, kunai);

            // The spin is one full turn per second, repeated forever and unaffected by the time
            // scale. It ends only when the kunai is destroyed.
            kunai.DORotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).SetUpdate(true).SetEase(Ease.Linear).SetLoops(-1);
        }
    }

    /// <summary>
    /// 当点击后判断能控制哪个飞镖，飞镖按照向量向量方向移动一段并在规定时间销毁，规定时间后会随机生成下一个飞镖
    /// </summary>
    private void CheckKunaiMove()
    {
        AudioManager.Instance.PlaySound(ESoundName.ThrowDarts);
        // Returning right after MoveKunai is required: MoveKunai adds to mKunais through
        // CreateKunai, and continuing a foreach after that change would throw. It also limits each
        // swipe to one kunai.
        foreach (var kv in this.mKunais)
        {
            var key = kv.Key;
            var kunai = kv.Value;
            if (GameMath.IsPointInPolygonHelper(mClickDown, kunai))
            {
                MoveKunai(key, kunai);
                return;
            }
        }
    }

    /// <summary>
    /// 移动飞镖：计算向量 移动飞镖至此向量方向若干位置 在规定时间内删除飞镖
    /// </summary>
    /// <param name="key"></param>
    /// <param name="kunai"></param>
    private void MoveKunai(int key, Transform kunai)
    {
        //靠近时间后移除该飞镖
        Vector2 dir = mClickUp - mClickDown;
        // The end point lies MoveDistance units along the normalized swipe. A zero-length swipe
        // normalizes to zero, so the kunai stays still until it is destroyed.
        Vector2 end = new Vector2(kunai.localPosition.x, kunai.localPosition.y) + dir.normalized * MoveDistance;

        kunai.DOLocalMove(end, MoveDuration).SetUpdate(true).SetEase(Ease.Linear).onComplete = () =>
        {
            DestroyKunai(key);
        };

        //生成新的飞镖对象
        CreateKunai(1);
        //当游戏进度显示指导时 移动后移除当前方向的指向标题
        if (GameManager.Instance.CurrentLevel == 3)
        {
            // Only the three guide points have arrows; other keys are ignored in HideSprArrow.
            HideSprArrow(key);
        }

    }

    /// <summary>
    /// 销毁飞镖
    /// </summary>
    /// <param name="key"></param>
    private void DestroyKunai(int key)
    {
        // The guard makes a second call for an already-removed key do nothing.
        if (this.mKunais.ContainsKey(key))
        {
            Destroy(mKunais[key].gameObject);
            this.mKunais.Remove(key);
        }
    }

    /// <summary>
    /// 飞镖与骷髅碰撞后 删除飞镖 降低骷髅的血量
    /// </summary>
    private void CheckCollide()
    {
        var rect = sprSkull.transform.GetComponent<RectTransform>().rect;
        // Both rectangles keep their sizes but are centered on their objects' localPosition before
        // the overlap test.
        rect.center = sprSkull.transform.localPosition;

        foreach (var kv in this.mKunais)
        {
            var key = kv.Key;
            var kunai = kv.Value;

            var kr = kunai.GetComponent<RectTransform>().rect;
            kr.center = kunai.transform.localPosition;

            if (rect.Overlaps(kr))
            {
                //碰撞 移除该飞镖 降低血量
                DestroyKunai(key);
                //降低血量值
                ReduceHp();
                // DestroyKunai has just removed an entry from the dictionary being enumerated, so
                // the loop must stop here. At most one hit counts per frame.
                return;
            }
        }
    }

    /// <summary>
    /// 创建指导 在固定的三个出生点生成飞镖并显示对应的方向箭头
    /// </summary>
    private void CreateKunaiGuide()
    {
        // Fixed guide points. Their order matches sprArrows 0, 1 and 2 through the map in
        // HideSprArrow.
        List<int> keys = new List<int>() { 0, 2, 3 };

        //先控制飞镖对象
        for (int i = 0; i < InitKunaiCount; ++i)
        {
            var kunai = Instantiate(sprKunai);
            kunai.SetParent(gameFrame, false);
            kunai.gameObject.SetActive(true);
            var key = keys[i];
            kunai.position = birthPosition[key].position;
            mKunais.Add(key, kunai);

            kunai.DORotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).SetUpdate(true).SetEase(Ease.Linear).SetLoops(-1);
        }

        //操作箭头UI
        for (int i = 0; i < InitKunaiCount; ++i)
        {
            var arrow = sprArrows[i];
            // Each arrow pulses in scale toward 0.9 and back, endlessly, until HideSprArrow
            // deactivates it.
            arrow.gameObject.SetActive(true);
            //对方向标题UI放大缩小
            arrow.DOScale(0.9f, 1f).SetUpdate(true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// 当飞镖按下之后隐藏相应的箭头
    /// </summary>
    private void HideSprArrow(int key)
    {
        //设定Key与箭头数组sprArrows的对应关系
        var dicKey = new Dictionary<int, int>() { { 0, 0}, {2, 1 }, { 3, 2}};
        int arrowKey;
        // Keys 0, 2 and 3 map to arrows 0, 1 and 2. Kunai thrown from other points hide nothing.
        if (dicKey.TryGetValue(key, out arrowKey))
        {
            if (arrowKey < 0 || arrowKey >= sprArrows.Length)
                return;
            sprArrows[arrowKey].gameObject.SetActive(false);
        }
        
    }
}
