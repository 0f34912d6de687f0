namespace ValroVo.UI
{
    public enum ELayerType
    {
        Invalid = -1,
        View,           //界面节点: 跳转显示界面
        Dialog,         //对话框节点: 游戏运行时加载对话框
        Tip,            //提示节点: 提示信息
        /// <summary>
        /// Count is 3, one per layer from View to Tip.
        /// </summary>
        Count
    }
}
