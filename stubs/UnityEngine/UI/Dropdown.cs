// Stand-in for UnityEngine.UI.Dropdown (Unity UI): a list of options, the chosen value (clamped, raising
// onValueChanged when it changes) shown in the caption. Show opens a child "Dropdown List" with one Toggle
// item per option; picking an item sets the value and closes the list (Hide, cancel or disable close it too).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            internal object owner;
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] Text m_ItemText;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        GameObject m_List;

        public RectTransform template { get => m_Template; set { m_Template = value; RefreshShownValue(); } }
        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Text itemText { get => m_ItemText; set { m_ItemText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => UnityEventBase.Own(ref m_OnValueChanged, this); set => m_OnValueChanged = value; }

        // Instantiate copies the fields as they are: a clone takes its own copy of the options.
        public List<OptionData> options
        {
            get
            {
                if (m_Options == null) m_Options = new OptionDataList();
                if (m_Options.owner == null) m_Options.owner = this;
                else if (!ReferenceEquals(m_Options.owner, this))
                {
                    var copy = new OptionDataList { owner = this };
                    foreach (var o in m_Options.options) copy.options.Add(o == null ? null : new OptionData(o.text, o.image));
                    m_Options = copy;
                }
                return m_Options.options;
            }
            // Copies the items into the dropdown's own list, so later edits to the passed list
            // don't show; Unity's setter keeps the passed list itself.
            set { var items = new List<OptionData>(value); options.Clear(); options.AddRange(items); RefreshShownValue(); }
        }

        public int value { get => m_Value; set => Set(value); }

        /// <summary>
        /// Clamps before comparing, so a value that clamps to the current one raises no event;
        /// Unity compares first, so with 3 options at value 2, setting 5 still invokes
        /// onValueChanged(2).
        /// </summary>
        void Set(int input, bool sendCallback = true)
        {
            if (options.Count == 0) return;
            input = Mathf.Clamp(input, 0, options.Count - 1);
            if (input == m_Value) return;
            m_Value = input;
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            var data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        /// <summary>
        /// Ignores the template, which Unity's Show clones for the list, adding a blocker and a
        /// fade-in.
        /// </summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            m_List = Child("Dropdown List", transform);
            for (int i = 0; i < options.Count; i++)
            {
                var item = Child($"Item {i}: {options[i].text}", m_List.transform);
                Child("Item Label", item.transform).AddComponent<Text>().text = options[i].text;
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
            }
        }

        static GameObject Child(string name, Transform parent)
        {
            var g = new GameObject(name);
            RectTransform.Ensure(g).SetParent(parent, false);
            return g;
        }

        void OnSelectItem(Toggle toggle, int index)
        {
            if (!toggle.isOn) toggle.SetIsOnWithoutNotify(true);
            value = index;
            Hide();
        }

        /// <summary>
        /// Destroys the list at once; Unity fades it out and destroys it after a short delay.
        /// </summary>
        public void Hide()
        {
            if (m_List == null) return;
            var list = m_List;
            m_List = null;
            DestroyImmediate(list);
            Select();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();

        protected override void OnDisable()
        {
            if (m_List != null) { DestroyImmediate(m_List); m_List = null; }
            base.OnDisable();
        }
    }
}
