/*
 * Base for pooled objects; the pool assigns the id when it creates one and sets -1 when destroying
 * it.
 */
namespace ValroVo
{
    /// <summary>
    /// 对象池对象基类   2017-11-22 10:29
    /// </summary>
    public class PoolObject
    {
        private int mPoolObjectId;

        public int PoolObjectId
        {
            get { return mPoolObjectId; }
            set { mPoolObjectId = value; }
        }

    }
}
