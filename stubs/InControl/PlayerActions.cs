// Stand-in for the InControl plug-in's PlayerActionSet, PlayerAction and PlayerTwoAxisAction: bound actions read once per frame, and listening for a new key binding.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        internal PlayerAction listenWithAction;
        internal int listenStartFrame, updatedFrame = -1;

        public BindingListenOptions ListenOptions = new BindingListenOptions();
        public BindingSourceType LastInputType { get { InputManager.UpdateIfNeeded(); return lastInputType; } }
        public ulong LastInputTypeChangedTick { get { InputManager.UpdateIfNeeded(); return lastInputTypeChangedTick; } }

        BindingSourceType lastInputType;
        ulong lastInputTypeChangedTick;

        protected PlayerActionSet() { InputManager.sets.Add(this); }

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
        }

        public void Destroy()
        {
            InputManager.sets.Remove(this);
            listenWithAction = null;
        }

        internal bool HasBinding(BindingSource binding)
        {
            foreach (var a in actions) if (a.HasBinding(binding)) return true;
            return false;
        }

        // Once per frame, from InputManager: actions read their bindings (input is held back while listening), then a listening action looks for a key.
        internal void Update(ulong tick)
        {
            bool listening = listenWithAction != null;
            foreach (var a in actions)
            {
                a.Update(tick, listening);
                if (a.LastInputTypeChangedTick > lastInputTypeChangedTick)
                {
                    lastInputType = a.LastInputType;
                    lastInputTypeChangedTick = a.LastInputTypeChangedTick;
                }
            }
            if (listening && listenWithAction != null && Time.frameCount > listenStartFrame)
            {
                // Listening in this stub detects only single keyboard keys; InControl's listener
                // can also pick up key combinations, mouse bindings and controller bindings.
                Key key = KeyMap.Detect();
                if (key != Key.None) listenWithAction.BindingFound(new KeyBindingSource(key));
            }
        }
    }

    public class PlayerAction
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();
        BindingSource replacing;
        bool state, lastState;
        float value;

        public string Name { get; private set; }
        public PlayerActionSet Owner { get; private set; }
        public BindingSourceType LastInputType { get; private set; }
        public ulong LastInputTypeChangedTick { get; private set; }

        public PlayerAction(string name, PlayerActionSet owner) { Name = name; Owner = owner; }

        public ReadOnlyCollection<BindingSource> Bindings { get { return bindings.AsReadOnly(); } }
        public bool IsPressed { get { InputManager.UpdateIfNeeded(); return state; } }
        public bool WasPressed { get { InputManager.UpdateIfNeeded(); return state && !lastState; } }
        public bool WasReleased { get { InputManager.UpdateIfNeeded(); return !state && lastState; } }
        public float Value { get { InputManager.UpdateIfNeeded(); return value; } }

        public void AddDefaultBinding(Key key) { AddBinding(new KeyBindingSource(key)); }
        public void AddDefaultBinding(Mouse control) { AddBinding(new MouseBindingSource(control)); }
        public void AddDefaultBinding(InputControlType control) { AddBinding(new DeviceBindingSource(control)); }

        public bool AddBinding(BindingSource binding)
        {
            if (binding == null || HasBinding(binding)) return false;
            bindings.Add(binding);
            return true;
        }

        public bool HasBinding(BindingSource binding) { return bindings.Exists(b => b == binding); }

        public void ListenForBindingReplacing(BindingSource binding)
        {
            replacing = binding;
            Owner.listenWithAction = this;
            Owner.listenStartFrame = Time.frameCount;
        }

        public void StopListeningForBinding()
        {
            if (Owner.listenWithAction == this) Owner.listenWithAction = null;
        }

        internal void BindingFound(BindingSource binding)
        {
            var options = Owner.ListenOptions;
            if (options.OnBindingFound != null && !options.OnBindingFound(this, binding)) return;
            if (!options.AllowDuplicateBindingsPerSet && !HasBinding(binding) && Owner.HasBinding(binding))
            {
                if (options.OnBindingRejected != null) options.OnBindingRejected(this, binding, BindingSourceRejectionType.DuplicateBindingsDisallowed);
                return;
            }
            StopListeningForBinding();
            int at = replacing == null ? -1 : bindings.FindIndex(b => b == replacing);
            if (at >= 0) bindings.RemoveAt(at);
            if (!HasBinding(binding)) bindings.Insert(at >= 0 ? at : bindings.Count, binding);
            replacing = null;
            if (options.OnBindingAdded != null) options.OnBindingAdded(this, binding);
        }

        internal void Update(ulong tick, bool holdInput)
        {
            lastState = state;
            value = 0f;
            if (!holdInput)
            {
                foreach (var b in bindings)
                {
                    float v = b.GetValue();
                    if (v <= 0f) continue;
                    if (v > value) value = v;
                    LastInputType = b.BindingSourceType;
                    LastInputTypeChangedTick = tick;
                }
            }
            state = value > 0f;
        }
    }

    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            negativeX = negativeXAction; positiveX = positiveXAction; negativeY = negativeYAction; positiveY = positiveYAction;
        }

        public Vector2 Vector
        {
            get { return Vector2.ClampMagnitude(new Vector2(positiveX.Value - negativeX.Value, positiveY.Value - negativeY.Value), 1f); }
        }

        public Vector2 Value { get { return Vector; } }
        public float X { get { return Vector.x; } }
        public float Y { get { return Vector.y; } }
    }
}
