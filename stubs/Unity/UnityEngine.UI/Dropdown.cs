// Stand-in for Unity's UnityEngine.UI.Dropdown (the engine can't be had here): options, value (setting a new value
// fires onValueChanged; not while there are no options), AddOptions/ClearOptions. A click opens the list as
// Unity does: a child "Dropdown List" holding one Toggle per option ("Item i: text") and a "Blocker" under the
// root; picking an item sets value and closes the list, clicking the Blocker closes it. No caption is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        [NonSerialized]
        private GameObject m_Dropdown;
        [NonSerialized]
        private GameObject m_Blocker;
        [NonSerialized]
        private List<Toggle> m_Items = new List<Toggle>();

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        private void Set(int value, bool sendCallback)
        {
            if (value == m_Value || m_Options.Count == 0)
                return;
            m_Value = Math.Max(0, Math.Min(m_Options.Count - 1, value));
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        /// <summary>
        /// The body is empty here, so no caption is ever updated. In Unity this method writes the
        /// selected option's text and image to captionText and captionImage.
        /// </summary>
        public void RefreshShownValue()
        {
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
                m_Options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
                return;
            m_Dropdown = NewUIObject("Dropdown List", transform);
            m_Items = new List<Toggle>();
            for (int i = 0; i < m_Options.Count; i++)
            {
                GameObject item = NewUIObject("Item " + i + ": " + m_Options[i].text, m_Dropdown.transform);
                NewUIObject("Item Label", item.transform).AddComponent<Text>().text = m_Options[i].text;
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(x => OnSelectItem(toggle));
                m_Items.Add(toggle);
            }
            m_Blocker = NewUIObject("Blocker", transform.root == transform ? null : transform.root);
            m_Blocker.AddComponent<Image>().color = Color.clear;
            m_Blocker.AddComponent<Button>().onClick.AddListener(Hide);
        }

        public void Hide()
        {
            // The list is destroyed after the 0.15 s delay with no fade. Unity fades the list's
            // alpha out over those 0.15 s before destroying it.
            if (m_Dropdown != null)
                Destroy(m_Dropdown, 0.15f);
            if (m_Blocker != null)
                Destroy(m_Blocker);
            m_Blocker = null;
            Select();
        }

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn)
                toggle.isOn = true;
            int selectedIndex = m_Items.IndexOf(toggle);
            if (selectedIndex < 0)
                return;
            value = selectedIndex;
            Hide();
        }

        protected override void OnDisable()
        {
            if (m_Dropdown != null)
                DestroyImmediate(m_Dropdown);
            if (m_Blocker != null)
                DestroyImmediate(m_Blocker);
            m_Dropdown = null;
            m_Blocker = null;
            base.OnDisable();
        }

        private static GameObject NewUIObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }
    }
}
