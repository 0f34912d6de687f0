/*
 * Opens the success or the failure settlement dialog through the UI manager; the class keeps no
 * state.
 */
using ValroVo;
using ValroVo.UI;

public class SettlementCtrl : Singleton<SettlementCtrl>
{
    public void OpenSettlementSucDialog()
    {
        Singleton<UIManager>.Instance.ShowLayer<SettlementSucDialog>(EUIName.SettlementSucDialog);
    }

    public void OpenSettlementFailDialog()
    {
        Singleton<UIManager>.Instance.ShowLayer<SettlementFailDialog>(EUIName.SettlementFailDialog);
    }
}
