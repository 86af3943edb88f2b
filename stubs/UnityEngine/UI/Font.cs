// Stand-in for UnityEngine.Font and TextAnchor (Unity engine, text rendering module): a font is a named asset;
// there is no glyph data.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter = 4 }

    public sealed class Font : Object
    {
        public Font() { }
    }
}
