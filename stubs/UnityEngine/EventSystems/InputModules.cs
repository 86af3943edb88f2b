// Stand-in for UnityEngine.EventSystems.BaseInputModule and StandaloneInputModule (Unity UI): each frame the
// active module reads the legacy Input state: the move axes and the submit and cancel buttons go to the
// selected object, and the mouse (through the raycasters) gives enter / exit, down / up, click and scroll.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        AxisEventData m_AxisEventData;
        BaseEventData m_BaseEventData;

        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() => true;

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates) if (r.gameObject != null) return r;
            return new RaycastResult();
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone = 0.6f)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            m_AxisEventData = m_AxisEventData ?? new AxisEventData(eventSystem);
            m_AxisEventData.Reset();
            m_AxisEventData.moveVector = new Vector2(x, y);
            m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return m_AxisEventData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            m_BaseEventData = m_BaseEventData ?? new BaseEventData(eventSystem);
            m_BaseEventData.Reset();
            return m_BaseEventData;
        }

        // Exit for the objects the pointer left, enter for the ones it reached (each up the hierarchy).
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            var now = new List<GameObject>();
            for (var t = newEnterTarget != null ? newEnterTarget.transform : null; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var g in currentPointerData.hovered.ToArray())
                if (g == null || !now.Contains(g)) { ExecuteEvents.Execute(g, currentPointerData, ExecuteEvents.pointerExitHandler); currentPointerData.hovered.Remove(g); }
            currentPointerData.pointerEnter = newEnterTarget;
            foreach (var g in now)
                if (!currentPointerData.hovered.Contains(g)) { ExecuteEvents.Execute(g, currentPointerData, ExecuteEvents.pointerEnterHandler); currentPointerData.hovered.Add(g); }
        }

        protected override void OnEnable() { base.OnEnable(); eventSystem?.UpdateModules(); }
        protected override void OnDisable() { eventSystem?.UpdateModules(); base.OnDisable(); }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        protected readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>
        /// This returns true when the entry is found or created, unlike Unity, whose GetPointerData
        /// returns true only when it creates the entry.
        /// </summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return data != null;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData[id] = data;
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity's StandaloneInputModule, this does not override ShouldActivateModule or
    /// IsModuleSupported. It activates whenever it is enabled and active, with no check for input,
    /// mouse or touch support.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
        [SerializeField] string m_HorizontalAxis = "Horizontal";
        [SerializeField] string m_VerticalAxis = "Vertical";
        [SerializeField] string m_SubmitButton = "Submit";
        [SerializeField] string m_CancelButton = "Cancel";
        [SerializeField] float m_InputActionsPerSecond = 10;
        [SerializeField] float m_RepeatDelay = 0.5f;
        int m_ConsecutiveMoveCount;
        float m_PrevActionTime;
        Vector2 m_LastMoveVector;

        public override void ActivateModule()
        {
            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null) toSelect = eventSystem.firstSelectedGameObject;
            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        /// <summary>
        /// Unlike Unity, deactivating here does not also clear the EventSystem's selection.
        /// </summary>
        public override void DeactivateModule()
        {
            foreach (var data in m_PointerData.Values) HandlePointerExitAndEnter(data, null);
            m_PointerData.Clear();
        }

        /// <summary>
        /// Here navigation runs before the mouse, and touch and window focus are ignored, unlike
        /// Unity, which processes touch or mouse first and can skip input without focus.
        /// </summary>
        public override void Process()
        {
            bool used = SendUpdateEventToSelectedObject();
            if (eventSystem.sendNavigationEvents)
            {
                if (!used) used = SendMoveEventToSelectedObject();
                if (!used) SendSubmitEventToSelectedObject();
            }
            if (Input.mousePresent) ProcessMouseEvent();
        }

        protected bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null) return false;
            var data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        protected bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null) return false;
            var data = GetBaseEventData();
            if (Input.GetButtonDown(m_SubmitButton)) ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            if (Input.GetButtonDown(m_CancelButton)) ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            return data.used;
        }

        protected bool SendMoveEventToSelectedObject()
        {
            float time = Time.unscaledTime;
            var move = new Vector2(Input.GetAxisRaw(m_HorizontalAxis), Input.GetAxisRaw(m_VerticalAxis));
            if (Mathf.Approximately(move.x, 0f) && Mathf.Approximately(move.y, 0f)) { m_ConsecutiveMoveCount = 0; m_LastMoveVector = Vector2.zero; return false; }
            bool similarDir = Vector2.Dot(move, m_LastMoveVector) > 0;
            // Unity still waits 1 / inputActionsPerSecond after a move in a new direction and
            // keeps the last vector when input stops. Here a new or fresh direction fires at once.
            if (similarDir && time <= m_PrevActionTime + (m_ConsecutiveMoveCount == 1 ? m_RepeatDelay : 1f / m_InputActionsPerSecond)) return false;
            var data = GetAxisEventData(move.x, move.y, 0.6f);
            if (data.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
                m_ConsecutiveMoveCount = similarDir ? m_ConsecutiveMoveCount + 1 : 1;
                m_PrevActionTime = time;
                m_LastMoveVector = move;
            }
            else m_ConsecutiveMoveCount = 0;
            return data.used;
        }

        /// <summary>
        /// Only the left button is read, and there are no drag or drop events, unlike Unity, which
        /// also tracks the right and middle buttons and drags.
        /// </summary>
        protected void ProcessMouseEvent()
        {
            GetPointerData(kMouseLeftId, out var data, true);
            Vector2 pos = Input.mousePosition;
            data.delta = pos - data.position;
            data.position = pos;
            data.scrollDelta = Input.mouseScrollDelta;
            data.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            var hit = FindFirstRaycast(m_RaycastResultCache);
            data.pointerCurrentRaycast = hit;
            m_RaycastResultCache.Clear();
            var over = hit.gameObject;
            HandlePointerExitAndEnter(data, over);

            if (Input.GetMouseButtonDown(0))
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.pressPosition = data.position;
                data.pointerPressRaycast = hit;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != eventSystem.currentSelectedGameObject)
                    eventSystem.SetSelectedGameObject(null, data);
                var pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                float time = Time.unscaledTime;
                data.clickCount = pressed == data.lastPress && time - data.clickTime < 0.3f ? data.clickCount + 1 : 1;
                data.clickTime = time;
                data.pointerPress = pressed;
                data.rawPointerPress = over;
            }
            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            if (data.scrollDelta.sqrMagnitude > 0f)
                ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), data, ExecuteEvents.scrollHandler);
        }
    }
}
