/*
 * Base for dialog layers, registered with ELayerType.Dialog. When needCloseBg is set in the
 * inspector, InitUIBefore makes the background clickable before the subclass builds its UI. A
 * click on the background plays a sound and closes the dialog through LayerBase.Close.
 */
using ValroVo.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ValroVo.UI
{
    /// <summary>
    ///     对话框基类
    /// </summary>
    public abstract class DialogBase : LayerBase
    {
        //b 各种弹窗的规格可以取得一致，这两个变量方便改变弹窗的状态
        [SerializeField] private Transform bg; //对话弹窗的背景
        [SerializeField] private Transform frame; //对话弹窗的边框

        [SerializeField] private bool needCloseBg; //是否需要点击背景就关闭对话框

        /// <summary>
        ///     构造
        /// </summary>
        protected DialogBase() : base(ELayerType.Dialog)
        {
        }

        /// <summary>
        ///     在执行界面初始化前调用
        /// </summary>
        protected override void InitUIBefore()
        {
            if (needCloseBg)
            {
                AddCloseBg();
            }
        }

        protected void AddCloseBg()
        {
            // An existing Button on the background is reused; otherwise one is added.
            var button = bg.GetComponent<Button>();
            if (button == null)
            {
                button = bg.gameObject.AddComponent<Button>();
            }

            // A listener is added on each call; LayerBase.Start calls InitUIBefore once.
            button.onClick.AddListener(OnClickBg);
        }

        private void OnClickBg()
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickDialogBg);
            // Close fires the UI close event and then removes and destroys this layer through
            // UIManager.
            Close();
        }
    }
}
