/*
 * Collects four keys into one combination that, on matching a fixed value, shows the debug dialog,
 * and keeps an ad flag that OpenAd and CloseAd set.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo;
using ValroVo.UI;

public class DebugTool : Singleton<DebugTool>
{
    private readonly List<int> mOpenKeys = new List<int>();
    private readonly int OpenKey = 2332;
    private bool mCloseAd = false;

    public bool IsCloseAd { get { return mCloseAd; } }

    public void AddOpenKey(int key)
    {
        mOpenKeys.Add(key);
        if (mOpenKeys.Count == 4)
        {
            int result = 0;
            // Key i is weighted by 10^i, so the first key added is the ones digit: keys 1, 2, 3, 4
            // give 4321. The list empties after every fourth key, match or not.
            for(int i = mOpenKeys.Count - 1; i >= 0; i--)
            {
                result += mOpenKeys[i] * (int)Mathf.Pow(10, i);
            }
            if(result == OpenKey)
            {
                UIManager.Instance.ShowLayer<DebugDialog>(EUIName.DebugDialog);
            }
            ClearOpenKeys();
        }
    }

    public void ClearOpenKeys()
    {
        mOpenKeys.Clear();
    }

    public void OpenAd()
    {
        mCloseAd = false;
    }

    public void CloseAd()
    {
        mCloseAd = true;
    }
}
