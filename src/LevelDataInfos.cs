using System.Collections.Generic;

/// <summary>
/// 关卡地图数据：Json/LevelInfo/theme{N}，由 LevelSaveView 导出、LevelSelectView 读取
/// </summary>
public class LevelDataInfos
{
    public Dictionary<string, List<LevelDataInfo>> levelInfo = new Dictionary<string, List<LevelDataInfo>>();  //节点组名 -> 节点列表
    public float maxHeight;     //最大高度
}
