/*
 * Lists the game's UIs as one enum, with view screens first and then dialogs. Values are implicit,
 * so each name's integer depends on its order.
 */
namespace ValroVo.UI
{
    /// <summary>
    /// 游戏UI
    /// </summary>
    public enum EUIName
    {
        Invalid = -1,               //无效
        /////////////////////界面节点///////////////////////

        LoginView,

        MainNavigateView,

        LevelSelectView,

        QteGameClickView,

        QteGameCutView,
        QteGameDartsView,       
        QteGameSlideView,
        QteGameNumView,

        BattleView,

        /////////////////对话框节点/////////////////

        SettlementSucDialog,

        SettlementFailDialog,

        StartDialog,

        GuideDialog,

        CollectDialog,

        PopupDialog,

        SignDialog,

        FindMonsterDialog,

        DebugDialog,

        Count
    }
}
