// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): finds the raycast-target Graphics of its Canvas
// whose rectangle holds a screen point (screen pixels map onto the canvas rectangle by its scale factor),
// the topmost first. CanvasGroups that do not block raycasts are honoured.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] bool m_IgnoreReversedGraphics = true;

        Canvas canvas => GetComponent<Canvas>();
        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;
        public override Camera eventCamera => canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var root = RectTransform.Ensure(c.gameObject);
            float scale = c.scaleFactor > 0f ? c.scaleFactor : 1f;
            // This stub maps the screen point onto the canvas rectangle by the scale factor alone,
            // whatever the render mode; Unity's raycaster casts a ray from the event camera for
            // camera-space and world-space canvases.
            var world = root.TransformPoint(root.rect.min + eventData.position / scale);
            var hits = new List<RaycastResult>();
            int depth = 0;
            foreach (var g in c.GetComponentsInChildren<Graphic>())
            {
                // Depth here is the Graphic's place in hierarchy order, whereas Unity uses the
                // CanvasRenderer's absoluteDepth.
                depth++;
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvasRenderer.cull) continue;
                var rt = g.rectTransform;
                if (!rt.rect.Contains(rt.InverseTransformPoint(world))) continue;
                if (m_IgnoreReversedGraphics && Vector3.Dot(g.transform.forward, root.forward) <= 0f) continue;
                if (!g.Raycast(eventData.position, eventCamera)) continue;
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = depth, sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
                    worldPosition = world, worldNormal = -g.transform.forward, screenPosition = eventData.position
                });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var h in hits)
            {
                var r = h;
                r.index = resultAppendList.Count;
                resultAppendList.Add(r);
            }
        }
    }
}
