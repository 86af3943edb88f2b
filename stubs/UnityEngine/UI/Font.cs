// Stand-in for UnityEngine.Font and the text enums (Unity engine, text rendering module): a font is a named
// asset that keeps its values; there is no glyph data.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public string[] fontNames { get; set; } = new string[0];
        public Material material { get; set; }
        public bool dynamic { get; set; } = true;
        public int fontSize { get; set; } = 16;
        public int ascent => fontSize;
        public int lineHeight => Mathf.RoundToInt(fontSize * 1.15f);

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontNames = new[] { fontname }, fontSize = size };
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font(fontnames.Length > 0 ? fontnames[0] : "") { fontNames = fontnames, fontSize = size };
    }
}
