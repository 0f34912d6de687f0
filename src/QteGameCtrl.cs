/*
 * Runs a quick-time minigame for one enemy. OpenQteGameView stores the enemy key, raises the
 * in-game flag and shows one of five minigame views, picked by the current level.
 * OnQteGameComplete is the closing half of that pair: it resumes the game, clears the flag, looks
 * the stored enemy up again and then kills it or restores its health. Only one key is kept, so a
 * second open before completion replaces the first enemy.
 */
using ValroVo;
using ValroVo.SceneObj;
using ValroVo.UI;
using UnityEngine;

/// <summary>
/// QTE点击小游戏
/// </summary>
public class QteGameCtrl : Singleton<QteGameCtrl>
{
    /// <summary>
    /// Key of the enemy that started the current minigame; OnQteGameComplete uses it to find that
    /// enemy again.
    /// </summary>
    private int mEnemyKey;

    private bool mInQteGame;

    public bool InQteGame
    {
        get { return mInQteGame; }
    }

    public void OpenQteGameView(int enemyKey)
    {
        mEnemyKey = enemyKey;
        mInQteGame = true;
        switch (Singleton<GameManager>.Instance.CurrentLevel)
        {
            case 1:
                Singleton<UIManager>.Instance.ShowLayer<QteGameClickView>(EUIName.QteGameClickView);
                break;
            case 2:
                Singleton<UIManager>.Instance.ShowLayer<QteGameCutView>(EUIName.QteGameCutView);
                break;
            case 3:
                Singleton<UIManager>.Instance.ShowLayer<QteGameDartsView>(EUIName.QteGameDartsView);
                break;
            case 4:
                Singleton<UIManager>.Instance.ShowLayer<QteGameSlideView>(EUIName.QteGameSlideView);
                break;
            case 5:
                Singleton<UIManager>.Instance.ShowLayer<QteGameNumView>(EUIName.QteGameNumView);
                break;
            // Levels outside 1 to 5, such as 0 or 6, fall here.
            default:
            {
                // Random.Range with integer arguments excludes the maximum, so this picks one of the
                // five QTE view names, which stand next to each other in EUIName.
                switch ((EUIName) Random.Range((int)EUIName.QteGameClickView, (int)EUIName.QteGameNumView + 1))
                {
                    case EUIName.QteGameClickView:
                        Singleton<UIManager>.Instance.ShowLayer<QteGameClickView>(EUIName.QteGameClickView);
                        break;
                    case EUIName.QteGameCutView:
                        Singleton<UIManager>.Instance.ShowLayer<QteGameCutView>(EUIName.QteGameCutView);
                        break;
                    case EUIName.QteGameDartsView:
                        Singleton<UIManager>.Instance.ShowLayer<QteGameDartsView>(EUIName.QteGameDartsView);
                        break;
                    case EUIName.QteGameSlideView:
                        Singleton<UIManager>.Instance.ShowLayer<QteGameSlideView>(EUIName.QteGameSlideView);
                        break;
                    case EUIName.QteGameNumView:
                        Singleton<UIManager>.Instance.ShowLayer<QteGameNumView>(EUIName.QteGameNumView);
                        break;
                }
                break;
            }
        }
        
    }

    public void OnQteGameComplete(EQteResult result)
    {
        // Resume runs before the lookup, so it happens even when the stored key no longer finds an
        // enemy.
        Singleton<GameManager>.Instance.OnGameResume();
        mInQteGame = false;
        SceneEnemy sceneEnemy;
        // If the key no longer finds an enemy, the result is dropped.
        if (!Singleton<FightManager>.Instance.GetEnemy(mEnemyKey, out sceneEnemy))
        {
            return;
        }
        // Results other than Success and Fail leave the enemy as it is.
        switch (result)
        {
            case EQteResult.Success:
                sceneEnemy.OnDie(false, false);
                break;
            case EQteResult.Fail:
                sceneEnemy.RecoverHp();
                break;
        }
    }
}
