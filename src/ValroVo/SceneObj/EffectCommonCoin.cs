/*
 * Flies an effect along a curve defined by three control points: the start point, a random middle
 * point and the end point. When the flight ends, it destroys its own object through the effect
 * manager and then runs the end callback. SetPoints starts the flight. The callback is read only
 * at the end, so SetEndCallback may be called at any time before that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValroVo;
using ValroVo.SceneObj;
using ValroVo.Utils;
using UnityEngine.Events;

namespace ValroVo.SceneObj
{
    public class EffectCommonCoin : SceneEffect
    {
        private readonly Vector3[] mPositions = new Vector3[3];
        private float mTime = 0;
        private UnityAction mCallback;
        private bool mRun;

        public void SetPoints(Vector3 beginPosition,Vector3 endPosition)
        {
            // The middle control point is drawn from a screen-sized box centred on the origin, so
            // each coin bends differently.
            Vector3 centerPosition = new Vector3(UnityEngine.Random.Range(-Screen.width / 2f, Screen.width / 2f), UnityEngine.Random.Range(-Screen.height / 2f, Screen.height / 2f), 0);
            mPositions[0] = beginPosition;
            mPositions[1] = centerPosition;
            mPositions[2] = endPosition;
            PlayEffect();
            mRun = true;
        }

        public void SetEndCallback(UnityAction callback)
        {
            mCallback = callback;
        }

        private void Update()
        {
            if (!mRun)
            {
                return;
            }

            mTime = Mathf.Clamp(mTime, 0, 1);
            transform.localPosition = GameMath.GetCurvePointByBernstein(mPositions, mTime);

            // At 1.5 per second, the curve parameter passes 1 after about 0.67 s. For example,
            // with 60 frames per second it takes about 40 frames.
            mTime += Time.deltaTime * 1.5f;

            if (mTime > 1)
            {
                Singleton<EffectManager>.Instance.DestoryEffect(gameObject);
                mCallback?.Invoke();
            }
        }
    }
}
