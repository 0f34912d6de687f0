/*
 * Exports one level layout to a JSON file named after this GameObject, in the persistent data
 * path. It scans four child groups found by name and, for every child in each, records an image
 * name, size delta, local position and scale. The third group is flagged as shaking, and the
 * fourth as items, which use the object's own name instead of its sprite name. Entries keep group
 * order, then hierarchy order.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo;
using ValroVo.SceneObj;
using System.IO;
using Newtonsoft.Json;

public class levelNodeCreate : MonoBehaviour
{

    public void CreateLevelNode()
	{
        List<LevelNodeInfo> levelNodeInfos = new List<LevelNodeInfo>();
        Transform parent_0 = transform.Find("bj");
        // Find returns null for a missing group, which converts to false, so absent groups are
        // skipped rather than failing.
        if (parent_0) 
        {
            for (int i = 0; i < parent_0.childCount; ++i)
            {
                // Each child here must have an Image with a sprite, since the sprite's name is
                // read directly.
                var child = parent_0.GetChild(i);
                LevelNodeInfo levelNodeInfo = new LevelNodeInfo()
                {
                    imgName = child.GetComponent<UnityEngine.UI.Image>().sprite.name,
                    isItem = false,
                    isShake = false,
                    size = child.GetComponent<RectTransform>().sizeDelta,
                    position = child.localPosition,
                    scale = child.localScale
                };
                levelNodeInfos.Add(levelNodeInfo);
            }
        }

        Transform parent_1 = transform.Find("dimian");
        if (parent_1) 
        {
            for (int i = 0; i < parent_1.childCount; ++i)
            {
                var child = parent_1.GetChild(i);
                LevelNodeInfo levelNodeInfo = new LevelNodeInfo()
                {
                    imgName = child.GetComponent<UnityEngine.UI.Image>().sprite.name,
                    isItem = false,
                    isShake = false,
                    size = child.GetComponent<RectTransform>().sizeDelta,
                    position = child.localPosition,
                    scale = child.localScale
                };
                levelNodeInfos.Add(levelNodeInfo);
            }
        }

        Transform parent_2 = transform.Find("zhsh");
        if (parent_2) 
        {
            for (int i = 0; i < parent_2.childCount; ++i)
            {
                var child = parent_2.GetChild(i);
                LevelNodeInfo levelNodeInfo = new LevelNodeInfo()
                {
                    imgName = child.GetComponent<UnityEngine.UI.Image>().sprite.name,
                    isItem = false,
                    isShake = true,
                    size = child.GetComponent<RectTransform>().sizeDelta,
                    position = child.localPosition,
                    scale = child.localScale
                };
                levelNodeInfos.Add(levelNodeInfo);
            }
        }

        Transform parent_3 = transform.Find("item");
        if (parent_3) 
        {
            for (int i = 0; i < parent_3.childCount; ++i)
            {
                var child = parent_3.GetChild(i);
                // Item entries use the child's GameObject name, so they need no Image or sprite,
                // only a RectTransform for the size.
                LevelNodeInfo levelNodeInfo = new LevelNodeInfo()
                {
                    imgName = child.name,
                    isItem = true,
                    isShake = false,
                    size = child.GetComponent<RectTransform>().sizeDelta,
                    position = child.localPosition,
                    scale = child.localScale
                };
                levelNodeInfos.Add(levelNodeInfo);
            }
        }

        // The file name comes from this GameObject's name, so two level objects with the same name
        // overwrite each other's output, because CreateText replaces existing files.
        var savePath = string.Format("{0}/{1}.json", Application.persistentDataPath, this.name);
        Debug.Log(savePath);
        using (var streamWriter = new FileInfo(savePath).CreateText())
        {
            //输出json
            streamWriter.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(levelNodeInfos));
        }
    }
}
