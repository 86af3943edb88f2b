// Stand-in for UnityEngine.UI.Text (Unity UI): keeps its text and settings. With no glyph data, the
// preferred size is measured with fixed proportions of the font size (TextLayout below).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] Font m_Font;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;

        /// <summary>
        /// Clearing the text also marks the layout dirty here, unlike Unity, which marks only the
        /// vertices dirty when the text becomes empty.
        /// </summary>
        public virtual string text { get => m_Text; set { var v = value ?? string.Empty; if (m_Text == v) return; m_Text = v; SetVerticesDirty(); SetLayoutDirty(); } }
        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }

        public virtual float preferredWidth => TextLayout.Measure(m_Text, m_FontSize, m_LineSpacing, m_RichText, 0f).x;
    }

    // Text size without glyph data: a character is half the font size wide, a line 1.15 font sizes high.
    internal static class TextLayout
    {
        const float CharWidth = 0.5f, LineHeight = 1.15f;
        static readonly Regex Tags = new Regex("<[^>]*>");

        internal static string Strip(string text, bool rich) => rich && text != null ? Tags.Replace(text, "") : text ?? "";

        internal static Vector2 Measure(string text, float fontSize, float lineSpacing, bool rich, float wrapWidth)
        {
            text = Strip(text, rich);
            if (text.Length == 0) return Vector2.zero;
            float charWidth = fontSize * CharWidth, widest = 0f;
            int lines = 0;
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                float width = paragraph.Length * charWidth;
                if (wrapWidth > 0f && width > wrapWidth)
                {
                    float line = 0f;
                    lines++;
                    foreach (var word in paragraph.Split(' '))
                    {
                        float w = word.Length * charWidth, add = line > 0f ? w + charWidth : w;
                        if (line > 0f && line + add > wrapWidth) { lines++; widest = Mathf.Max(widest, line); line = w; }
                        else line += add;
                    }
                    widest = Mathf.Max(widest, line);
                }
                else { lines++; widest = Mathf.Max(widest, width); }
            }
            return new Vector2(widest, lines * fontSize * LineHeight * lineSpacing);
        }
    }
}
