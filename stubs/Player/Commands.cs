// Stand-in for the Unity player's keyboard, mouse and screen (the engine can't be had here): one console
// command a line acts on the first active GameObject of that name, through Unity's own event calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Crosstales.FB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Player
{
    public static class Commands
    {
        private static GameObject s_Pressed;
        private static GameObject s_Dragged;

        /// <summary>Runs one command; returns the seconds to wait before the next one.</summary>
        public static float Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return 0f;
            string arg = parts.Length > 1 ? parts[1] : string.Empty;
            string rest = parts.Length > 2 ? parts[2] : string.Empty;
            string whole = (arg + " " + rest).Trim();
            switch (parts[0])
            {
                case "click":
                    // Press, release and click go straight to the object found by name, with no
                    // raycast from a pointer position as in Unity's input module, so an object
                    // that is covered or off-screen is still clicked.
                    return Act(whole, output, go => { Down(go); Up(go); });
                case "down":
                    return Act(whole, output, Down);
                case "up":
                    return Act(whole, output, Up);
                case "type":
                    return Act(arg, output, go => Type(go, rest));
                case "toggle":
                    return Act(arg, output, go =>
                    {
                        if (go.GetComponent<Toggle>().isOn != (rest == "on"))
                        {
                            Down(go);
                            Up(go);
                        }
                    });
                case "select":
                    return Act(arg, output, go => go.GetComponent<Dropdown>().value = int.Parse(rest, CultureInfo.InvariantCulture));
                case "slide":
                    return Act(arg, output, go =>
                    {
                        Down(go);
                        // The slider takes the given value directly, whereas in Unity a drag sets
                        // the value from the pointer's position along the slider.
                        go.GetComponent<Slider>().value = float.Parse(rest, CultureInfo.InvariantCulture);
                        ExecuteEvents.Execute(go, Pointer(), ExecuteEvents.dragHandler);
                        Up(go);
                        ExecuteEvents.Execute(go, Pointer(), ExecuteEvents.endDragHandler);
                    });
                case "mouse":
                case "tap":
                    Vector3 start = Input.mousePosition;
                    Input.MoveMouse(new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(rest, CultureInfo.InvariantCulture), 0f));
                    if (parts[0] == "tap")
                    {
                        Input.PressMouseButton(0);
                        Input.ReleaseMouseButton(0);
                    }
                    else if (s_Pressed != null)
                        Drag(start);
                    return 0f;
                case "button":
                    if (rest == "down")
                        Input.PressMouseButton(int.Parse(arg, CultureInfo.InvariantCulture));
                    else
                        Input.ReleaseMouseButton(int.Parse(arg, CultureInfo.InvariantCulture));
                    return 0f;
                case "wheel":
                    Input.TurnWheel(float.Parse(arg, CultureInfo.InvariantCulture));
                    return 0f;
                case "key":
                    Input.ReleaseButton(arg);
                    return 0f;
                case "file":
                    FileBrowser.NextAnswer = line.Trim().Substring(4).Trim();
                    return 0f;
                case "wait":
                    return float.Parse(arg, CultureInfo.InvariantCulture);
                case "screen":
                    Screen(output);
                    return 0f;
                case "quit":
                    Application.Quit();
                    return 0f;
                default:
                    output.WriteLine("unknown command: " + parts[0] + " (click, down, up, type, toggle, select, slide, mouse, tap, button, wheel, key, file, wait, screen, quit)");
                    return 0f;
            }
        }

        private static float Act(string name, TextWriter output, Action<GameObject> action)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
                output.WriteLine("no active object named " + name);
            else
                action(go);
            return 0f;
        }

        private static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current);
        }

        /// <summary>
        /// Unlike Unity's input module, a press here sends no initializePotentialDrag event, and
        /// the event data records no pressed object or press position.
        /// </summary>
        private static void Down(GameObject go)
        {
            EventSystem es = EventSystem.current;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null);
            s_Pressed = go;
            s_Dragged = null;
            Input.PressMouseButton(0);
            ExecuteEvents.Execute(go, Pointer(), ExecuteEvents.pointerDownHandler);
        }

        private static void Up(GameObject go)
        {
            Input.ReleaseMouseButton(0);
            ExecuteEvents.Execute(go, Pointer(), ExecuteEvents.pointerUpHandler);
            if (s_Pressed == go)
                ExecuteEvents.Execute(go, Pointer(), ExecuteEvents.pointerClickHandler);
            if (s_Dragged != null)
                ExecuteEvents.Execute(s_Dragged, Pointer(), ExecuteEvents.endDragHandler);
            s_Pressed = null;
            s_Dragged = null;
        }

        /// <summary>The pointer moved from a start point while held on an object: the drag begins there, then follows the pointer.</summary>
        private static void Drag(Vector3 start)
        {
            var data = new PointerEventData(EventSystem.current) { position = start };
            // Any move while the pointer is held begins the drag, whereas Unity waits until the
            // pointer has moved past EventSystem.pixelDragThreshold.
            if (s_Dragged == null)
            {
                s_Dragged = ExecuteEvents.GetEventHandler<IDragHandler>(s_Pressed);
                ExecuteEvents.Execute(s_Dragged, data, ExecuteEvents.beginDragHandler);
            }
            data.position = Input.mousePosition;
            data.delta = Input.mousePosition - start;
            ExecuteEvents.Execute(s_Dragged, data, ExecuteEvents.dragHandler);
        }

        private static void Type(GameObject go, string text)
        {
            var field = go.GetComponent<InputField>();
            if (!field.isFocused)
            {
                Down(go);
                Up(go);
                Engine.Step(0f);
            }
            // The whole text is set in one assignment rather than arriving key by key through the
            // field's input handling.
            field.text = text;
            EventSystem.current?.SetSelectedGameObject(null);
        }

        /// <summary>Prints every active object that shows a text, an input, a toggle, a slider, a dropdown or a button.</summary>
        private static void Screen(TextWriter output)
        {
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                Print(root, output);
        }

        private static void Print(Transform t, TextWriter output)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (Component c in t.GetComponents<Component>())
            {
                string shown = c switch
                {
                    Text text => "\"" + text.text + "\"",
                    InputField input => "input \"" + input.text + "\"",
                    Toggle toggle => "toggle " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " (disabled)"),
                    Slider slider => "slider " + slider.value.ToString(CultureInfo.InvariantCulture),
                    Dropdown drop => "dropdown " + drop.value + (drop.value < drop.options.Count ? " \"" + drop.options[drop.value].text + "\"" : ""),
                    Button button => "button" + (button.interactable ? "" : " (disabled)"),
                    _ => null
                };
                if (shown != null && (!(c is Behaviour b) || b.enabled))
                    output.WriteLine(t.name + ": " + shown);
            }
            foreach (Transform child in t)
                Print(child, output);
        }
    }
}
