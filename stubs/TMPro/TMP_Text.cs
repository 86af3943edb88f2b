// Stand-in for TextMesh Pro (TMPro plug-in): TMP_Text / TextMeshProUGUI keep their text and settings; with no
// glyph data, the preferred size and text bounds are measured with fixed proportions of the font size.
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    // Horizontal flags (Left 1, Center 2, Right 4, Justified 8, Flush 16, Geometry 32) combined with vertical
    // ones (Top 256, Middle 512, Bottom 1024, Baseline 2048, Midline 4096, Capline 8192).
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_maxVisibleWords = 99999;
        [SerializeField] protected int m_maxVisibleLines = 99999;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected float m_fontSizeMin = 18f, m_fontSizeMax = 72f;

        public bool havePropertiesChanged { get; set; } = true;
        void Changed() { havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); }

        public virtual string text { get => m_text; set { var v = value ?? string.Empty; if (m_text == v) return; m_text = v; Changed(); } }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(string sourceText, float arg0) => SetText(sourceText, new[] { arg0 });
        public void SetText(string sourceText, float arg0, float arg1) => SetText(sourceText, new[] { arg0, arg1 });
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => SetText(sourceText, new[] { arg0, arg1, arg2 });

        // "{i}" is the i-th number, "{i:d}" the i-th number with d decimals.
        static readonly Regex Placeholder = new Regex(@"\{(\d)(?::(\d+))?\}");
        void SetText(string format, float[] args) =>
            text = Placeholder.Replace(format ?? "", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                if (i >= args.Length) return m.Value;
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
                return args[i].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
            });
        public string GetParsedText() => TextLayout.Strip(m_text, m_isRichText);

        public TMP_FontAsset font { get => m_fontAsset; set { if (m_fontAsset == value) return; m_fontAsset = value; Changed(); } }
        public Material fontSharedMaterial { get => m_sharedMaterial ?? m_fontAsset?.material; set { m_sharedMaterial = value; Changed(); } }
        public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; Changed(); } }
        public float fontSizeMin { get => m_fontSizeMin; set { m_fontSizeMin = value; Changed(); } }
        public float fontSizeMax { get => m_fontSizeMax; set { m_fontSizeMax = value; Changed(); } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; Changed(); } }
        public FontStyles fontStyle { get => m_fontStyle; set { if (m_fontStyle == value) return; m_fontStyle = value; Changed(); } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { if (m_textAlignment == value) return; m_textAlignment = value; Changed(); } }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { if (m_enableWordWrapping == value) return; m_enableWordWrapping = value; Changed(); } }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; Changed(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { if (m_maxVisibleCharacters == value) return; m_maxVisibleCharacters = value; Changed(); } }
        public int maxVisibleWords { get => m_maxVisibleWords; set { m_maxVisibleWords = value; Changed(); } }
        public int maxVisibleLines { get => m_maxVisibleLines; set { m_maxVisibleLines = value; Changed(); } }
        public bool richText { get => m_isRichText; set { if (m_isRichText == value) return; m_isRichText = value; Changed(); } }
        public Vector4 margin { get => m_margin; set { if (m_margin == value) return; m_margin = value; Changed(); } }
        public bool isRightToLeftText { get => m_isRightToLeft; set { if (m_isRightToLeft == value) return; m_isRightToLeft = value; Changed(); } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; Changed(); } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; Changed(); } }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public override Color color { get => base.color; set { if (base.color == value) return; base.color = value; havePropertiesChanged = true; } }
        public override Texture mainTexture => fontSharedMaterial != null ? fontSharedMaterial.mainTexture : null;

        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) => havePropertiesChanged = false;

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

        public float preferredWidth => Measure(0f).x + m_margin.x + m_margin.z;
        public float preferredHeight => Measure(WrapWidth).y + m_margin.y + m_margin.w;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string text) => TextLayout.Measure(text, m_fontSize, 1f + m_lineSpacing / 100f, m_isRichText, 0f);
        public float renderedWidth => textBounds.size.x;
        public float renderedHeight => textBounds.size.y;

        // The measured text placed in the rectangle (less the margins) by the alignment.
        public Bounds textBounds
        {
            get
            {
                var size = Measure(WrapWidth);
                var r = rectTransform.rect;
                float left = r.xMin + m_margin.x, right = r.xMax - m_margin.z, top = r.yMax - m_margin.y, bottom = r.yMin + m_margin.w;
                int a = (int)m_textAlignment;
                float x = (a & 4) != 0 ? right - size.x / 2f : (a & 2) != 0 ? (left + right) / 2f : left + size.x / 2f;
                float y = (a & 256) != 0 ? top - size.y / 2f : (a & 1024) != 0 ? bottom + size.y / 2f : (top + bottom) / 2f;
                return new Bounds(new Vector3(x, y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
        public bool isTextOverflowing => Measure(WrapWidth).y > rectTransform.rect.height - m_margin.y - m_margin.w;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
