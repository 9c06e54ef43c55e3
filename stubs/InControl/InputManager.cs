// Stand-in for the InControl plug-in's InputManager and InputDevice: no controller attached; updates every action set once per frame, lazily.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public enum InputDeviceStyle { Unknown }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        public string Name { get; private set; }
        public InputDeviceStyle DeviceStyle { get; private set; }

        public InputDevice(string name) { Name = name; DeviceStyle = InputDeviceStyle.Unknown; }
        public override string ToString() { return Name; }
    }

    public static class InputManager
    {
        static readonly ReadOnlyCollection<InputDevice> devices = new List<InputDevice>().AsReadOnly();
        internal static readonly List<PlayerActionSet> sets = new List<PlayerActionSet>();
        static int lastFrame = -1;
        static ulong tick;
        static Vector3 lastMouse;
        internal static Vector2 MouseDelta;

        public static ReadOnlyCollection<InputDevice> Devices { get { return devices; } }
        public static InputDevice ActiveDevice { get { return InputDevice.Null; } }
        public static event Action<InputDevice> OnActiveDeviceChanged;

        // Each set is updated once per frame (a set made after a reset of the frame count still gets its first update).
        internal static void UpdateIfNeeded()
        {
            int frame = Time.frameCount;
            if (frame != lastFrame)
            {
                Vector3 mouse = Input.mousePosition;
                MouseDelta = lastFrame < 0 ? Vector2.zero : (Vector2)(mouse - lastMouse);
                lastMouse = mouse;
                lastFrame = frame;
                tick++;
            }
            for (int i = 0; i < sets.Count; i++)
            {
                if (sets[i].updatedFrame == frame) continue;
                sets[i].updatedFrame = frame;
                sets[i].Update(tick);
            }
        }
    }
}
