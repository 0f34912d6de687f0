// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the pointer event data, the handler
// interfaces, the EventSystem (always present, no pointer over the UI for console touches) and the
// dispatch Unity's ExecuteEvents does (nearest object up the parents, every handler component there).
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
        }
    }

    public class BaseEventData
    {
        internal BaseEventData()
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        internal PointerEventData()
        {
        }

        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public Vector2 delta { get; internal set; }

        /// <summary>The console's pointer is always the left button.</summary>
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem sCurrent;

        internal EventSystem()
        {
        }

        /// <summary>The scene has no EventSystem object, so one is made outside the scene.</summary>
        public static EventSystem current
        {
            get
            {
                if (!sCurrent)
                {
                    var go = new GameObject(true) { name = "EventSystem" };
                    var t = new Transform();
                    go.components.Add(t);
                    t.gameObject = go;
                    sCurrent = new EventSystem();
                    go.components.Add(sCurrent);
                    sCurrent.gameObject = go;
                }
                return sCurrent;
            }
        }

        /// <summary>Console touches are meant for the game world; taps on the UI use click.</summary>
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    /// <summary>Sends events as Unity's ExecuteEvents does.</summary>
    internal static class EventDispatch
    {
        private static bool Handles<T>(Component c) =>
            c is T && c && (!(c is Behaviour b) || b.enabled && b.gameObject.activeInHierarchy);

        /// <summary>The nearest object, from the target up its parents, with a handler of type T; null when none.</summary>
        internal static GameObject Nearest<T>(GameObject target)
        {
            for (var t = target ? target.transform : null; t != null; t = t.parentTransform)
                foreach (var c in t.gameObject.components)
                    if (Handles<T>(c)) return t.gameObject;
            return null;
        }

        /// <summary>Calls every component of that object that handles T; an exception is logged.</summary>
        internal static void Execute<T>(GameObject go, Action<T> call)
        {
            if (!go) return;
            foreach (var c in go.components.ToArray())
            {
                if (!Handles<T>(c)) continue;
                try
                {
                    call((T) (object) c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Sends the event to the nearest handler from the target up.</summary>
        internal static void ExecuteHierarchy<T>(GameObject target, Action<T> call) => Execute(Nearest<T>(target), call);
    }
}
