/*
 * Attaches callbacks to a GameObject's EventTrigger, creating the component on first use, and
 * strips them all again. Add appends a new entry on each call, so adding the same type twice makes
 * both run. Remove clears every entry of the object whatever its type, but keeps the component.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Adds and removes EventTrigger entries
    /// </summary>
    public static class EventTriggerEX
    {
        public static void Add(GameObject go, EventTriggerType type, UnityAction<BaseEventData> action)
        {
            // A null object or action adds nothing and raises no error.
            if (go == null || action == null)
                return;

            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
                trigger = go.AddComponent<EventTrigger>();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(action);
            trigger.triggers.Add(entry);
        }

        public static void Remove(GameObject go)
        {
            if (go == null)
                return;

            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
                return;

            foreach (EventTrigger.Entry entry in trigger.triggers)
                entry.callback.RemoveAllListeners();
            trigger.triggers.Clear();
        }
    }
}
