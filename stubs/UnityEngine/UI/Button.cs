// Stand-in for the Unity engine's UI Button, Toggle and ToggleGroup: clicks and submits reach their events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (graphic != null) graphic.enabled = m_IsOn;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [System.NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle || t == null) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t != null && t.isOn); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in m_Toggles.ToArray())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = old;
        }
    }
}
