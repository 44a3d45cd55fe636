// Stand-in for Unity's UnityEngine.Color (the engine can't be had here): only the members the scripts use.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Color, this has no three-argument constructor (with alpha 1), no green, cyan
    /// or grey, and no arithmetic operators.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        private const float kEpsilon = 0.00001F;

        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1F, 0F, 0F, 1F); } }
        public static Color blue { get { return new Color(0F, 0F, 1F, 1F); } }
        public static Color white { get { return new Color(1F, 1F, 1F, 1F); } }
        public static Color black { get { return new Color(0F, 0F, 0F, 1F); } }
        public static Color yellow { get { return new Color(1F, 235F / 255F, 4F / 255F, 1F); } }
        public static Color magenta { get { return new Color(1F, 0F, 1F, 1F); } }
        public static Color gray { get { return new Color(.5F, .5F, .5F, 1F); } }
        public static Color clear { get { return new Color(0F, 0F, 0F, 0F); } }

        // Approximate, as Unity (compared as a Vector4: the difference is shorter than 1e-5). Equals is exact.
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r;
            float dg = lhs.g - rhs.g;
            float db = lhs.b - rhs.b;
            float da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < kEpsilon * kEpsilon;
        }

        public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Color c && Equals(c); }

        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        public override int GetHashCode()
        {
            return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        }
    }
}
