// Stand-in for Unity's event data (the engine can't be had here): what ExecuteEvents hands to the handlers.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used
        {
            get { return m_Used; }
        }

        public virtual void Use()
        {
            m_Used = true;
        }

        public virtual void Reset()
        {
            m_Used = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set
            {
                if (m_EventSystem != null)
                    m_EventSystem.SetSelectedGameObject(value, this);
            }
        }
    }

    /// <summary>
    /// Holds only position, delta and button, unlike Unity's PointerEventData, which also records
    /// pressed, dragged and raycast objects.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; } = InputButton.Left;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }
}
