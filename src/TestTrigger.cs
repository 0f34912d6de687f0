/*
 * Each frame, checks whether this object's local position lies inside the rectangle of the first
 * RectTransform on other or its children, shifted by other's world position, and logs the position
 * when it does.
 */
using System.Collections.Generic;
using UnityEngine;
using ValroVo.Utils;

public class TestTrigger : MonoBehaviour
{
    [SerializeField]
    Transform other;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var rect = other.gameObject.GetComponentInChildren<RectTransform>().rect;
        var offset = (Vector2)other.position;
        List<Vector2> points = new List<Vector2>();
        // Corners go clockwise from bottom-left. For example, a rect from -50 to 50 wide with
        // other at x=100 spans x from 50 to 150.
        points.Add(new Vector2(rect.xMin + offset.x, rect.yMin + offset.y));
        points.Add(new Vector2(rect.xMin + offset.x, rect.yMax + offset.y));
        points.Add(new Vector2(rect.xMax + offset.x, rect.yMax + offset.y));
        points.Add(new Vector2(rect.xMax + offset.x, rect.yMin + offset.y));

        if (GameMath.IsPointInPolygon(transform.localPosition, points))
        {
            Debug.LogFormat("~~~B {0} {1}", transform.localPosition.x, transform.localPosition.y);
        }
    }
}
