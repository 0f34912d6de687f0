/*
 * Camel dart item that spins once through DOTween when initialised. Each frame it checks for
 * overlap with every living enemy. The first overlapping enemy is hit and the dart is destroyed. A
 * dart that leaves the screen is also destroyed.
 */
using DG.Tweening;
using ValroVo.Utils;
using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     骆驼飞镖
    /// </summary>
    public class SceneDarts : SceneItem
    {
        public override void OnInit()
        {
            base.OnInit();
            mEntityName = "Darts";
            // FastBeyond360 turns the full 360 degrees over 0.5 seconds instead of treating it as
            // no rotation.
            transform.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360);
        }

        public void Update()
        {
            // All checks stop once the entity is flagged as destroyed.
            if (mIsDestory)
            {
                return;
            }

            var enemies = Singleton<FightManager>.Instance.Enemys;
            foreach (var kv in enemies)
            {
                var enemy = kv.Value;
                //跳过已死亡的敌人
                if (!enemy.Alive)
                {
                    continue;
                }

                //业务逻辑
                var enemyRect = enemy.GetComponent<RectTransform>().rect;
                // Moving the centre keeps the rect's size but places it at the local position, so
                // both rects are compared in parent space.
                enemyRect.center = enemy.transform.localPosition;
                var myRect = transform.GetComponent<RectTransform>().rect;
                myRect.center = transform.localPosition;
                if (myRect.Overlaps(enemyRect))
                {
                    enemy.BeAttacked(this);
                    Singleton<FightManager>.Instance.DestoryItem(this);
                    // Returning at once means the dart hits only one enemy and skips the
                    // off-screen check.
                    return;
                }
            }

            if (GameMath.OutOfScreen(transform.localPosition))
            {
                Singleton<FightManager>.Instance.DestoryItem(this);
            }
        }

        protected override void OnRelease()
        {
        }
    }
}
