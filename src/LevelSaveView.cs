/*
 * Exports a level layout to JSON. For the background and environment children it records sprite
 * name, size, local position and scale, and for the level-area children size, position and scale
 * with this object's name in place of a sprite. The three lists go under fixed keys together with
 * maxHeight, and the result is written to a file named after this GameObject in the persistent
 * data path. The lifecycle overrides are empty, so nothing happens until OutputInfo is called.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ValroVo.UI;
using Newtonsoft.Json;

/// <summary>
/// LevelSave视图
/// 用于制定关卡的资源组
/// </summary>
public class LevelSaveView : ViewBase
{
    [SerializeField] private Transform bgNode = null;           //背景
    [SerializeField] private Transform environmentNode = null;  //场景元素
    [SerializeField] private Transform levelNode = null;        //关卡区域
    [SerializeField] private float maxHeight = 0;               //最大高度

    protected override void InitEvent()
    {
    }

    protected override void InitUI()
    {
    }

    protected override void OnDisplay()
    {
    }

    protected override void RemoveFromStage()
    {
    }

    protected override void OnUpdate()
    {
    }

    public void OutputInfo()
    {
        LevelDataInfos _saveData = new LevelDataInfos();
        List<LevelDataInfo> _bgDatas = new List<LevelDataInfo>();
        for (int i = 0; i < bgNode.childCount; i++)
        {
            Transform bg = bgNode.GetChild(i);
            Image image = bg.GetComponent<Image>();
            // Children without an Image or its sprite are skipped, but the index still counts, so
            // the ids can have gaps, such as bg_0, bg_2.
            if (image && image.sprite)
            {
                string _imageName = image.sprite.name;
                // sizeDelta is stored, which equals the rect's real size only when its anchors
                // meet at one point.
                Vector2 _size = bg.GetComponent<RectTransform>().sizeDelta;
                // Converting localPosition to Vector2 drops the z value.
                Vector2 _position = bg.localPosition;
                Vector2 _scale = bg.localScale;
                LevelDataInfo _info = new LevelDataInfo(string.Format("bg_{0}", i), _imageName, _size, _position, _scale);
                _bgDatas.Add(_info);
            }
        }
        _saveData.levelInfo.Add("bgNode", _bgDatas);

        List<LevelDataInfo> _environmentDatas = new List<LevelDataInfo>();
        for (int i = 0; i < environmentNode.childCount; i++)
        {
            Transform environment = environmentNode.GetChild(i);
            Image image = environment.GetComponent<Image>();
            // Same skip rule as the backgrounds, so environment ids can have gaps too.
            if (image && image.sprite)
            {
                string _imageName = image.sprite.name;
                Vector2 _size = environment.GetComponent<RectTransform>().sizeDelta;
                Vector2 _position = environment.localPosition;
                Vector2 _scale = environment.localScale;
                LevelDataInfo _info = new LevelDataInfo(string.Format("environment_{0}", i), _imageName, _size, _position, _scale);
                _environmentDatas.Add(_info);
            }
        }
        _saveData.levelInfo.Add("environmentNode", _environmentDatas);

        List<LevelDataInfo> _levelDatas = new List<LevelDataInfo>();
        for (int i = 0; i < levelNode.childCount; i++)
        {
            Transform area = levelNode.GetChild(i);
            // Every area child is recorded with no image check, so each must carry a RectTransform
            // or reading sizeDelta fails.
            Vector2 _size = area.GetComponent<RectTransform>().sizeDelta;
            Vector2 _position = area.localPosition;
            Vector2 _scale = area.localScale;
            LevelDataInfo _info = new LevelDataInfo(string.Format("level_{0}", i), this.name, _size, _position, _scale);
            _levelDatas.Add(_info);
        }
        _saveData.levelInfo.Add("levelNode", _levelDatas);

        _saveData.maxHeight = maxHeight;

        // CreateText creates the file or overwrites an existing one, and the using block flushes
        // and closes it after the single JSON line.
        FileInfo _fileInfo = new FileInfo(string.Format("{0}/{1}.json", Application.persistentDataPath, this.name));
        using (StreamWriter _writer = _fileInfo.CreateText())
        {
            _writer.WriteLine(JsonConvert.SerializeObject(_saveData));
        }
    }
}
