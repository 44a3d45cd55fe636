// Stand-in for Unity's UnityEngine.Vector2 (the engine can't be had here): only the members the scripts use.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Vector2, this has no magnitude, normalized, Distance, one or division, and it
    /// has only Vector2 * float, not float * Vector2.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        private const float kEpsilon = 0.00001F;

        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0F, 0F); } }

        public float sqrMagnitude { get { return x * x + y * y; } }

        public static float Dot(Vector2 lhs, Vector2 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }

        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        // Approximate, as Unity: the difference is shorter than 1e-5.
        public static bool operator ==(Vector2 lhs, Vector2 rhs)
        {
            float diffX = lhs.x - rhs.x;
            float diffY = lhs.y - rhs.y;
            return (diffX * diffX + diffY * diffY) < kEpsilon * kEpsilon;
        }

        public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0F); }

        public override bool Equals(object other) { return other is Vector2 v && Equals(v); }

        public bool Equals(Vector2 other) { return x.Equals(other.x) && y.Equals(other.y); }

        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
    }
}
