/*
 * Editor helper that saves each child's monster id and position as [id, x, y] arrays in
 * MonsterInfo.json.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class MonsterPositionCreate:MonoBehaviour
{
    [ContextMenu("OutputInfo")]
    private void CreateMonster()
    {
        var list = new System.Collections.Generic.List<int[]>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            var node = transform.GetChild(i);
            // Each child's name must be an integer id, otherwise int.Parse throws FormatException.
            var monsterId = int.Parse(node.name);
            float x = node.transform.localPosition.x;
            float y = node.transform.localPosition.y;
            // Coordinates are floored, so a child named "5" at (12.7, -3.2) gives [5, 12, -4].
            var d = new[] { monsterId, Mathf.FloorToInt(x), Mathf.FloorToInt(y) };
            list.Add(d);
        }
        var savePath = $"{Application.persistentDataPath}/MonsterInfo.json";
        Debug.Log(savePath);
        FileInfo t = new FileInfo(savePath);
        using (StreamWriter sw = t.CreateText())
        {
            sw.WriteLine(JsonConvert.SerializeObject(list));
        }
    }
}
