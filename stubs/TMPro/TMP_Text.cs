// Stand-in for TextMesh Pro (TMPro plug-in): TMP_Text / TextMeshProUGUI keep their text and settings; with no
// glyph data, the text bounds are measured with fixed proportions of the font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Strikethrough = 64
    }

    // Horizontal flags (Left 1, Center 2, Right 4, Justified 8, Flush 16, Geometry 32) combined with vertical
    // ones (Top 256, Middle 512, Bottom 1024, Baseline 2048, Midline 4096, Capline 8192).
    public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected float m_lineSpacing;

        public bool havePropertiesChanged { get; set; } = true;
        void Changed() { havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); }

        public virtual string text { get => m_text; set { var v = value ?? string.Empty; if (m_text == v) return; m_text = v; Changed(); } }
        public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; Changed(); } }
        public FontStyles fontStyle { get => m_fontStyle; set { if (m_fontStyle == value) return; m_fontStyle = value; Changed(); } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { if (m_textAlignment == value) return; m_textAlignment = value; Changed(); } }
        public override Color color { get => base.color; set { if (base.color == value) return; base.color = value; havePropertiesChanged = true; } }

        float WrapWidth
        {
            get
            {
                if (!m_enableWordWrapping) return 0f;
                float w = rectTransform.rect.width - m_margin.x - m_margin.z;
                return w > 0f ? w : 0f;
            }
        }
        Vector2 Measure(float wrapWidth) => TextLayout.Measure(m_text, m_fontSize, 1f + m_lineSpacing / 100f, m_isRichText, wrapWidth);

        // The measured text placed in the rectangle (less the margins) by the alignment.
        public Bounds textBounds
        {
            get
            {
                var size = Measure(WrapWidth);
                var r = rectTransform.rect;
                float left = r.xMin + m_margin.x, right = r.xMax - m_margin.z, top = r.yMax - m_margin.y, bottom = r.yMin + m_margin.w;
                int a = (int)m_textAlignment;
                // Only Right (4) and Center (2) move the text sideways, so Justified and Flush
                // place it like Left. Vertically only Top (256) and Bottom (1024) are read, so
                // Baseline, Midline and Capline center it like Middle, unlike TextMesh Pro, where
                // these follow the font's lines. For example, Center (514) puts x and y at the
                // middle of the rectangle.
                float x = (a & 4) != 0 ? right - size.x / 2f : (a & 2) != 0 ? (left + right) / 2f : left + size.x / 2f;
                float y = (a & 256) != 0 ? top - size.y / 2f : (a & 1024) != 0 ? bottom + size.y / 2f : (top + bottom) / 2f;
                return new Bounds(new Vector3(x, y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
