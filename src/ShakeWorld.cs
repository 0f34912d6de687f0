/*
 * Jitters this object's RectTransform anchorMax for setShakeTime seconds each time the component
 * is enabled. After that it disables itself, and OnDisable restores anchorMax to (1, 1).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShakeWorld : MonoBehaviour
{
    /// <summary>
    /// 相机抖动剧烈程度系数
    /// </summary>
    public float shakeLevel = 10f;

    private bool isshakeCamera = false;
    public float setShakeTime = 0.3f;
    private float fps;
    public float shakeFps = 60f;

    private float shakeTime;
    private float frameTime;
    private float shakeDelta = 0.005f;
    private RectTransform selfRect;

    void OnEnable()
    {
        isshakeCamera = true;
        selfRect = this.gameObject.GetComponent<RectTransform>();
        // The duration and rate are copied here, so changing setShakeTime or shakeFps in the
        // middle of a shake only takes effect on the next enable.
        shakeTime = this.setShakeTime;
        fps = this.shakeFps;
        // Starts at 0.03, which is above 1/60, so the first Update of a shake already moves the
        // anchor.
        frameTime = 0.03f;
        shakeDelta = 0.005f;
    }

    void OnDisable()
    {
        selfRect.anchorMax = new Vector2(1f, 1f);
        isshakeCamera = false;
    }

    void Update()
    {
        if (isshakeCamera)
        {
            if (this.shakeTime > 0.0f)
            {
                this.shakeTime -= Time.deltaTime;
                if (this.shakeTime <= 0.0f)
                {
                    // Disabling triggers OnDisable, which resets the anchor.
                    this.enabled = false;
                    return;
                }
                this.frameTime += Time.deltaTime;
                if (this.frameTime > (1.0 / this.fps))
                {
                    this.frameTime = 0.0f;
                    // Random.value lies in [0, 1], so with shakeDelta 0.005 and shakeLevel 10 each
                    // axis gets an offset between -0.005 and 0.045.
                    selfRect.anchorMax = new Vector2(1f + shakeDelta * (-1 + shakeLevel * Random.value), 1f + shakeDelta * (-1 + shakeLevel * Random.value));
                }
            }
        }
    }
}
