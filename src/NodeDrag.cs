/*
 * Passes the vertical pointer movement of each drag event to a single callback; registering a new
 * callback replaces the old one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NodeDrag:MonoBehaviour,IDragHandler
{

    DragCallback mDragCallback;
    public void OnDrag(PointerEventData eventData)
    {
        mDragCallback?.Invoke(eventData.delta.y);
    }
    public void RegisterDragCallback(DragCallback callback)
    {
        mDragCallback = callback;
    }
}
