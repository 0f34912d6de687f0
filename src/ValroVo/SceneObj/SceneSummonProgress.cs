/*
 * Fills a progress image from empty to full over five seconds of scaled frame time and holds while
 * paused; OnPause and OnResume only gate Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     召唤进度：进度条在召唤时长内从 0 走到 1，游戏暂停时停住
    /// </summary>
    public class SceneSummonProgress : MonoBehaviour
    {
        [SerializeField] private Image imgProgress;

        // 召唤时长(秒)，与 SceneSummon 的 5000 毫秒一致
        private readonly float SummonProgressDuration = 5.0f;
        private float mTime;
        private bool mPause;

        public void OnPause()
        {
            mPause = true;
        }

        public void OnResume()
        {
            mPause = false;
        }

        private void Update()
        {
            if (mPause) return;
            mTime += Time.deltaTime;
            if (imgProgress)
            {
                // Clamping keeps the bar full once the time runs past the duration: at 7.5 s, 7.5
                // / 5 gives 1.5, which is shown as 1.
                imgProgress.fillAmount = Mathf.Clamp(mTime / SummonProgressDuration, 0, 1);
            }
        }
    }
}
