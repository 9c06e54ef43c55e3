// Stand-in for the Unity engine's Input (key, mouse and touch state fed by the host between frames), KeyCode, Touch and TouchPhase.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's TouchPhase also has Canceled; this stub has no Canceled value, so a lifted touch
    /// always ends as Ended.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseRaw = new bool[7], mouseHeld = new bool[7], mouseDown = new bool[7], mouseUp = new bool[7];
        static readonly List<Touch> touchList = new List<Touch>();
        static Vector3 mousePos;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Nothing here ever sets a nonzero value: EndFrame and Reset only write zero, so the
        /// scroll delta always reads zero, unlike Unity, which reports the mouse wheel.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; private set; }

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld ? held.Add(key) : held.Remove(key)) (isHeld ? down : up).Add(key);
        }

        public static void SetMouseButton(int button, bool isHeld) { mouseRaw[button] = isHeld; UpdateButton(button); }

        public static void SetMousePosition(Vector3 p) { mousePos = p; }

        public static void SetTouches(params Vector2[] positions)
        {
            positions = positions ?? new Vector2[0];
            if (!multiTouchEnabled && positions.Length > 1) positions = new[] { positions[0] };
            for (int i = 0; i < Math.Max(positions.Length, touchList.Count); i++)
            {
                bool live = i < touchList.Count && touchList[i].phase != TouchPhase.Ended;
                if (i >= positions.Length)
                {
                    if (live) { Touch t = touchList[i]; t.phase = TouchPhase.Ended; t.deltaPosition = Vector2.zero; touchList[i] = t; }
                    continue;
                }
                Touch n = new Touch { position = positions[i], phase = TouchPhase.Began };
                if (live)
                {
                    Touch o = touchList[i];
                    n.deltaPosition = positions[i] - o.position;
                    n.phase = o.phase == TouchPhase.Began ? TouchPhase.Began : (n.deltaPosition != Vector2.zero ? TouchPhase.Moved : o.phase);
                }
                if (i < touchList.Count) touchList[i] = n; else touchList.Add(n);
            }
            if (positions.Length > 0) mousePos = positions[0];
            UpdateButton(0);
        }

        static void UpdateButton(int b)
        {
            bool now = mouseRaw[b] || (b == 0 && touchList.Exists(t => t.phase != TouchPhase.Ended));
            if (now == mouseHeld[b]) return;
            mouseHeld[b] = now;
            (now ? mouseDown : mouseUp)[b] = true;
        }

        /// <summary>
        /// Unity clears the per-frame state itself; here the host must call EndFrame after every
        /// frame. Otherwise GetKeyDown and GetMouseButtonDown stay true, Ended touches stay listed,
        /// and Began or Moved phases never turn Stationary.
        /// </summary>
        public static void EndFrame()
        {
            down.Clear(); up.Clear();
            Array.Clear(mouseDown, 0, mouseDown.Length); Array.Clear(mouseUp, 0, mouseUp.Length);
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
            mouseScrollDelta = Vector2.zero;
        }

        public static void Reset()
        {
            held.Clear(); touchList.Clear(); mousePos = Vector3.zero;
            Array.Clear(mouseRaw, 0, mouseRaw.Length); Array.Clear(mouseHeld, 0, mouseHeld.Length);
            multiTouchEnabled = true;
            EndFrame();
        }

        /// <summary>
        /// Only keys fed through SetKey are seen here. KeyCode.Mouse0 to Mouse6 do not follow
        /// SetMouseButton or touches, unlike Unity, where GetKey(KeyCode.Mouse0) follows the left
        /// button.
        /// </summary>
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
    }
}
