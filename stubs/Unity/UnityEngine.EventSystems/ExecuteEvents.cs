// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (the engine can't be had here): sends an event to
// every active and enabled component of a GameObject that handles it; a handler's exception is logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's ExecuteEvents also has ExecuteHierarchy and event functions for pointer enter or
    /// exit, drop, scroll, move, submit and cancel; this stub offers only the eight shown.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if ((data as T) == null)
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().ToString(), typeof(T)));
            return data as T;
        }

        private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerUpHandler> s_PointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IBeginDragHandler> s_BeginDragHandler = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IDragHandler> s_DragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IEndDragHandler> s_EndDragHandler = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<ISelectHandler> s_SelectHandler = (h, d) => h.OnSelect(d);
        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = (h, d) => h.OnDeselect(d);

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return s_PointerDownHandler; }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return s_PointerUpHandler; }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_PointerClickHandler; }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return s_BeginDragHandler; }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return s_DragHandler; }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return s_EndDragHandler; }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return s_SelectHandler; }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return s_DeselectHandler; }
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            GetEventList(target, handlers);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            GetEventList(go, handlers);
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null)
                return null;
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
            }
            return null;
        }

        private static void GetEventList<T>(GameObject go, List<T> results) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy)
                return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    results.Add(handler);
            }
        }
    }
}
