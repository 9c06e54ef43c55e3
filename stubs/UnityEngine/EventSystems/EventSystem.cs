// Stand-in for the Unity engine's EventSystem, UIBehaviour and input modules: the current selection and the active module's processing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return this != null && enabled && gameObject.activeInHierarchy; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                int i = systems.IndexOf(value);
                if (i >= 0) { systems.RemoveAt(i); systems.Insert(0, value); }
            }
        }

        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;
        BaseInputModule m_CurrentInputModule;

        public bool alreadySelecting { get { return m_SelectionGuard; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected ? m_CurrentSelected : null; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                // Only the stored selection changes here; Unity also sends a deselect event to the
                // old object and a select event to the new one.
                if (selected == m_CurrentSelected) return;
                m_CurrentSelected = selected;
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Remove(this);
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null) { m_CurrentInputModule.DeactivateModule(); m_CurrentInputModule = null; }
            systems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this) return;
            var modules = new List<BaseInputModule>();
            foreach (var m in GetComponents<BaseInputModule>())
                if (m.IsActive()) { modules.Add(m); m.UpdateModule(); }
            if (m_CurrentInputModule != null && !modules.Contains(m_CurrentInputModule))
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            BaseInputModule module = modules.Find(m => m.IsModuleSupported() && m.ShouldActivateModule());
            if (module == null && m_CurrentInputModule == null) module = modules.Find(m => m.IsModuleSupported());
            if (module != null && module != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = module;
                module.ActivateModule();
            }
            else if (m_CurrentInputModule != null) m_CurrentInputModule.Process();
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        EventSystem m_EventSystem;

        protected EventSystem eventSystem { get { return m_EventSystem ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>()); } }

        public abstract void Process();
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone = 0.6f)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            var data = new AxisEventData(eventSystem);
            data.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return data;
        }

        protected virtual BaseEventData GetBaseEventData() { return new BaseEventData(eventSystem); }
    }

    public class StandaloneInputModule : BaseInputModule
    {
        /// <summary>
        /// Does nothing here; Unity's module reads mouse, touch and axis input and sends pointer,
        /// move, submit and cancel events from it.
        /// </summary>
        public override void Process() { }

        public override void ActivateModule()
        {
            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null) toSelect = eventSystem.firstSelectedGameObject;
            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }
    }
}
