// Stand-in for Unity's value types and math helpers: Vector2, Vector3, Quaternion (a rotation kept as
// Euler angles), Rect, Color, Mathf, Random and TextAnchor. The vectors serialize as {x, y(, z)}.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [JsonObject(MemberSerialization.OptIn)]
    public struct Vector2
    {
        [JsonProperty] public float x;
        [JsonProperty] public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float) Math.Sqrt(sqrMagnitude);

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    [JsonObject(MemberSerialization.OptIn)]
    public struct Vector3
    {
        [JsonProperty] public float x;
        [JsonProperty] public float y;
        [JsonProperty] public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal Vector3 euler;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
    }

    public struct Rect
    {
        private float mX, mY, mWidth, mHeight;

        /// <summary>
        /// Internal in this stub, so code outside the assembly cannot build a Rect; Unity's Rect
        /// constructor is public.
        /// </summary>
        internal Rect(float x, float y, float width, float height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        /// <summary>
        /// These bounds take the smaller or larger edge, so a negative width or height gives the
        /// same box as a positive one; in Unity, xMin is the stored x and xMax is x + width, even
        /// when width is negative.
        /// </summary>
        public float xMin => Math.Min(mX, mX + mWidth);
        public float xMax => Math.Max(mX, mX + mWidth);
        public float yMin => Math.Min(mY, mY + mHeight);
        public float yMax => Math.Max(mY, mY + mHeight);

        public Vector2 center
        {
            get => new Vector2(mX + mWidth / 2, mY + mHeight / 2);
            set
            {
                mX = value.x - mWidth / 2;
                mY = value.y - mHeight / 2;
            }
        }

        public bool Overlaps(Rect other) =>
            other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        /// <summary>
        /// allowInverse is ignored here, but the bounds above are already ordered, so this acts
        /// like Unity's Overlaps with allowInverse true.
        /// </summary>
        public bool Overlaps(Rect other, bool allowInverse) => Overlaps(other);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color black => new Color(0, 0, 0);
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public static class Mathf
    {
        public const float PI = (float) Math.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float) Math.Sqrt(f);
        public static float Acos(float f) => (float) Math.Acos(f);
        public static float Pow(float f, float p) => (float) Math.Pow(f, p);
        public static float Floor(float f) => (float) Math.Floor(f);
        public static int FloorToInt(float f) => (int) Math.Floor(f);
        public static int CeilToInt(float f) => (int) Math.Ceiling(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : Source.Next(min, max);

        /// <summary>
        /// NextDouble is below 1, so max itself never comes back; Unity's float Range can return
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float) Source.NextDouble() * (max - min);

        public static float value => (float) Source.NextDouble();
    }
}
