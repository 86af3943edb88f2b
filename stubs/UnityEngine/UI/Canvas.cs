// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer (Unity engine, UI module): plain objects
// that keep the values set on them; nothing is drawn. A CanvasRenderer keeps the colour that Graphic fades.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int targetDisplay { get; set; }

        public bool isRootCanvas => ParentCanvas() == null;
        public Canvas rootCanvas { get { var c = this; for (var p = c.ParentCanvas(); p != null; p = p.ParentCanvas()) c = p; return c; } }
        public int renderOrder => rootCanvas.sortingOrder;
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        Canvas ParentCanvas()
        {
            for (var t = transform.parent; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Canvas>()) if (c.enabled) return c;
            return null;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

        // What the groups on a GameObject and its parents allow, as Selectable and the raycaster ask it.
        internal static bool Allows(GameObject g, bool interaction)
        {
            for (var t = g.transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!(interaction ? group.interactable : group.blocksRaycasts)) return false;
                    if (group.ignoreParentGroups) return true;
                }
            return true;
        }

        internal static float Alpha(GameObject g)
        {
            float a = 1f;
            for (var t = g.transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    a *= group.alpha;
                    if (group.ignoreParentGroups) return a;
                }
            return a;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color _color = Color.white;
        readonly List<Material> _materials = new List<Material>();

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public bool hasMoved => transform.hasChanged;
        public int absoluteDepth { get { var g = GetComponent<UI.Graphic>(); return g != null ? g.depth : -1; } }
        public int materialCount { get => _materials.Count; set { while (_materials.Count < value) _materials.Add(null); if (_materials.Count > value) _materials.RemoveRange(value, _materials.Count - value); } }
        public Texture texture { get; private set; }

        public void SetColor(Color color) => _color = color;
        public Color GetColor() => _color;
        public void SetAlpha(float alpha) => _color.a = alpha;
        public float GetAlpha() => _color.a;
        public float GetInheritedAlpha() => _color.a * CanvasGroup.Alpha(gameObject);
        public void SetMaterial(Material material, int index) { if (materialCount <= index) materialCount = index + 1; _materials[index] = material; }
        public void SetMaterial(Material material, Texture texture) { SetMaterial(material, 0); SetTexture(texture); }
        public Material GetMaterial() => GetMaterial(0);
        public Material GetMaterial(int index) => index < _materials.Count ? _materials[index] : null;
        public void SetTexture(Texture texture) => this.texture = texture;
        public void Clear() { _materials.Clear(); texture = null; }
    }
}
