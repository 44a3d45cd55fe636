// Stand-in for Unity's UnityEngine.UI.Text (the engine can't be had here): keeps its text, font and size;
// preferredWidth is an estimate from the longest line (rich-text tags left out): an em for wide (CJK) characters,
// about half an em for the others.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in s_Tags.Replace(m_Text, string.Empty).Split('\n'))
                {
                    float ems = 0f;
                    foreach (char c in line)
                        ems += IsWide(c) ? 1f : c == ' ' ? 0.3f : 0.55f;
                    // The font and its glyph metrics are ignored here; Unity measures the text
                    // with the font, so widths will not match.
                    widest = Math.Max(widest, ems * m_FontSize);
                }
                return widest;
            }
        }

        private static bool IsWide(char c)
        {
            return c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60));
        }
    }
}
