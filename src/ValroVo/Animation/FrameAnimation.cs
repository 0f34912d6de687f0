/*
 * Plays a sprite sequence on the Image of the parent transform, using sprites loaded from a folder
 * under the frame animation path. OnPlay loads the sprites and starts a frame timer that calls
 * OnUpdate every mFrame frames. Each tick shows one sprite and sizes the image to its texture. At
 * the end the sequence either wraps or stops the timer and invokes the completion callback.
 */
using ValroVo.Timer;
using UnityEngine;
using UnityEngine.UI;

namespace ValroVo.Animation
{
    public class FrameAnimation : PoolObject
    {
        public string RealResName
        {
            get { return mRealResName;}
            set { mRealResName = value;}
        }

        public FACompleteCallback CompleteCallback
        {
            get { return mCompleteCallback;}
            set { mCompleteCallback = value;}
        }

        private readonly string mTag = "FrameAnimation";
        private Transform mParent;
        private string mRealResName = "Hero/hero1/attack";
        private uint mFrame = 5;
        private bool mLoop;
        private int mIndex;
        private Image mImage;
        private Sprite[] mSprites;
        private FACompleteCallback mCompleteCallback;

        public void OnPlay(bool loop = false)
        {
            mLoop = loop;
            mImage = mParent.GetComponent<Image>();
            if (mImage == null)
            {
                Debug.LogErrorFormat("{0}:OnPlay Image is Null", mTag);
                return;
            }

            // Any failure before the timer starts only logs and returns, so nothing plays and the
            // callback never fires.
            if (!LoadHelper.LoadResDir(Global.FrameAnimationDirPath + "/" + mRealResName, out mSprites))
            {
                Debug.LogErrorFormat("{0}:OnPlay LoadResDir Error", mTag);
                return;
            }

            if (mSprites.Length == 0)
            {
                Debug.LogErrorFormat("{0}:OnPlay Sprites Length is 0", mTag);
                return;
            }
            TimerManager.FrameLoop(eTimerName.FrameAnimation, mFrame, OnUpdate);
        }
        
        private void OnUpdate(object[] param)
        {
            // Neither OnPlay nor Clear resets mIndex, so this wraps a leftover index: after a
            // one-shot run of 4 sprites mIndex is 4, and a replay starts at 4 % 4 = 0.
            mIndex %= mSprites.Length;
            var sprite = mSprites[mIndex];
            mImage.sprite = sprite;
            mImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
            mIndex++;
            if (mIndex == mSprites.Length)
            {
                if (!mLoop)
                {
                    // The timer is cleared before the callback runs, so a callback that calls
                    // OnPlay again gets a newly registered timer.
                    TimerManager.Clear(eTimerName.FrameAnimation, OnUpdate);
                    mCompleteCallback?.Invoke();
                }
                else
                {
                    mIndex = 0;
                }
            }
        }
        
        /// <summary>
        /// Stops the frame timer and resets the resource name; mIndex and the loaded sprites are kept.
        /// </summary>
        public void Clear()
        {
            TimerManager.Clear(eTimerName.FrameAnimation, OnUpdate);
            mRealResName = "";
        }
    }
}
