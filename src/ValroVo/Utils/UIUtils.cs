/*
 * Two UI helpers: one sets the text of a button's child named "Text", doing nothing if the button,
 * child or Text component is missing; the other is a DOTween scale pulse.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ValroVo.Utils
{
    public static class UIUtils
    {
        /// <summary>
        /// 设置按钮文本
        /// </summary>
        public static void SetButtonStr(Transform btn, string str)
        {
            if (btn == null) return;
            //text
            Transform textTr = btn.Find("Text");
            if (!textTr) return;
            Text textCom = textTr.GetComponent<Text>();
            if (!textCom) return;
            //设置文本
            textCom.text = str;
        }
        //全局抖动
        public static void ShakeImage(this Transform t)
        {
            // Scales uniformly to 1.2 over 0.1 seconds, then four Yoyo loops return it to its
            // start scale. The true flag makes the tween ignore Time.timeScale, so it also plays
            // while the game is paused.
            Tweener tweener = t.DOScale(1.2f, 0.1f);
            tweener.SetLoops(4, LoopType.Yoyo);
            tweener.SetUpdate(UpdateType.Normal, true);
        }
    }
}
