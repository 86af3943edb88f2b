// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and Image (Unity UI): plain components that keep
// their values. CrossFadeColor / CrossFadeAlpha change the CanvasRenderer's colour at once or over time
// (a coroutine), as Unity's do; nothing is drawn.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        Coroutine m_Fade;

        public virtual Color color { get => m_Color; set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => RectTransform.Ensure(gameObject);
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// These dirty markers have empty bodies in this stub, so changing colour, sprite or fill
        /// amount schedules nothing; Unity's Graphic registers the graphic with the canvas update
        /// registry for a layout, vertex or material rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        /// <summary>
        /// This stub does not consult the GameObject's ICanvasRaycastFilter components (such as
        /// Image's alpha hit test), unlike Unity's Graphic.Raycast, which lets each of them reject
        /// the point.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && CanvasGroup.Allows(gameObject, false);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            var renderer = canvasRenderer;
            var from = renderer.GetColor();
            if (!useRGB) { targetColor.r = from.r; targetColor.g = from.g; targetColor.b = from.b; }
            if (!useAlpha) targetColor.a = from.a;
            if (m_Fade != null && coroutines.Contains(m_Fade)) StopCoroutine(m_Fade);
            m_Fade = null;
            if (from.Equals(targetColor)) return;
            if (duration <= 0f || !gameObject.activeInHierarchy) { renderer.SetColor(targetColor); return; }
            m_Fade = StartCoroutine(Fade(renderer, from, targetColor, duration, ignoreTimeScale));
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        IEnumerator Fade(CanvasRenderer renderer, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetColor(to);
            m_Fade = null;
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
    }

    /// <summary>
    /// This stub's MaskableGraphic is empty; Unity's adds the maskable flag, RectMask2D clipping,
    /// stencil masking and culling events.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set { if (m_OverrideSprite == value) return; m_OverrideSprite = value; SetAllDirty(); } }
        public float fillAmount { get => m_FillAmount; set { var v = Mathf.Clamp01(value); if (m_FillAmount == v) return; m_FillAmount = v; SetVerticesDirty(); } }
    }
}
