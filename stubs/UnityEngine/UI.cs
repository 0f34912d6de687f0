// Stand-in for Unity's UnityEngine.UI (Selectable, Button, Graphic, Image, Text, Slider, ScrollRect,
// InputField, GridLayoutGroup, GraphicRaycaster) and UnityEngine.CanvasGroup. Nothing is drawn: the
// console's tree prints what a player would read (texts, buttons, slider values, fill amounts).
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float mAlpha = 1;

        public float alpha
        {
            get => mAlpha;
            set => mAlpha = value;
        }
    }
}

namespace UnityEngine.UI
{
    internal static class Label
    {
        internal static string Number(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);

        internal static string Quoted(string s) =>
            "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
    }

    public class Selectable : UIBehaviour, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        private bool mInteractable = true;
        private Transition mTransition = Transition.ColorTint;

        public bool interactable
        {
            get => mInteractable;
            set => mInteractable = value;
        }

        public Transition transition
        {
            get => mTransition;
            set => mTransition = value;
        }

        public virtual bool IsInteractable() => mInteractable;

        /// <summary>
        /// Empty in this stub; Unity's Selectable uses pointer up to leave its pressed state and
        /// update the transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => mOnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!enabled || !gameObject.activeInHierarchy || !interactable) return;
            onClick.Invoke();
        }

        internal override string ConsoleLabel => interactable ? "[button]" : "[button off]";
    }

    public abstract class Graphic : UIBehaviour
    {
        private Color mColor = Color.white;
        private Material mMaterial;

        public Color color
        {
            get => mColor;
            set => mColor = value;
        }

        public Material material
        {
            get => mMaterial;
            set => mMaterial = value;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite mSprite;
        private float mFillAmount = 1;

        public Sprite sprite
        {
            get => mSprite;
            set => mSprite = value;
        }

        public float fillAmount
        {
            get => mFillAmount;
            set => mFillAmount = Mathf.Clamp(value, 0, 1);
        }

        internal override string ConsoleLabel => mFillAmount != 1 ? "[fill " + Label.Number(mFillAmount) + "]" : null;
    }

    public class Text : MaskableGraphic
    {
        private string mText = "";
        private Font mFont;
        private int mFontSize = 14;
        private TextAnchor mAlignment = TextAnchor.UpperLeft;

        public string text
        {
            get => mText;
            set => mText = value ?? "";
        }

        public Font font
        {
            get => mFont;
            set => mFont = value;
        }

        public int fontSize
        {
            get => mFontSize;
            set => mFontSize = value;
        }

        public TextAnchor alignment
        {
            get => mAlignment;
            set => mAlignment = value;
        }

        internal override string ConsoleLabel => Label.Quoted(mText);
    }

    public class Slider : Selectable
    {
        private float mValue;

        /// <summary>
        /// Clamped to 0 through 1 with no change event; Unity's Slider clamps to its minValue and
        /// maxValue and invokes onValueChanged.
        /// </summary>
        public float value
        {
            get => mValue;
            set => mValue = Mathf.Clamp(value, 0, 1);
        }

        internal override string ConsoleLabel => "[slider " + Label.Number(mValue) + "]";
    }

    public class InputField : Selectable
    {
        private string mText = "";

        public string text
        {
            get => mText;
            set => mText = value ?? "";
        }

        internal override string ConsoleLabel => "[input " + Label.Quoted(mText) + "]";
    }

    /// <summary>Horizontal scrolling only: content's x = 0 shows its left end (0), x = -(content width - view width) its right end (1).</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform mContent;
        private bool mHorizontal = true;

        /// <summary>The child named "content" when not set, as the editor's ScrollView has it.</summary>
        public RectTransform content
        {
            get
            {
                // Unity's ScrollRect does no such lookup, and its content stays null until
                // assigned. Here the search repeats on every read while no child named "content"
                // exists.
                if (!mContent)
                {
                    var t = transform.Find("content");
                    mContent = t ? t.gameObject.AddComponent<RectTransform>() : null;
                }
                return mContent;
            }
        }

        public bool horizontal
        {
            get => mHorizontal;
            set => mHorizontal = value;
        }

        /// <summary>How far content can move: its width minus the view's width.</summary>
        private float Range => content.sizeDelta.x - (transform is RectTransform r ? r.sizeDelta.x : 0);

        public float horizontalNormalizedPosition
        {
            get
            {
                if (!content) return 0;
                float range = Range;
                return range <= 0 ? 0 : -content.localPosition.x / range;
            }
            set
            {
                if (!content) return;
                float range = Range;
                if (range <= 0) return;
                var p = content.localPosition;
                content.localPosition = new Vector3(-value * range, p.y, p.z);
            }
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Moves content by the raw drag delta, clamped to the range, with no elastic overshoot or
        /// inertia. Only horizontal drags count, unlike Unity's ScrollRect.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!mHorizontal || !content) return;
            float range = Range;
            if (range <= 0) return;
            var p = content.localPosition;
            content.localPosition = new Vector3(Mathf.Clamp(p.x + eventData.delta.x, -range, 0), p.y, p.z);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        private Vector2 mCellSize = new Vector2(100, 100);
        private Vector2 mSpacing;

        public Vector2 cellSize
        {
            get => mCellSize;
            set => mCellSize = value;
        }

        public Vector2 spacing
        {
            get => mSpacing;
            set => mSpacing = value;
        }
    }

    /// <summary>
    /// Empty here, so nothing is raycast; Unity's GraphicRaycaster finds the graphics of its canvas
    /// under a pointer.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
