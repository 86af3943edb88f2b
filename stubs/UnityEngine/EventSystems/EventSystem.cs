// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current selection and the input modules.
// SetSelectedGameObject sends OnDeselect to the old selection and OnSelect to the new one; each frame the
// current EventSystem lets its active input module process input.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current
        {
            get => s_Systems.Count > 0 ? s_Systems[0] : null;
            // Setting an EventSystem that is not in the list does nothing here, unlike Unity,
            // which logs an error.
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i > 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); }
            }
        }

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        GameObject m_CurrentSelected;
        List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();

        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public BaseInputModule currentInputModule { get; private set; }
        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { alreadySelecting = false; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var module in BaseRaycaster.all.ToArray())
                if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
            // This sort uses only these keys, unlike Unity's comparer, which also weighs camera
            // depth, sorting layer and index.
            var sorted = raycastResults.OrderByDescending(r => r.module.sortOrderPriority).ThenByDescending(r => r.module.renderOrderPriority)
                .ThenByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ThenBy(r => r.distance).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        public void UpdateModules()
        {
            m_SystemInputModules = GetComponents<BaseInputModule>().Where(m => m.IsActive()).ToList();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (currentInputModule != null) { currentInputModule.DeactivateModule(); currentInputModule = null; }
            s_Systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// When no module should activate, this drops the current module, unlike Unity, which keeps
        /// it or falls back to the first supported one. Process also runs in the frame a module
        /// switches, which Unity skips.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this) return;
            UpdateModules();
            foreach (var m in m_SystemInputModules) m.UpdateModule();
            BaseInputModule next = null;
            foreach (var m in m_SystemInputModules)
                if (m.IsModuleSupported() && m.ShouldActivateModule()) { next = m; break; }
            if (next != currentInputModule)
            {
                currentInputModule?.DeactivateModule();
                currentInputModule = next;
                next?.ActivateModule();
            }
            currentInputModule?.Process();
        }

        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }
}
