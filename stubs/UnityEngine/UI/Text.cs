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
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text { get => m_Text; set { var v = value ?? string.Empty; if (m_Text == v) return; m_Text = v; SetVerticesDirty(); SetLayoutDirty(); } }
        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }
        public bool alignByGeometry { get => m_AlignByGeometry; set => m_AlignByGeometry = value; }
        public float lineSpacing { get => m_LineSpacing; set { if (m_LineSpacing == value) return; m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool supportRichText { get => m_RichText; set { if (m_RichText == value) return; m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool resizeTextForBestFit { get => m_BestFit; set { if (m_BestFit == value) return; m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }

        public override Texture mainTexture => font != null && font.material != null ? font.material.mainTexture : null;
        public float pixelsPerUnit { get { var c = canvas; return c != null ? c.scaleFactor : 1f; } }
        public virtual float preferredWidth => TextLayout.Measure(m_Text, m_FontSize, m_LineSpacing, m_RichText, 0f).x;
        public virtual float preferredHeight =>
            TextLayout.Measure(m_Text, m_FontSize, m_LineSpacing, m_RichText, m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f).y;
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
