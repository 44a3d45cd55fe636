/*
 * Helpers for touch input: rescaling a touch movement to the current frame time, and asking
 * whether a screen point lies over UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Touch delta correction and UI hit test
    /// </summary>
    public static class TouchEX
    {
        /// <summary>
        /// Scales the touch delta to this frame's time
        /// </summary>
        public static Vector2 FixTouchDelta(Touch touch)
        {
            // E.g. a 0.02 s frame and a 0.01 s touch delta time give rate 2, doubling
            // deltaPosition. A touch delta time of 0 gives infinity or NaN and falls back to 1.
            float rate = Time.deltaTime / touch.deltaTime;
            if (float.IsNaN(rate) || float.IsInfinity(rate))
                rate = 1f;

            return touch.deltaPosition * rate;
        }

        public static bool IsPointerOverUIObject(Vector2 position)
        {
            if (EventSystem.current == null)
                return false;

            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = position;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            // Any hit from any raycaster registered with the event system counts.
            return results.Count > 0;
        }
    }
}
