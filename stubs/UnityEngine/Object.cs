// Stand-in for Unity's UnityEngine.Object: names, Instantiate (whole-hierarchy clone with the serialized
// fields copied and references into the clone re-pointed), deferred Destroy, and "destroyed equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string mName;

        public virtual string name
        {
            get => mName;
            set => mName = value;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component) pair.Value, map);
            Scene.AddRoot(clone);
            Scene.RefreshActive(clone);
            return (T) map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(true) { name = source.name };
            go.activeSelf = source.activeSelf;
            go.layer = source.layer;
            map[source] = go;
            foreach (var c in source.components)
            {
                Component copy;
                if (c is Transform)
                {
                    copy = c is RectTransform ? new RectTransform() : new Transform();
                    go.components.Add(copy);
                    copy.gameObject = go;
                }
                else
                {
                    copy = (Component) Activator.CreateInstance(c.GetType(), true);
                    go.components.Add(copy);
                    copy.gameObject = go;
                }
                map[c] = copy;
            }
            if (parent != null) go.transform.AttachTo(parent);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.CopiedFields(from.GetType()))
                f.SetValue(to, MapValue(f.GetValue(from), map));
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList) Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(MapValue(item, map));
                    return newList;
                default:
                    // Run-time state of the stand-ins (event listeners, animation state) is not serialized: a fresh one.
                    var type = value.GetType();
                    return type.IsClass && type.Assembly == Serialization.StubAssembly && !(value is string)
                        ? Activator.CreateInstance(type, true) : value;
            }
        }

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            Scene.DeferDestroy(obj is Transform t ? t.gameObject : obj);
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().Name})";
    }

    /// <summary>Which fields Instantiate copies: serialized fields of the game's components, all state of the stand-ins'.</summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, List<FieldInfo>> Cache = new Dictionary<Type, List<FieldInfo>>();
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.DeclaringType.Assembly == StubAssembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static List<FieldInfo> CopiedFields(Type type)
        {
            if (Cache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && !f.FieldType.IsSubclassOf(typeof(Delegate))) list.Add(f);
            Cache[type] = list;
            return list;
        }
    }
}
