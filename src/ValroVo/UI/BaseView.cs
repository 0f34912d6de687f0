using UnityEngine;

namespace ValroVo.UI
{
    /// <summary>
    ///     通用的界面
    /// </summary>
    public abstract class BaseView : MonoBehaviour
    {
        /// <summary>
        ///     Called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
        }

        private void OnEnable()
        {
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void LateUpdate()
        {
        }

        private void OnGUI()
        {
        }

        private void OnDisable()
        {
        }

        private void OnDestroy()
        {
        }
    }
}
