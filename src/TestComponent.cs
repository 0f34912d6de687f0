/*
 * Plays the sprites array as a looping animation on this object's Image, advancing one frame every
 * fifth FixedUpdate.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TestComponent : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;

    private int mCurFrame = 0;

    private int mInterval = 0;

    public void FixedUpdate() 
    {
        // Post-increment: the test fails while the counter is 0 to 3, passes on the fifth call,
        // and the counter is then reset.
        if (mInterval++ > 3)
        {
            mInterval = 0;
            this.OnUpdate();
        }
    }

    private void OnUpdate()
    {
        if (sprites.Length == 0) return;
        // Wraps the index back into range, so the animation loops.
        if (mCurFrame >= sprites.Length)
        {
            mCurFrame = mCurFrame % sprites.Length;
        }

        Sprite sprite = sprites[mCurFrame];

        GetComponent<Image>().sprite = sprite;

        mCurFrame++;
    }
}
