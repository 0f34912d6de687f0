using UnityEngine;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     场景实体基类
    /// </summary>
    public abstract class SceneEntity : MonoBehaviour
    {
        /// <summary>
        ///     唯一主键
        /// </summary>
        private int mSceneObjKey;

        /// <summary>
        ///     实体名称
        /// </summary>
        protected string mEntityName;

        /// <summary>
        ///     实体类型
        /// </summary>
        protected ESceneBaseType mSceneObjType;

        protected bool mIsDestory;

        /// <summary>
        /// Unity may run the constructor for throwaway instances and off the main thread, so the
        /// key is drawn from SceneManager on first use of SceneObjKey instead.
        /// </summary>
        public SceneEntity()
        {
            mSceneObjType = ESceneBaseType.Unknown;
            mIsDestory = false;
        }

        //对象唯一标识
        public int SceneObjKey => mSceneObjKey != 0 ? mSceneObjKey : (mSceneObjKey = Singleton<SceneManager>.Instance.GenSceneKey());

        public string EntityName => mEntityName;

        /// <summary>
        ///     逻辑接口
        /// </summary>
        public virtual void OnInit()
        {
            mIsDestory = false;
        }

        protected abstract void OnRelease();

        /// <summary>
        /// OnRelease runs before the GameObject is destroyed, so subclasses can still reach their
        /// components there.
        /// </summary>
        public void Release()
        {
            OnRelease();
            // Guards against the GameObject already having been destroyed by Unity.
            if (gameObject)
            {
                Destroy(gameObject);
            }
        }
    }
}
