// Stand-in for UnityEngine.Texture, Texture2D, Cubemap, RenderTexture and Sprite (Unity engine): plain
// objects that keep their size, settings and (for Texture2D) their pixels; nothing is uploaded or drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Shadowmap = 3, Default = 7, RFloat = 14 }
    public enum RenderTextureReadWrite { Default }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public virtual TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
    }

    public class Texture2D : Texture
    {
        Color[] _pixels = new Color[0];
        int _pixelsOwner;

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            base.width = width; base.height = height;
            this.format = format;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            _pixels = new Color[width * height];
            _pixelsOwner = GetInstanceID();
        }

        Color[] Writable()
        {
            if (_pixelsOwner != GetInstanceID()) { _pixels = (Color[])_pixels.Clone(); _pixelsOwner = GetInstanceID(); }
            return _pixels;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }
        public int appliedCount { get; private set; }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width; y = ((y % height) + height) % height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y) => _pixels.Length == 0 ? default : _pixels[Index(x, y)];
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Writable(), colors.Length);
        }
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        /// <summary>
        /// Only counts calls here; Unity's Apply uploads the pixels to the GPU, and a true
        /// makeNoLongerReadable frees the CPU copy, which this stub keeps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => appliedCount++;
    }

    public class Cubemap : Texture
    {
        Cubemap() { }
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            base.width = width; base.height = width; this.format = format;
            dimension = TextureDimension.Cube;
        }
        public TextureFormat format { get; private set; }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            base.width = width; base.height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;
        internal bool created;
        internal bool temporary;

        /// <summary>
        /// Only sets a flag here; Unity's Create makes the GPU resource.
        /// </summary>
        public bool Create() { created = true; return true; }
        public void Release() => created = false;

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Each call builds a new texture in this stub, where Unity hands out textures from a pool
        /// and may return one released earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default,
            RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1) =>
            new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing, temporary = true, created = true, name = "TempBuffer" };
        /// <summary>
        /// Marks the texture destroyed instead of giving it back to a pool as Unity does.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            temp.Release();
            temp.destroyed = true;
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }
}
