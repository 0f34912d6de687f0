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
        private readonly int mSceneObjKey;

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
        /// The key is taken in the constructor, so every instance, including ones Unity creates,
        /// draws a new key from SceneManager.
        /// </summary>
        public SceneEntity()
        {
            mSceneObjKey = Singleton<SceneManager>.Instance.GenSceneKey();
            mSceneObjType = ESceneBaseType.Unknown;
            mIsDestory = false;
        }

        //对象唯一标识
        public int SceneObjKey => mSceneObjKey;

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
