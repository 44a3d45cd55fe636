// Stand-in for Unity's Input (the engine can't be had here): the console Player feeds it between frames;
// what is pressed or released counts for the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();
        private static readonly HashSet<int> s_MouseHeld = new HashSet<int>();
        private static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        private static readonly HashSet<int> s_MouseUp = new HashSet<int>();

        private static Vector3 s_MouseDelta;
        private static float s_Wheel;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool anyKey
        {
            get { return s_ButtonsUp.Count > 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        // "Mouse X"/"Mouse Y": the pointer's movement this frame times the Input Manager's default sensitivity 0.1;
        // "Mouse ScrollWheel": the wheel's turn this frame (positive forward).
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse X" ? s_MouseDelta.x * 0.1f : axisName == "Mouse Y" ? s_MouseDelta.y * 0.1f : axisName == "Mouse ScrollWheel" ? s_Wheel : 0f;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return s_ButtonsUp.Contains(buttonName);
        }

        public static bool GetMouseButton(int button)
        {
            return s_MouseHeld.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_MouseDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_MouseUp.Contains(button);
        }

        /// <summary>Player API: the mouse button goes down (GetMouseButtonDown during the next frame) and stays held.</summary>
        public static void PressMouseButton(int button)
        {
            s_MouseHeld.Add(button);
            s_MouseDown.Add(button);
        }

        /// <summary>Player API: the mouse button is released (GetMouseButtonUp during the next frame).</summary>
        public static void ReleaseMouseButton(int button)
        {
            s_MouseHeld.Remove(button);
            s_MouseUp.Add(button);
        }

        /// <summary>Player API: the pointer moves to a screen point (its movement counts for the next frame).</summary>
        public static void MoveMouse(Vector3 position)
        {
            s_MouseDelta += position - mousePosition;
            mousePosition = position;
        }

        /// <summary>Player API: the mouse wheel turns (forward if positive) during the next frame.</summary>
        public static void TurnWheel(float amount)
        {
            s_Wheel += amount;
        }

        /// <summary>Player API: the virtual button is released during the next frame.</summary>
        public static void ReleaseButton(string buttonName)
        {
            s_ButtonsUp.Add(buttonName);
        }

        /// <summary>A fresh start of the player: nothing held, the pointer at the origin.</summary>
        internal static void Reset()
        {
            s_MouseHeld.Clear();
            mousePosition = Vector3.zero;
            EndFrame();
        }

        internal static void EndFrame()
        {
            s_ButtonsUp.Clear();
            s_MouseDown.Clear();
            s_MouseUp.Clear();
            s_MouseDelta = Vector3.zero;
            s_Wheel = 0f;
        }
    }
}
