// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (the engine can't be had here): `current` is the first
// enabled EventSystem; it keeps the selected object and sends Select/Deselect. There are no raycasters (nothing
// is drawn), so RaycastAll finds nothing; the console Player sends pointer events through ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Enabled systems join a static list in the order they were enabled, and current drops
    /// destroyed entries before returning the first. A selection change sends Deselect to the old
    /// object, then Select to the new one, and a nested change is refused with an error.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [System.NonSerialized]
        private GameObject m_CurrentSelected;
        [System.NonSerialized]
        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
