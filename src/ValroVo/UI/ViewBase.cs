/*
 * Base for fixed views, registered with ELayerType.View.
 */
namespace ValroVo.UI
{
    /// <summary>
    ///     固定界面的基类
    /// </summary>
    public abstract class ViewBase : LayerBase
    {
        protected ViewBase() : base(ELayerType.View)
        {
        }
    }
}
