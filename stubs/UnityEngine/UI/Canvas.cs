// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer (Unity engine, UI module): plain objects
// that keep the values set on them; nothing is drawn. A CanvasRenderer keeps the colour that Graphic fades.

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public Canvas rootCanvas { get { var c = this; for (var p = c.ParentCanvas(); p != null; p = p.ParentCanvas()) c = p; return c; } }
        public int renderOrder => rootCanvas.sortingOrder;

        Canvas ParentCanvas()
        {
            for (var t = transform.parent; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Canvas>()) if (c.enabled) return c;
            return null;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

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
    }

    public sealed class CanvasRenderer : Component
    {
        Color _color = Color.white;

        public bool cull { get; set; }

        public void SetColor(Color color) => _color = color;
        public Color GetColor() => _color;
    }
}
