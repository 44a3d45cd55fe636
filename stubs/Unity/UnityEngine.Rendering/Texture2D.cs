// Stand-in for Unity's Texture, Texture2D, TextureFormat and FilterMode (the engine can't be had here):
// a texture really holds its pixels, row-major from the bottom row, so the scripts can read back what they wrote.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        // Coordinates outside the texture repeat, as Unity's default wrap mode does.
        public void SetPixel(int x, int y, Color color)
        {
            m_Pixels[Index(x, y)] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null)
                throw new ArgumentNullException(nameof(colors));
            if (colors.Length < m_Pixels.Length)
                throw new ArgumentException("SetPixels: array size " + colors.Length + " is smaller than width*height " + m_Pixels.Length);
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        // Uploads to the GPU in Unity; here the pixels are already where they are read from.
        public void Apply()
        {
        }

        private int Index(int x, int y)
        {
            x %= m_Width;
            y %= m_Height;
            if (x < 0)
                x += m_Width;
            if (y < 0)
                y += m_Height;
            return y * m_Width + x;
        }

        internal override Object CloneObject()
        {
            var copy = (Texture2D)base.CloneObject();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }
    }
}
