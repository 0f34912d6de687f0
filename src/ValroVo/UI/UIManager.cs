/*
 * Manages UI layers under a single "UI" node that OnStart creates on the main canvas; OnStart must
 * run before layers are shown. ShowLayer either reactivates a registered layer or loads its prefab
 * from the UI asset bundle by enum name, instantiates it, parents it under the node and registers
 * it. Either way the layer takes the next value of a rising depth counter, and siblings are
 * re-sorted by ZIndex, then Depth. CloseLayer unregisters and destroys a layer. The map holds at
 * most one layer per valid name.
 */
using System;
using System.Collections.Generic;
using ValroVo.MEvent;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace ValroVo.UI
{
    /// <summary>
    ///     UI管理器
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        private readonly Dictionary<EUIName, LayerBase> mLayerMap = new Dictionary<EUIName, LayerBase>();
        /// <summary>
        /// Only ever increases, so each show gets a larger depth than any earlier one.
        /// </summary>
        private int mShowDepth;
        private Transform mUiNode;

        public void OnStart()
        {
            CreateUINode();
        }

        public T ShowLayer<T>(EUIName uiName) where T : LayerBase
        {
            T t;
            if (GetLayer(uiName, out t))
            {
                t.gameObject.SetActive(true);
                // A reshown layer gets a fresh, higher depth, so among equal ZIndex values it
                // moves last and draws on top.
                t.SetDepth(mShowDepth++);
                SortLayerUI();
                return t;
            }

            var bundleDir = Global.AssetBundleUIPath;
            var bundleName = Enum.GetName(typeof(EUIName), uiName);
            
            // The enum member name doubles as the asset name inside the UI bundle.
            var panelObj = AssetBundleMgr.LoadRes<GameObject>(bundleDir, bundleName);
            if (panelObj == null)
            {
                // A missing prefab returns null without using up a depth value.
                return null;
            }

            var layerObj = Object.Instantiate(panelObj);

            var layer = layerObj.GetComponent<LayerBase>();
            // Depth is set before AddLayer so that the sort it triggers already sees the new
            // value.
            layer.SetDepth(mShowDepth++);
            // If the UI node is missing, AddLayer returns early, so the instance stays unparented
            // and unregistered.
            AddLayer(uiName, layerObj);

            // Returns null when the prefab's layer component is not a T, even though it has been
            // registered.
            return layerObj.GetComponent<T>();
        }

        public void CloseLayer(EUIName uiName)
        {
            LayerBase layer;
            if (GetLayer(uiName, out layer))
            {
                UnRegisterLayer(uiName);
                // Object.Destroy takes effect at the end of the frame.
                Object.Destroy(layer.gameObject);
            }
        }

        public void AddSysInfoObj(Transform t)
        {
            // Without a UI node the object is left where it is.
            if (mUiNode)
            {
                t.SetParent(mUiNode, false);
                t.localPosition = Vector3.zero;
            }
        }

        public void CloseAllLayer()
        {
            var tfUiNode = mUiNode;
            // The count is read once. Each Close destroys its child only at the end of the frame,
            // so the indexes stay valid through the loop.
            var count = tfUiNode.childCount;
            for (var i = 0; i < count; i++)
            {
                // Close goes through LayerBase, so each layer fires its close event and runs its
                // own cleanup.
                tfUiNode.GetChild(i).GetComponent<LayerBase>().Close();
            }
        }

        public bool IsInvalidUIName(EUIName uiName)
        {
            // Valid names lie strictly between Invalid and Count.
            return uiName <= EUIName.Invalid || uiName >= EUIName.Count;
        }

        /// <summary>
        ///     进入游戏
        /// </summary>
        public void EnterGamePlayingState()
        {
            CloseAllLayer();
            // Every other layer is closed first, leaving only the battle view.
            ShowLayer<BattleView>(EUIName.BattleView);
        }

        /// <summary>
        ///     退出游戏
        /// </summary>
        public void ExitGamePlayingState()
        {
            CloseAllLayer();
        }

        public bool CheckLevelSelectViewActive()
        {
            //结算界面状态和选择界面进行互斥
            return mUiNode.childCount <= 2;
        }

        private void AddLayer(EUIName uiName, GameObject layerObj)
        {
            var layer = layerObj.GetComponent<LayerBase>();
            var layerParentNode = mUiNode;
            // A missing node means the layer is neither parented nor registered.
            if (layerParentNode == null)
            {
                return;
            }

            layer.transform.SetParent(layerParentNode, false);

            RegisterLayer(uiName, layer);
            SortLayerUI();
        }

        /// <summary>
        ///     注册窗口进窗口管理列表
        /// </summary>
        /// <param name="uiName"></param>
        /// <param name="layer"></param>
        private void RegisterLayer(EUIName uiName, LayerBase layer)
        {
            // Invalid or out-of-range names are not registered.
            if (IsInvalidUIName(uiName))
            {
                return;
            }

            // For a duplicate name the first layer stays mapped, and the new one keeps its default
            // Invalid name.
            if (mLayerMap.ContainsKey(uiName))
            {
                return;
            }

            mLayerMap.Add(uiName, layer);
            layer.SetUIName(uiName);
        }

        private void UnRegisterLayer(EUIName uiName)
        {
            if (IsInvalidUIName(uiName))
            {
                return;
            }

            // Remove returns false when the name was not registered, and that case is logged.
            if (!mLayerMap.Remove(uiName))
            {
                Debug.LogErrorFormat("");
            }
        }

        /// <summary>
        ///     层级排序
        /// </summary>
        private void SortLayerUI()
        {
            var arr = new List<LayerBase>();

            var cout = mUiNode.childCount; 
            for (var i = 0; i < cout; i++)
            {
                var child = mUiNode.GetChild(i);
                // Null children and children without LayerBase are skipped, so other objects keep
                // their places relative to one another.
                if (child == null)
                {
                    continue;
                }

                var layer = child.GetComponent<LayerBase>();
                if (layer == null)
                {
                    continue;
                }

                arr.Add(layer);
            }

            // Ascending ZIndex, then ascending Depth. Example: (Z 0, D 5), (Z 1, D 2) and (Z 0, D
            // 3) sort to D 3, D 5, then the Z 1 layer.
            arr.Sort(delegate(LayerBase a, LayerBase b)
                {
                    if (a.ZIndex == b.ZIndex)
                    {
                        return a.Depth - b.Depth;
                    }

                    return a.ZIndex - b.ZIndex;
                }
            );

            var index = 0;
            // Lower sibling indexes draw first, so the last layer in the sorted list appears on
            // top.
            arr.ForEach(l => { l.transform.SetSiblingIndex(index++); });
        }

        /// <summary>
        ///     判断窗口是否存在
        /// </summary>
        /// <param name="uiName"></param>
        /// <param name="layer">存在时返回的窗口</param>
        /// <returns></returns>
        public bool GetLayer<T>(EUIName uiName, out T layer) where T : LayerBase
        {
            if (mLayerMap.ContainsKey(uiName))
            {
                // Throws InvalidCastException when the stored layer is not a T.
                layer = (T)mLayerMap[uiName];
                return true;
            }

            layer = null;
            return false;
        }

        private void CreateUINode()
        {
            var canvas = Singleton<LogicManager>.Instance.MainCanvas;
            // With no main canvas no node is made, and later AddLayer calls return without
            // parenting.
            if (!canvas)
            {
                return;
            }

            var node = new GameObject
            {
                name = "UI"
            };
            node.transform.SetParent(canvas.transform, false);
            node.transform.localPosition = Vector3.zero;
            node.layer = Global.LayerUI;

            //uinode RectTransform和其父画布对齐
            var nodeRect = node.AddComponent<RectTransform>();
            // Anchors stretched from 0 to 1 with a zero sizeDelta make the node exactly fill its
            // parent.
            nodeRect.anchorMin = Vector2.zero;
            nodeRect.anchorMax = Vector2.one;
            nodeRect.sizeDelta = Vector2.zero;
            nodeRect.localScale = Vector3.one;

            //uinode Canvas组件，区分sortingLayerName和orderInLayer
            var nodeCanvas = node.AddComponent<Canvas>();
            // overrideSorting lets this nested canvas use its own sorting layer, "UIEx", instead
            // of the parent's order.
            nodeCanvas.overrideSorting = true;
            nodeCanvas.sortingLayerName = "UIEx";
            //UINode GraphicRaycaster 注意添加雷射器才能响应UI事件
            node.AddComponent<GraphicRaycaster>();

            mUiNode = node.transform;
            // Sibling index 2 sets the node's place among the canvas children; the Audio node
            // takes index 0 when it is created.
            mUiNode.SetSiblingIndex(2);
        }
    }
}
