// Stand-in for Unity's UnityEngine.UI.ScrollRect (the engine can't be had here): the view is the ScrollRect's own
// RectTransform and the content is anchored at the view's top-left, so content.anchoredPosition.y = 0 shows the
// top (verticalNormalizedPosition 1) and grows as the view scrolls down. As in Unity, content smaller than the
// view counts as the view's size, a drag moves the content with the pointer from where the drag began, and
// onValueChanged(normalizedPosition) fires in LateUpdate whenever the content's position or size or the view's
// size changed since the last time. A content pulled outside its range stays there while the mouse button is
// held; in the frame the button is released it is reported there once more and then brought back (in one
// frame, where Unity's elastic movement takes a few).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized]
        private Vector2 m_PrevPosition;
        [NonSerialized]
        private Vector2 m_PrevContentSize;
        [NonSerialized]
        private Vector2 m_PrevViewSize;
        [NonSerialized]
        private Vector2 m_PointerStart;
        [NonSerialized]
        private Vector2 m_ContentStartPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                if (m_Content == null)
                    return 0f;
                float hidden = Hidden(1);
                float y = m_Content.anchoredPosition.y;
                if (hidden <= 0f)
                    return y < 0f ? 1f : 0f;
                return 1f - y / hidden;
            }
            set
            {
                if (m_Content == null)
                    return;
                float y = (1f - value) * Hidden(1);
                Vector2 position = m_Content.anchoredPosition;
                if (Math.Abs(position.y - y) > 0.01f)
                    m_Content.anchoredPosition = new Vector2(position.x, y);
            }
        }

        private float horizontalNormalizedPosition
        {
            get
            {
                float hidden = Hidden(0);
                float x = m_Content.anchoredPosition.x;
                if (hidden <= 0f)
                    return x < 0f ? 1f : 0f;
                return -x / hidden;
            }
        }

        private Vector2 ViewSize
        {
            get { return transform is RectTransform rt ? rt.sizeDelta : Vector2.zero; }
        }

        private float Hidden(int axis)
        {
            float view = axis == 0 ? ViewSize.x : ViewSize.y;
            float size = axis == 0 ? m_Content.sizeDelta.x : m_Content.sizeDelta.y;
            return Math.Max(size, view) - view;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_PointerStart = eventData.position;
            if (m_Content != null)
                m_ContentStartPosition = m_Content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content != null)
                m_Content.anchoredPosition = m_ContentStartPosition + eventData.position - m_PointerStart;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;
            Vector2 position = m_Content.anchoredPosition;
            float x = Math.Max(-Hidden(0), Math.Min(0f, position.x));
            float y = Math.Max(0f, Math.Min(Hidden(1), position.y));
            bool outside = x != position.x || y != position.y;
            if (position != m_PrevPosition || m_Content.sizeDelta != m_PrevContentSize || ViewSize != m_PrevViewSize || outside && Input.GetMouseButtonUp(0))
            {
                m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
                m_PrevPosition = position;
                m_PrevContentSize = m_Content.sizeDelta;
                m_PrevViewSize = ViewSize;
            }
            if (outside && !Input.GetMouseButton(0))
                m_Content.anchoredPosition = new Vector2(x, y);
        }
    }
}
