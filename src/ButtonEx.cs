/*
 * Adds a press animation and a click sound to the UI button. On pointer release it plays one of
 * two sounds, then shrinks the transform to 70% of its starting scale and back. On a left click it
 * delays onClick until that 0.3 s animation has finished. If a child named imgGradient exists,
 * Start gives it an endless colour pulse.
 */
using System.Collections;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonEx : Button
{
    [SerializeField] private bool CommonAudio = true;
    
    readonly float ZoomScale = 0.7f;    //缩放比例
    
    readonly float ZoomTime = 0.15f;    //缩小时间

    readonly float EnlargeTime = 0.15f; //放大时间
    
    /// <summary>
    /// Captured once in Start, so every press animates relative to the scale the button had at
    /// startup. Only x and y are kept.
    /// </summary>
    Vector2 InitScale;
    protected override void Start()
    {
        InitScale = new Vector2(transform.localScale.x, transform.localScale.y);
        Transform trans = transform.Find("imgGradient");
        if (trans)
        {
            // Tweens the gradient image to light grey over 1 s. With -1 loops and Yoyo it goes
            // back and forth forever.
            var tweenerCore = trans.GetComponent<Image>().DOColor(new Color(0.8f, 0.8f, 0.8f), 1);
            tweenerCore.SetEase(Ease.Linear);
            tweenerCore.SetLoops(-1, LoopType.Yoyo);
        }
    }
    
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // Sound and animation run only for an interactable button, and only after the base class
        // has handled the release.
        if (!interactable) return;
        if (CommonAudio)
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickButton,false);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySound(ESoundName.ClickButtonOther,false);
        }

        // Example: a starting scale of (1, 1) goes to (0.7, 0.7) in 0.15 s, then back to (1, 1) in
        // 0.15 s. The sequence plays the two tweens back to back.
        Vector2 zoomScale = InitScale * ZoomScale;
        var shrink = transform.DOScale(zoomScale, ZoomTime);
        var enlarge = transform.DOScale(InitScale, EnlargeTime);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(shrink);
        sequence.Append(enlarge);
    }

    /// <summary>
    /// Replaces the immediate invoke from Button, with its left-button and interactable checks.
    /// onClick fires 0.3 s (0.15 + 0.15) later on unscaled time, so it still fires while the game
    /// is paused.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
        StartCoroutine(Click());
    }
    
    IEnumerator Click()
    {
        yield return new WaitForSecondsRealtime(ZoomTime + EnlargeTime);
        onClick.Invoke();
    }
    
    public void OnSelect()
    {
        // OnSelect and UnSelect tint an Image on this same object, so one must be attached.
        GetComponent<Image>().color = Color.white;
    }
    
    public void UnSelect()
    {
        GetComponent<Image>().color = Color.gray;
    }
}
