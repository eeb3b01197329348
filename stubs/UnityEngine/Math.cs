// Stand-in for the UnityEngine engine API (host not rebuilt): value types and math helpers —
// Vector2, Vector3, Quaternion, Color, Color32, Rect, Mathf, Random, Hash128, LayerMask.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public void Normalize() { var m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        /// <summary>
        /// Internal here, while Unity's Vector3.magnitude is public.
        /// </summary>
        internal float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public void Normalize() { var m = magnitude; if (m > 1e-5f) { x /= m; y /= m; z /= m; } else { x = y = z = 0; } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { var d = lhs - rhs; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }
        public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
        /// <summary>Rotation by z, then x, then y (degrees), as the engine composes Euler angles.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
        }
        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis.Normalize();
            double h = angle * Math.PI / 360.0; float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }
        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var q = rotation;
            if (q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0) q = identity;
            var r = q * new Quaternion(point.x, point.y, point.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color grey { get { return gray; } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    [Serializable]
    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        static byte B(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }
        public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int Min(int a, int b) { return a < b ? a : b; }
    }

    public sealed class Random
    {
        static System.Random s_rng = new System.Random();
        internal static void ResetState() { s_rng = new System.Random(); }
        public static void InitState(int seed) { s_rng = new System.Random(seed); }
        /// <summary>Between min (inclusive) and max (exclusive); min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
        /// <summary>
        /// NextDouble never returns 1, while Unity's Random.value can return both 0 and 1.
        /// </summary>
        public static float value { get { return (float)s_rng.NextDouble(); } }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        internal ulong hi, lo;
        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? string.Empty).Trim().PadRight(32, '0');
            ulong.TryParse(s.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h);
            ulong.TryParse(s.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var l);
            return new Hash128 { hi = h, lo = l };
        }
        public bool Equals(Hash128 o) { return hi == o.hi && lo == o.lo; }
        public override bool Equals(object o) { return o is Hash128 h && Equals(h); }
        public override int GetHashCode() { return HashCode.Combine(hi, lo); }
        public override string ToString() { return hi.ToString("x16") + lo.ToString("x16"); }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these built-in names are known, so a layer added in the project settings gives -1
        /// here, whereas Unity finds it.
        /// </summary>
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(s_layers, layerName); }
    }
}
