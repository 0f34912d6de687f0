/*
 * From the Inspector's context menu, calls OutputInfo on the LevelSaveView of each direct child,
 * not grandchildren.
 */
using UnityEngine;

public class LevelSave : MonoBehaviour
{
    [ContextMenu("OutputInfo")]
    private void OutputInfo()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<LevelSaveView>().OutputInfo();
        }
    }
}
