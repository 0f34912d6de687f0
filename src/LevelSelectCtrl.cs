/*
 * Keeps the chosen theme index and the level select view, which stays null until
 * OpenLevelSelectView shows it through the UI manager.
 */
using ValroVo;
using ValroVo.UI;

public class LevelSelectCtrl : Singleton<LevelSelectCtrl>
{
    /// <summary>
    /// 当前主题
    /// </summary>
    private int mCurrentTheme;

    public int CurrentTheme
    {
        get { return mCurrentTheme; }
        set { mCurrentTheme = value; }
    }
    
    private LevelSelectView mView;

    /// <summary>
    /// Set only by OpenLevelSelectView.
    /// </summary>
    public LevelSelectView View
    {
        get { return mView; }
    }

    public void OpenLevelSelectView()
    {
        mView = Singleton<UIManager>.Instance.ShowLayer<LevelSelectView>(EUIName.LevelSelectView);
    }
    
}
