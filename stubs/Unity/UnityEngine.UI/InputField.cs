// Stand-in for Unity's UnityEngine.UI.InputField (the engine can't be had here). As in Unity: selecting the field
// (Select(), a pointer down, or EventSystem.SetSelectedGameObject) or ActivateInputField() asks for focus, which it
// gets in the next LateUpdate (isFocused); losing the selection or being disabled while focused ends the edit
// and fires onEndEdit(text). Setting text changes it without ending the edit. No caret, keyboard or label.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [NonSerialized]
        private bool m_AllowInput;
        [NonSerialized]
        private bool m_ShouldActivateNextUpdate;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value == null ? string.Empty : value.Replace("\0", string.Empty); }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_ShouldActivateNextUpdate = true;
        }

        private void ActivateInputFieldInternal()
        {
            if (EventSystem.current == null)
                return;
            if (EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            m_ShouldActivateNextUpdate = false;
            if (!m_AllowInput)
                return;
            m_AllowInput = false;
            if (IsInteractable())
                m_OnEndEdit.Invoke(m_Text);
        }

        protected virtual void LateUpdate()
        {
            if (!m_ShouldActivateNextUpdate)
                return;
            m_ShouldActivateNextUpdate = false;
            if (!isFocused)
                ActivateInputFieldInternal();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }
    }
}
