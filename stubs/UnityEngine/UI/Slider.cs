// Stand-in for UnityEngine.UI.Slider and Scrollbar (Unity UI): the value is clamped (and rounded for whole
// numbers or steps), onValueChanged is raised when it changes, the fill and handle anchors follow it, and a
// move event along the control's axis steps the value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        /// <summary>
        /// This stub has no BottomToTop member, unlike Unity's Slider.Direction, which has it as
        /// value 2; Scrollbar.Direction below leaves it out the same way.
        /// </summary>
        public enum Direction { LeftToRight, RightToLeft, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }
        public SliderEvent onValueChanged { get => UnityEventBase.Own(ref m_OnValueChanged, this); set => m_OnValueChanged = value; }

        public virtual float value { get => wholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(v);
        }

        int Axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool Reversed => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        void UpdateVisuals()
        {
            float v = normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 min = m_FillRect.anchorMin, max = m_FillRect.anchorMax;
                if (Reversed) { min[Axis] = 1f - v; max[Axis] = 1f; } else { min[Axis] = 0f; max[Axis] = v; }
                m_FillRect.anchorMin = min;
                m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = m_HandleRect.anchorMin, max = m_HandleRect.anchorMax;
                min[Axis] = max[Axis] = Reversed ? 1f - v : v;
                m_HandleRect.anchorMin = min;
                m_HandleRect.anchorMax = max;
            }
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        float StepSize => wholeNumbers ? 1f : (maxValue - minValue) * 0.1f;

        public override void OnMove(AxisEventData eventData)
        {
            // Here a move along the axis always steps the value, unlike Unity, which steps only
            // when the matching FindSelectableOn method returns null and otherwise navigates to
            // that neighbour.
            int sign = IsActive() && IsInteractable() ? MoveSign(eventData, Axis, Reversed) : 0;
            if (sign == 0) base.OnMove(eventData);
            else Set(value + sign * StepSize);
        }

        // +1 or -1 for a move along the control's axis (Right/Up count up, unless reversed), 0 for any other move.
        internal static int MoveSign(AxisEventData eventData, int axis, bool reversed)
        {
            var d = eventData.moveDir;
            int sign = axis == 0 && (d == MoveDirection.Left || d == MoveDirection.Right) ? (d == MoveDirection.Right ? 1 : -1)
                : axis == 1 && (d == MoveDirection.Up || d == MoveDirection.Down) ? (d == MoveDirection.Up ? 1 : -1) : 0;
            return reversed ? -sign : sign;
        }

        public override Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Automatic && Axis == 0 ? null : base.FindSelectableOnLeft();
        public override Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Automatic && Axis == 0 ? null : base.FindSelectableOnRight();
        public override Selectable FindSelectableOnUp() => navigation.mode == Navigation.Mode.Automatic && Axis == 1 ? null : base.FindSelectableOnUp();
        public override Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Automatic && Axis == 1 ? null : base.FindSelectableOnDown();
    }

    /// <summary>
    /// Unlike Unity's Scrollbar, this stub does not override the FindSelectableOn methods, so
    /// automatic navigation is not blocked along the scrollbar's axis.
    /// </summary>
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float size { get => m_Size; set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
        public ScrollEvent onValueChanged { get => UnityEventBase.Own(ref m_OnValueChanged, this); set => m_OnValueChanged = value; }

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value);
        }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback = true)
        {
            float old = value;
            m_Value = Mathf.Clamp01(input);
            if (old == value) return;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(value);
        }

        int Axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool Reversed => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            float movement = Mathf.Clamp01(value) * (1f - size);
            Vector2 min = m_HandleRect.anchorMin, max = m_HandleRect.anchorMax;
            if (Reversed) { min[Axis] = 1f - movement - size; max[Axis] = 1f - movement; }
            else { min[Axis] = movement; max[Axis] = movement + size; }
            m_HandleRect.anchorMin = min;
            m_HandleRect.anchorMax = max;
        }

        float StepSize => m_NumberOfSteps > 1 ? 1f / (m_NumberOfSteps - 1) : 0.1f;

        public override void OnMove(AxisEventData eventData)
        {
            int sign = IsActive() && IsInteractable() ? Slider.MoveSign(eventData, Axis, Reversed) : 0;
            if (sign == 0) base.OnMove(eventData);
            else Set(value + sign * StepSize);
        }
    }
}
