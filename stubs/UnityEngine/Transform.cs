// Stand-in for Unity's Transform and RectTransform: a 2D hierarchy with local position, scale and a
// rotation about z; world positions compose through the parents. A RectTransform adds a size (pivot in
// the middle) and stored anchors.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Vector3 mLocalScale = Vector3.one;
        internal Vector3 mLocalEuler;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => mLocalPosition;
            set => mLocalPosition = value;
        }

        public Vector3 localScale
        {
            get => mLocalScale;
            set => mLocalScale = value;
        }

        internal Quaternion localRotation
        {
            get => Quaternion.Euler(mLocalEuler.x, mLocalEuler.y, mLocalEuler.z);
            set => mLocalEuler = value.euler;
        }

        internal float WorldAngle => mLocalEuler.z + (parentTransform != null ? parentTransform.WorldAngle : 0);

        internal Vector3 LossyScale
        {
            get
            {
                var s = mLocalScale;
                if (parentTransform == null) return s;
                var p = parentTransform.LossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        /// <summary>
        /// Only the z angle counts here: the getter builds from the summed z angles and ignores x
        /// and y, and the setter keeps only the z of the given rotation. Unity's rotation is fully
        /// three-dimensional.
        /// </summary>
        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, WorldAngle);
            set => mLocalEuler = new Vector3(0, 0, value.euler.z - (parentTransform != null ? parentTransform.WorldAngle : 0));
        }

        public Vector3 position
        {
            get => parentTransform == null ? mLocalPosition : parentTransform.TransformPoint(mLocalPosition);
            set => mLocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        /// <summary>
        /// Only scale in x and y and rotation about z apply here, and the local z is added to the
        /// position unscaled. Unity applies the full 3D scale and rotation.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 local)
        {
            var s = LossyScale;
            var scaled = new Vector3(local.x * s.x, local.y * s.y, local.z);
            return position + Rotate(scaled, WorldAngle);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            var d = Rotate(world - position, -WorldAngle);
            var s = LossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, world.z);
        }

        private static Vector3 Rotate(Vector3 v, float degrees)
        {
            if (degrees == 0) return v;
            double r = degrees * Math.PI / 180;
            float c = (float) Math.Cos(r), s = (float) Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        public Transform parent => parentTransform;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            float angle = WorldAngle;
            Vector3 lossy = LossyScale;
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = world;
                float parentAngle = parent != null ? parent.WorldAngle : 0;
                mLocalEuler = new Vector3(mLocalEuler.x, mLocalEuler.y, angle - parentAngle);
                var ps = parent != null ? parent.LossyScale : Vector3.one;
                mLocalScale = new Vector3(ps.x == 0 ? 0 : lossy.x / ps.x, ps.y == 0 ? 0 : lossy.y / ps.y, ps.z == 0 ? 0 : lossy.z / ps.z);
            }
            Scene.RefreshActive(gameObject);
        }

        /// <summary>Moves this object under the parent (last child) or to the scene's roots, without messages.</summary>
        internal void AttachTo(Transform parent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Scene.RemoveRoot(gameObject);
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                Scene.SetInScene(gameObject, parent.gameObject.inScene);
            }
            else if (gameObject.inScene) Scene.AddRoot(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            var list = parentTransform != null ? parentTransform.children : Scene.Roots;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        internal int GetSiblingIndex() => (parentTransform != null ? parentTransform.children : Scene.Roots).IndexOf(this);

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.children)
                    if (child.gameObject.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        internal virtual void CopyFrom(Transform other)
        {
            mLocalPosition = other.mLocalPosition;
            mLocalScale = other.mLocalScale;
            mLocalEuler = other.mLocalEuler;
            parentTransform = other.parentTransform;
            children.AddRange(other.children);
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            else
            {
                int i = Scene.Roots.IndexOf(other);
                if (i >= 0) Scene.Roots[i] = this;
            }
            foreach (var child in children) child.parentTransform = this;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 mSizeDelta = new Vector2(100, 100);
        internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get => mSizeDelta;
            set => mSizeDelta = value;
        }

        public Vector2 anchorMin
        {
            get => mAnchorMin;
            set => mAnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => mAnchorMax;
            set => mAnchorMax = value;
        }

        /// <summary>
        /// The rect is always centred on the pivot and sized by sizeDelta alone. The anchors play
        /// no part here, whereas in Unity, stretched anchors add a share of the parent's size and
        /// the pivot sets the offset. For example, sizeDelta (200, 50) gives x -100, y -25, width
        /// 200, height 50.
        /// </summary>
        public Rect rect => new Rect(-mSizeDelta.x / 2, -mSizeDelta.y / 2, mSizeDelta.x, mSizeDelta.y);
    }
}
