// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (with coroutines) and the
// attributes the scripts use. Messages (Awake, Start, Update...) are sent by the player loop (Scene.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf = true;
        [NonSerialized] internal bool activeInHierarchy;
        [NonSerialized] internal bool inScene;
        [NonSerialized] internal int layerValue;

        public GameObject()
        {
            var t = new Transform();
            components.Add(t);
            t.gameObject = this;
            Scene.AddRoot(this);
            activeInHierarchy = true;
        }

        /// <summary>An object outside the scene: prefab templates and clones under construction.</summary>
        internal GameObject(bool outside)
        {
        }

        public Transform transform => (Transform) components[0];

        public GameObject gameObject => this;

        public int layer
        {
            get => layerValue;
            set => layerValue = value;
        }

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (transform is RectTransform || type == typeof(Transform)) return transform;
                var rect = new RectTransform();
                rect.CopyFrom(transform);
                components[0] = rect;
                rect.gameObject = this;
                return rect;
            }
            if (Component.NeedsRect(type) && !(transform is RectTransform)) AddComponent(typeof(RectTransform));
            var c = (Component) Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Scene.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Scene.RefreshActive(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject mGameObject;

        public GameObject gameObject
        {
            get => mGameObject;
            internal set => mGameObject = value;
        }

        public Transform transform => mGameObject.transform;

        public override string name
        {
            get => mGameObject.name;
            set => mGameObject.name = value;
        }

        public T GetComponent<T>() => mGameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();

        public bool TryGetComponent<T>(out T component)
        {
            component = mGameObject.GetComponent<T>();
            return component != null;
        }

        /// <summary>What the console's tree prints after the object's name, or null.</summary>
        internal virtual string ConsoleLabel => null;

        /// <summary>Graphics and UI parts make their object a RectTransform, as in Unity.</summary>
        internal static bool NeedsRect(Type type) =>
            type.Namespace != null && type.Namespace.StartsWith("UnityEngine.UI") || type == typeof(Canvas);
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;
        [NonSerialized] internal bool awoken, started, enabledCalled;

        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                Scene.RefreshEnabled(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        internal readonly string itemName;

        public ContextMenu(string itemName)
        {
            this.itemName = itemName;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; }
    }
}
