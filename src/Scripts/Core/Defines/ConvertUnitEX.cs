using System.Globalization;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Unit conversion and number parsing (files are written en-US, so parsing ignores the current culture)
    /// </summary>
    public static class ConvertUnitEX
    {
        /// <summary>
        /// Spacing (mm) at which the pixel rate is 1: a 200 x rate section then spans 40 mm at any spacing
        /// </summary>
        private const float ReferenceSpacing = 0.2f;

        public static int IntParse(string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static long LongParse(string value)
        {
            long result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static float FloatParse(string value)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        public static bool BoolParse(string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }

        /// <summary>
        /// "high.mid.low" as high * 10000 + mid * 100 + low
        /// </summary>
        public static int Version2Int(string version)
        {
            if (string.IsNullOrEmpty(version))
                return 0;

            string[] parts = version.Split('.');
            int result = 0;
            for (int i = 0; i < 3; i++)
            {
                result = result * 100 + (i < parts.Length ? IntParse(parts[i]) : 0);
            }
            return result;
        }

        public static float GetPixelRate(float spacing)
        {
            return ReferenceSpacing / spacing;
        }

        public static float Millimeter2Pixel(float millimeter, float spacing)
        {
            return millimeter / spacing;
        }

        public static float Pixel2Millimeter(float pixel, float spacing)
        {
            return pixel * spacing;
        }
    }
}
