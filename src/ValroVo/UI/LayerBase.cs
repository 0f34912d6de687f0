/*
 * Base for UI layers that UIManager shows, sorts and closes. Unity's Start runs InitUIBefore,
 * InitUI and InitEvent in that order. The first Update calls OnDisplay once before OnUpdate, and
 * every later Update calls only OnUpdate. UIManager assigns the name and a rising depth, then
 * orders siblings by ZIndex and then Depth. Close fires a UIClose event, lets the subclass clean
 * up, and then has UIManager unregister and destroy the object.
 */
using ValroVo.MEvent;
using UnityEngine;

namespace ValroVo.UI
{
    /// <summary>
    ///     UI 管理基类
    /// </summary>
    public abstract class LayerBase : MonoBehaviour
    {
        /// <summary>
        /// Primary sort key in UIManager: a higher value places the layer later among siblings.
        /// Layers with equal values fall back to Depth.
        /// </summary>
        [SerializeField] private int zIndex;

        //的窗口对象实例
        private EUIName mUiName = EUIName.Invalid;

        private ELayerType mLayerType = ELayerType.Invalid;

        //UI窗口对应的脚本实例
        protected object mClass;

        protected object mData;
        /// <summary>
        /// Set from UIManager's counter each time the layer is shown, so a layer shown later has a
        /// larger depth.
        /// </summary>
        protected int mDepth;

        protected bool mFirstUpdate;

        /// <summary>
        ///     构造器
        /// </summary>
        protected LayerBase(ELayerType layerType)
        {
            mLayerType = layerType;
        }

        public EUIName UIName => mUiName;
        public ELayerType LayerType => mLayerType;

        public int ZIndex => zIndex;

        //窗口的显示深度两个属性可以用于对界面的窗口进行排序
        public int Depth => mDepth;

        /// <summary>
        ///     Close this instance.
        /// </summary>
        public void Close()
        {
            //发出关闭弹窗事件
            EventManager.Instance.Fire(eEventType.UIClose, mUiName);


            // The subclass cleans up while the layer is still registered.
            RemoveFromStage();
            // Must come last: CloseLayer removes the map entry and destroys this GameObject.
            UIManager.Instance.CloseLayer(mUiName);
        }

        private void Start()
        {
            InitUIBefore();
            InitUI();
            InitEvent();
        }

        private void Update()
        {
            // OnDisplay runs in the first Update after Start, so the UI and events are already
            // initialised.
            if (!mFirstUpdate)
            {
                mFirstUpdate = true;
                OnDisplay();
            }

            OnUpdate();
        }

        public void SetUIName(EUIName uiName)
        {
            mUiName = uiName;
        }

        public void SetDepth(int depth)
        {
            mDepth = depth;
        }

        public void InitData(params object[] args)
        {
            // Expects at least two arguments: the script instance first, then the data.
            mClass = args[0];
            mData = args[1];
        }

        /// <summary>
        ///     在执行界面初始化前级先执行
        /// </summary>
        protected virtual void InitUIBefore()
        {
        }

        /// <summary>
        ///     界面初始化
        /// </summary>
        protected abstract void InitUI();

        /// <summary>
        ///     初始化界面事件
        /// </summary>
        protected abstract void InitEvent();

        /// <summary>
        ///     从舞台上清理自身
        /// </summary>
        protected abstract void RemoveFromStage();

        /// <summary>
        ///     当界面显示时
        /// </summary>
        protected abstract void OnDisplay();

        /// <summary>
        ///     界面显示后的更新动作
        /// </summary>
        protected abstract void OnUpdate();
    }
}
