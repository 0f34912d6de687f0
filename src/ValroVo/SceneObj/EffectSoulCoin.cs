using ValroVo.Utils;
using UnityEngine;

namespace ValroVo.SceneObj
{
    public class EffectSoulCoin : SceneEffect
    {
        //由两个点构成的直线的起始点位置
        private readonly Vector3[] mPositions = new Vector3[2];

        private float mTime;

        /// <summary>
        ///     设置起始点和飞雪球的终点
        /// </summary>
        /// <param name="beginPosition">开始点</param>
        public void SetPoints(Vector3 beginPosition)
        {
            //终点位置为屏幕上任意一点
            var dstPosition = new Vector3(Random.Range(-Screen.width * 0.5f, Screen.width * 0.5f)
                , Random.Range(-Screen.height * 0.5f, Screen.height * 0.5f), 0);
            mPositions[0] = beginPosition;
            mPositions[1] = dstPosition;
            PlayEffect();
        }

        /// <summary>
        ///     移动
        /// </summary>
        private void Update()
        {
            mTime = Mathf.Clamp(mTime, 0, 1f);
            // The third control point is read every frame, so the coin's curve bends toward the
            // hero wherever the hero currently stands; with no hero it ends at its second point.
            var hero = Singleton<FightManager>.Instance.CurrentHero;
            var points = new[]
            {
                mPositions[0], mPositions[1], hero ? hero.transform.localPosition : mPositions[1]
            };
            transform.localPosition = GameMath.GetCurvePointByBernstein(points, mTime);
            // mTime advances 1.5 per second, so the flight lasts about 0.67 seconds; the clamp
            // above keeps the curve parameter within 0 to 1 before sampling.
            mTime += Time.deltaTime * 1.5f;
            if (mTime > 1f)
            {
                Singleton<EffectManager>.Instance.DestoryEffect(gameObject);
            }
        }
    }
}
