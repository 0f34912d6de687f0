/*
 * Editor helper that writes one JSON file per direct child of this Transform, named after the
 * child. Each file lists that child's own children, skipping any named "bg". Every entry records
 * the sprite name, RectTransform size, local position and local scale.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

class MonsterPortraitTest:MonoBehaviour
{
    [ContextMenu("OutputInfo")]
    private void OutputInfo()
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            CreateMonsterPortrait(child);
        }
    }

    private void CreateMonsterPortrait(Transform child)
    {
        var infos = new System.Collections.Generic.List<NodeInfo>();
        for (int i = 0; i < child.childCount; i++)
        {
            var targetNode = child.GetChild(i);
            // Only the exact name "bg" is skipped. Every other child must have an Image with a
            // sprite assigned, or this read throws.
            if (targetNode.name == "bg") continue;
            var info = new NodeInfo()
            {
                imgName = targetNode.GetComponent<Image>().sprite.name,
                size = targetNode.GetComponent<RectTransform>().sizeDelta,
                position = targetNode.localPosition,
                scale = targetNode.localScale,
            };
            infos.Add(info);
        }

        // Two children with the same name write to the same path, so the later one overwrites the
        // earlier.
        var savePath = $"{Application.persistentDataPath}/{child.name}.json";
        Debug.Log(savePath);
        FileInfo t = new FileInfo(savePath);
        using (StreamWriter sw = t.CreateText())
        {
            sw.WriteLine(JsonConvert.SerializeObject(infos));
        }
    }
}
