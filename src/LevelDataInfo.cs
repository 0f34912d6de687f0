using UnityEngine;

/// <summary>
/// 地图上的一个节点
/// </summary>
public class LevelDataInfo
{
    public string name;         //节点名
    public string imageName;    //图片名
    public Vector2 size;        //大小
    public Vector2 position;    //位置
    public Vector2 scale;       //缩放

    /// <summary>
    /// Parameters are named as the fields: Newtonsoft binds the JSON through this constructor.
    /// </summary>
    public LevelDataInfo(string name, string imageName, Vector2 size, Vector2 position, Vector2 scale)
    {
        this.name = name;
        this.imageName = imageName;
        this.size = size;
        this.position = position;
        this.scale = scale;
    }
}
