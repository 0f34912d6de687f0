/*
 * Forwards a UI pointer click on this object to a single stored callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// QTE动画 在点击场景拍到脸上的骷髅
/// </summary>
public class QteClickSprSkull : MonoBehaviour, IPointerClickHandler
{
    private UnityAction mCallback;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (null != mCallback)
            mCallback();
    }

    public void AddClickCallback(UnityAction callback)
    {
        // Assignment replaces any earlier callback, so only the last one registered is called.
        mCallback = callback;
    }
}
