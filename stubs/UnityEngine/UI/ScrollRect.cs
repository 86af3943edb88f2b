// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the content's place inside the viewport as normalized
// positions, velocity that moves the content (with deceleration) each frame, the mouse wheel, the linked
// scrollbars, and onValueChanged raised in LateUpdate whenever the content has moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// This stub implements only IScrollHandler, so a pointer drag neither moves the content nor
    /// gives it velocity; Unity's ScrollRect also handles the begin-drag, drag and end-drag events
    /// and takes part in layout.
    /// </summary>
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        /// <summary>
        /// This stub's enum has no Clamped value; Unity's MovementType has Unrestricted, Elastic
        /// and Clamped.
        /// </summary>
        public enum MovementType { Unrestricted, Elastic }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        Vector2? m_PrevPosition;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => UnityEventBase.Own(ref m_OnValueChanged, this); set => m_OnValueChanged = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : RectTransform.Ensure(gameObject);

        // The content's and the viewport's rectangles in the viewport's own space.
        Rect ViewBounds => viewRect.rect;
        Rect ContentBounds
        {
            get
            {
                var corners = new Vector3[4];
                m_Content.GetWorldCorners(corners);
                var view = viewRect;
                Vector2 min = view.InverseTransformPoint(corners[0]), max = min;
                for (int i = 1; i < 4; i++) { Vector2 p = view.InverseTransformPoint(corners[i]); min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
                return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            }
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            var cb = ContentBounds; var vb = ViewBounds;
            float hidden = cb.size[axis] - vb.size[axis];
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return vb.min[axis] > cb.min[axis] ? 1f : 0f;
            return (vb.min[axis] - cb.min[axis]) / hidden;
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalizedPosition(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            var cb = ContentBounds; var vb = ViewBounds;
            float hidden = cb.size[axis] - vb.size[axis];
            float shift = vb.min[axis] - value * hidden - cb.min[axis];
            if (Mathf.Abs(shift) > 0.01f)
            {
                var d = Vector3.zero; d[axis] = shift;
                MoveContent(d);
            }
            var v = m_Velocity; v[axis] = 0f; m_Velocity = v;
        }

        // Moves the content by an offset given in the viewport's space.
        void MoveContent(Vector3 viewDelta)
        {
            var world = viewRect.TransformVector(viewDelta);
            Vector2 local = m_Content.parent != null ? m_Content.parent.InverseTransformVector(world) : world;
            m_Content.anchoredPosition += local;
        }

        Vector2 ClampOffset()
        {
            var cb = ContentBounds; var vb = ViewBounds;
            var offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (cb.size[axis] < vb.size[axis]) continue;
                if (cb.min[axis] > vb.min[axis]) offset[axis] = vb.min[axis] - cb.min[axis];
                else if (cb.max[axis] < vb.max[axis]) offset[axis] = vb.max[axis] - cb.max[axis];
            }
            return offset;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            MoveContent(delta * m_ScrollSensitivity);
            // This stub pulls the content back inside the viewport as soon as it scrolls, whereas
            // Unity's OnScroll clamps at once only for Clamped and leaves Elastic content to ease
            // back in LateUpdate.
            if (m_MovementType != MovementType.Unrestricted) MoveContent(ClampOffset());
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero)
            {
                if (!m_Inertia) m_Velocity = Vector2.zero;
                else
                {
                    var move = new Vector2(m_Horizontal ? m_Velocity.x : 0f, m_Vertical ? m_Velocity.y : 0f) * dt;
                    m_Content.anchoredPosition += move;
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                }
            }
            if (m_MovementType != MovementType.Unrestricted)
            {
                // Elastic content snaps back in a single step here; Unity eases it back over the
                // elasticity time with Mathf.SmoothDamp.
                var offset = ClampOffset();
                if (offset != Vector2.zero) { MoveContent(offset); m_Velocity = Vector2.zero; }
            }
            var position = normalizedPosition;
            // In this stub the event fires only when the normalized position changes; Unity's
            // fires whenever the view bounds, the content bounds or the content's anchored
            // position change, even if the normalized position stays the same.
            if (m_PrevPosition != position)
            {
                m_PrevPosition = position;
                UpdateScrollbars();
                onValueChanged.Invoke(position);
            }
        }

        void UpdateScrollbars()
        {
            var cb = ContentBounds; var vb = ViewBounds;
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = cb.size.x > 0f ? Mathf.Clamp01(vb.size.x / cb.size.x) : 1f;
                m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = cb.size.y > 0f ? Mathf.Clamp01(vb.size.y / cb.size.y) : 1f;
                m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
