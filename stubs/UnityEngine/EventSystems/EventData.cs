// Stand-in for the UnityEngine.EventSystems event data (Unity UI): what a pointer, a move or a selection
// event carries to its handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
        public virtual bool used => m_Used;
    }

    /// <summary>
    /// Unlike Unity's BaseEventData, this one has no currentInputModule; it carries only the event
    /// system, for selectedObject.
    /// </summary>
    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    /// <summary>
    /// Unity's PointerEventData also has drag fields such as pointerDrag and useDragThreshold, and
    /// press cameras; this one has none of them.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left exists here, while Unity's InputButton also has Right and Middle.
        /// </summary>
        public enum InputButton { Left }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public List<GameObject> hovered = new List<GameObject>();
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        GameObject m_PointerPress;
        public GameObject pointerPress
        {
            get => m_PointerPress;
            set { if (m_PointerPress == value) return; lastPress = m_PointerPress; m_PointerPress = value; }
        }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        public override string ToString() => $"<b>Position</b>: {position}\n<b>button</b>: {button}\n<b>pointerEnter</b>: {pointerEnter}\n<b>pointerPress</b>: {pointerPress}";
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        /// <summary>
        /// Here a result also needs its module to be active to count as valid, unlike Unity, which
        /// checks only that module and gameObject are not null.
        /// </summary>
        public bool isValid => module != null && module.IsActive() && gameObject != null;
        public override string ToString() => isValid ? $"Name: {gameObject}\nmodule: {module}\ndistance: {distance}\ndepth: {depth}" : "";
    }
}
