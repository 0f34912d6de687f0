/*
 * On each left click, draws three random integers from 0 to 99, logs them, and reorders three UI
 * images. The image with the largest number gets sibling index 2 and the one with the smallest
 * gets index 0, so the largest ends up drawn on top because later siblings render over earlier
 * ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestDepth : MonoBehaviour
{
    [SerializeField]
    Image img0;
    [SerializeField]
    Image img1;
    [SerializeField]
    Image img2;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            int a =  Random.Range(0, 100);
            int b = Random.Range(0, 100);
            int c = Random.Range(0, 100);
            Debug.Log( "~~~" + a.ToString() + " " + b.ToString() + " " + c.ToString());
            // Each branch handles one strict ordering of a, b and c. If any two are equal, no
            // branch matches and the order stays unchanged. Example: a=70, b=40, c=10 puts img0 at
            // 2, img1 at 1 and img2 at 0.
            if (a > b && b > c)
            {
                img0.transform.SetSiblingIndex(2);
                img1.transform.SetSiblingIndex(1);
                img2.transform.SetSiblingIndex(0);
            }
            else if (a > c && c > b)
            {
                img0.transform.SetSiblingIndex(2);
                img2.transform.SetSiblingIndex(1);
                img1.transform.SetSiblingIndex(0);
            }
            else if (b > a && a > c )
            {
                img1.transform.SetSiblingIndex(2);
                img0.transform.SetSiblingIndex(1);
                img2.transform.SetSiblingIndex(0);
            }
            else if (b > c && c > a )
            {
                img1.transform.SetSiblingIndex(2);
                img2.transform.SetSiblingIndex(1);
                img0.transform.SetSiblingIndex(0);
            }
            else if (c > a && a > b )
            {
                img2.transform.SetSiblingIndex(2);
                img0.transform.SetSiblingIndex(1);
                img1.transform.SetSiblingIndex(0);
            }
            else if (c > b && b > a )
            {
                img2.transform.SetSiblingIndex(2);
                img1.transform.SetSiblingIndex(1);
                img0.transform.SetSiblingIndex(0);
            }
        }
    }
}
