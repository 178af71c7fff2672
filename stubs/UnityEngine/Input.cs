// Stand-in for the Unity engine (UnityEngine): Input fed by the host, KeyCode, Event for OnGUI. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        // Set by the host at any time; latched at the start of each frame.
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static HashSet<string> buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
        static Dictionary<string, float> axesNow = new Dictionary<string, float>(), axesBefore = new Dictionary<string, float>();
        static Vector3 lastMouse;
        static bool mouseMoved;

        // The Input Manager's table (host data): each key or joystick button that drives an axis the scripts
        // read, and the value it adds while held (an axis off zero is its button held too).
        static readonly (KeyCode key, string axis, float value)[] inputManager =
        {
            (KeyCode.A, "Horizontal", -1), (KeyCode.LeftArrow, "Horizontal", -1), (KeyCode.D, "Horizontal", 1), (KeyCode.RightArrow, "Horizontal", 1),
            (KeyCode.S, "Vertical", -1), (KeyCode.DownArrow, "Vertical", -1), (KeyCode.W, "Vertical", 1), (KeyCode.UpArrow, "Vertical", 1),
            (KeyCode.J, "HorizontalRightJoystick", -1), (KeyCode.L, "HorizontalRightJoystick", 1),
            (KeyCode.K, "VerticalRightJoystick", -1), (KeyCode.I, "VerticalRightJoystick", 1),
            (KeyCode.Space, "Lift", 1), (KeyCode.JoystickButton0, "Lift", 1),
            (KeyCode.Space, "Drone Lift", 1), (KeyCode.JoystickButton0, "Drone Lift", 1), (KeyCode.LeftControl, "Drone Lift", -1),
            (KeyCode.PageUp, "Zoom", 1), (KeyCode.PageDown, "Zoom", -1),
            (KeyCode.E, "Action", 1), (KeyCode.JoystickButton2, "Action", 1),
            (KeyCode.JoystickButton1, "RemoveTool", 1), (KeyCode.JoystickButton3, "ToolJoystick", 1), (KeyCode.JoystickButton5, "ActivateTools", 1),
        };

        /// <summary>Host-settable, in pixels from the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host side. Joystick1ButtonN and JoystickButtonN are one key.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(Norm(key)); else keys.Remove(Norm(key)); }
        public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        internal static void Advance()
        {
            keysBefore = keysNow; keysNow = new HashSet<KeyCode>(keys);
            buttonsBefore = buttonsNow; buttonsNow = new HashSet<string>(buttons);
            axesBefore = axesNow; axesNow = new Dictionary<string, float>(axes);
            foreach (var (key, axis, value) in inputManager)
                if (keysNow.Contains(key)) axesNow[axis] = Math.Clamp(axesNow.GetValueOrDefault(axis) + value, -1, 1);
            // Mouse X and Y: the mouse's movement, 0.1 a pixel.
            axesNow["Mouse X"] = axesNow.GetValueOrDefault("Mouse X") + (mousePosition.x - lastMouse.x) * 0.1f;
            axesNow["Mouse Y"] = axesNow.GetValueOrDefault("Mouse Y") + (mousePosition.y - lastMouse.y) * 0.1f;
            mouseMoved = mousePosition != lastMouse;
            lastMouse = mousePosition;
        }

        internal static void Reset()
        {
            keys.Clear(); buttons.Clear(); axes.Clear();
            keysNow.Clear(); keysBefore.Clear(); buttonsNow.Clear(); buttonsBefore.Clear(); axesNow.Clear(); axesBefore.Clear();
            mousePosition = lastMouse = Vector3.zero;
        }

        static KeyCode Norm(KeyCode k) =>
            k >= KeyCode.Joystick1Button0 && k <= KeyCode.Joystick1Button19 ? KeyCode.JoystickButton0 + (k - KeyCode.Joystick1Button0) : k;

        public static bool GetKey(KeyCode key) => keysNow.Contains(Norm(key));
        public static bool GetKeyDown(KeyCode key) => keysNow.Contains(Norm(key)) && !keysBefore.Contains(Norm(key));
        public static bool GetKeyUp(KeyCode key) => !keysNow.Contains(Norm(key)) && keysBefore.Contains(Norm(key));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // A button is held when set, or when an axis of that name is off zero (as a key-driven axis would be).
        static bool Held(HashSet<string> b, Dictionary<string, float> a, string name) =>
            b.Contains(name) || a.TryGetValue(name, out var v) && v != 0;
        /// <summary>
        /// An unknown button name reads as not held in this stub, where Unity throws an
        /// ArgumentException for a button the Input Manager does not define.
        /// </summary>
        public static bool GetButton(string name) => Held(buttonsNow, axesNow, name);
        public static bool GetButtonDown(string name) => Held(buttonsNow, axesNow, name) && !Held(buttonsBefore, axesBefore, name);
        public static bool GetButtonUp(string name) => !Held(buttonsNow, axesNow, name) && Held(buttonsBefore, axesBefore, name);

        /// <summary>
        /// An axis name that was never set gives 0 in this stub, where Unity throws an
        /// ArgumentException for an axis the Input Manager does not define.
        /// </summary>
        public static float GetAxis(string name) => axesNow.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// This stub returns the same value as GetAxis, so neither is smoothed; in Unity, GetAxis
        /// smooths keyboard and joystick input by the axis's sensitivity and gravity, while
        /// GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static bool anyKeyDown => keysNow.Any(k => !keysBefore.Contains(k)) || buttonsNow.Any(b => !buttonsBefore.Contains(b));

        static bool Keyboard(KeyCode k) => k != KeyCode.None && k < KeyCode.Mouse0;

        // The one GUI event of this frame: a mouse press or release, else a key press or release, else a move, else Repaint.
        internal static Event MakeEvent()
        {
            // This stub yields a single event per frame. Unity instead runs OnGUI several times a
            // frame: a Layout pass before each event, one pass per input event, and a Repaint
            // pass. This EventType also has no Layout value.
            var e = new Event { type = EventType.Repaint };
            for (int b = 0; b < 3 && e.type == EventType.Repaint; b++)
            {
                if (GetMouseButtonDown(b)) e.type = EventType.MouseDown;
                else if (GetMouseButtonUp(b)) e.type = EventType.MouseUp;
            }
            if (e.type != EventType.Repaint) return e;
            if (keysNow.Any(k => Keyboard(k) && !keysBefore.Contains(k))) e.type = EventType.KeyDown;
            else if (keysBefore.Any(k => Keyboard(k) && !keysNow.Contains(k))) e.type = EventType.KeyUp;
            else if (mouseMoved) e.type = GetMouseButton(0) ? EventType.MouseDrag : EventType.MouseMove;
            return e;
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7 }

    public class Event
    {
        /// <summary>Set only while OnGUI runs.</summary>
        public static Event current { get; set; }
        public EventType type;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19,
    }
}
