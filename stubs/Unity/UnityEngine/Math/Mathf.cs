// Stand-in for Unity's UnityEngine.Mathf (the engine can't be had here): only the members the scripts use.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 1F / (PI * 2F / 360F);

        public static float Abs(float f) { return Math.Abs(f); }

        public static int Abs(int value) { return Math.Abs(value); }

        public static float Acos(float f) { return (float)Math.Acos(f); }

        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        public static float Sin(float f) { return (float)Math.Sin(f); }

        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

        public static float Floor(float f) { return (float)Math.Floor(f); }

        // Unity rounds halves to even, as Math.Round does by default.
        public static float Round(float f) { return (float)Math.Round(f); }

        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0F, 1F);
        }

        public static float Min(float a, float b) { return a < b ? a : b; }

        public static float Max(float a, float b) { return a > b ? a : b; }

        public static float Max(params float[] values)
        {
            int len = values.Length;
            if (len == 0)
            {
                return 0;
            }
            float m = values[0];
            for (int i = 1; i < len; i++)
            {
                if (values[i] > m)
                {
                    m = values[i];
                }
            }
            return m;
        }

        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float DeltaAngle(float current, float target)
        {
            float t = target - current;
            float delta = Clamp(t - Floor(t / 360.0F) * 360.0F, 0.0F, 360.0F);
            if (delta > 180.0F)
            {
                delta -= 360.0F;
            }
            return delta;
        }
    }
}
