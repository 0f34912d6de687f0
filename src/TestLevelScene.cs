/*
 * A context-menu action that calls CreateLevelNode on each direct child's levelNodeCreate
 * component, exporting every child level in turn.
 */
using UnityEngine;

public class TestLevelScene : MonoBehaviour
{
    [ContextMenu("OutputInfo")]
    void OutputInfo()
	{
        for(int i = 0; i < transform.childCount; ++i)
		{
            transform.GetChild(i).GetComponent<levelNodeCreate>().CreateLevelNode();
		}
    }

}
