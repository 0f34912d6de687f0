namespace ValroVo.SceneObj
{
    /// <summary>
    ///     场景事物
    /// </summary>
    public abstract class SceneItem : SceneEntity
    {
    }
}
