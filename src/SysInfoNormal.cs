using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SysInfoNormal : MonoBehaviour
{
    [SerializeField] private Text textMsg;
    
    /// <desciption>
    /// Input       :none
    /// Return      :void
    /// other       :
    /// Description :设置信息
    /// </desciption>
    public void SetMsg(string msg)
    {
        textMsg.text = msg;

        // DOTween 动画
        Tween tween = transform.DOLocalMoveY(700, 1f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.Linear);
        tween.onComplete = OnMoveToPoint;
    }

    /// <desciption>
    /// Input       :none
    /// Return      :void
    /// other       :
    /// Description :移动完成
    /// </desciption>
    private void OnMoveToPoint()
    {
        Object.Destroy(gameObject);
    }
}
