// Stand-in for the InControl plug-in's binding sources (keyboard, mouse, controller), their enums and the listen options.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None, Shift, Alt, Command, Control, LeftShift, LeftAlt, LeftCommand, LeftControl, RightShift, RightAlt, RightCommand, RightControl,
        Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote, Return, Comma, Period, Slash, Space,
        Insert, Delete, Home, End, PageUp, PageDown, LeftArrow, UpArrow, RightArrow, DownArrow,
        Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
        Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod, Clear, PadEquals, AltGr, CapsLock, ScrollLock, Pause, PrintScreen,
    }

    public enum Mouse { None, NegativeX, PositiveX, NegativeY, PositiveY }

    public enum InputControlType
    {
        None, LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight, LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4, Start, Menu, Options,
    }

    public enum BindingSourceType { None, DeviceBindingSource, KeyBindingSource, MouseBindingSource }

    public enum BindingSourceRejectionType { None, DuplicateBindingsDisallowed }

    public class BindingListenOptions
    {
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
        public bool AllowDuplicateBindingsPerSet;
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        public abstract BindingSourceType BindingSourceType { get; }
        /// <summary>
        /// GetValue takes no device in this stub; InControl's binding sources read their value from
        /// the input device passed to them.
        /// </summary>
        internal abstract float GetValue();
        public abstract bool Equals(BindingSource other);
        public override bool Equals(object obj) { return Equals(obj as BindingSource); }
        public override int GetHashCode() { return Name.GetHashCode(); }
        public static bool operator ==(BindingSource a, BindingSource b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b)); }
        public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }
        public override string ToString() { return DeviceName + ": " + Name; }
    }

    public struct KeyCombo
    {
        readonly Key[] includes;
        public KeyCombo(params Key[] keys) { includes = keys ?? new Key[0]; }
        public int IncludeCount { get { return includes == null ? 0 : includes.Length; } }
        public Key GetInclude(int index) { return includes[index]; }
        public bool IsPressed { get { return IncludeCount > 0 && includes.All(KeyMap.IsHeld); } }
        public bool Equals(KeyCombo o) { return (includes ?? new Key[0]).SequenceEqual(o.includes ?? new Key[0]); }
        public override string ToString() { return string.Join(" + ", includes ?? new Key[0]); }
    }

    public class KeyBindingSource : BindingSource
    {
        public KeyCombo Control { get; private set; }
        public KeyBindingSource(params Key[] keys) { Control = new KeyCombo(keys); }
        public override string Name { get { return Control.ToString(); } }
        public override string DeviceName { get { return "Keyboard"; } }
        public override BindingSourceType BindingSourceType { get { return BindingSourceType.KeyBindingSource; } }
        internal override float GetValue() { return Control.IsPressed ? 1f : 0f; }
        public override bool Equals(BindingSource other) { var k = other as KeyBindingSource; return !ReferenceEquals(k, null) && Control.Equals(k.Control); }
    }

    public class MouseBindingSource : BindingSource
    {
        const float Scale = 0.05f;
        public Mouse Control { get; private set; }
        public MouseBindingSource(Mouse mouseControl) { Control = mouseControl; }
        public override string Name { get { return "Mouse " + Control; } }
        public override string DeviceName { get { return "Mouse"; } }
        public override BindingSourceType BindingSourceType { get { return BindingSourceType.MouseBindingSource; } }
        public override bool Equals(BindingSource other) { var m = other as MouseBindingSource; return !ReferenceEquals(m, null) && m.Control == Control; }

        internal override float GetValue()
        {
            Vector2 d = InputManager.MouseDelta;
            switch (Control)
            {
                case Mouse.PositiveX: return Math.Max(0f, d.x * Scale);
                case Mouse.NegativeX: return Math.Max(0f, -d.x * Scale);
                case Mouse.PositiveY: return Math.Max(0f, d.y * Scale);
                case Mouse.NegativeY: return Math.Max(0f, -d.y * Scale);
            }
            return 0f;
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; private set; }
        public DeviceBindingSource(InputControlType control) { Control = control; }
        public override string Name { get { return Control.ToString(); } }
        public override string DeviceName { get { return "Controller"; } }
        public override BindingSourceType BindingSourceType { get { return BindingSourceType.DeviceBindingSource; } }
        /// <summary>
        /// A controller binding in this stub always reads 0, so controller input never moves an
        /// action; InControl reads the bound control from the player's device.
        /// </summary>
        internal override float GetValue() { return 0f; }
        public override bool Equals(BindingSource other) { var c = other as DeviceBindingSource; return !ReferenceEquals(c, null) && c.Control == Control; }
    }

    // Maps each Key to the engine's KeyCode(s) of the same key (Shift/Alt/Control/Command: either side).
    static class KeyMap
    {
        static readonly Dictionary<Key, KeyCode[]> codes = new Dictionary<Key, KeyCode[]>();

        static KeyMap()
        {
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                string n = k.ToString();
                string[] names =
                    k == Key.Shift || k == Key.Alt || k == Key.Control || k == Key.Command ? new[] { "Left" + n, "Right" + n } :
                    k == Key.Backquote ? new[] { "BackQuote" } : k == Key.PrintScreen ? new[] { "Print" } :
                    n.StartsWith("Key") && n.Length == 4 ? new[] { "Alpha" + n.Substring(3) } :
                    n.StartsWith("Pad") ? new[] { "Keypad" + n.Substring(3) } : new[] { n };
                var list = new List<KeyCode>();
                foreach (string name in names)
                    if (Enum.TryParse(name, out KeyCode c) && c != KeyCode.None) list.Add(c);
                codes[k] = list.ToArray();
            }
        }

        public static bool IsHeld(Key k)
        {
            foreach (KeyCode c in codes[k]) if (Input.GetKey(c) || Input.GetKeyDown(c)) return true;
            return false;
        }

        // The first single key (not a composite modifier) pressed this frame, or Key.None.
        public static Key Detect()
        {
            foreach (var e in codes)
                if (e.Value.Length == 1 && Input.GetKeyDown(e.Value[0])) return e.Key;
            return Key.None;
        }
    }
}
