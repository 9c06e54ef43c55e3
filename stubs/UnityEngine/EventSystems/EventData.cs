// Stand-in for the Unity engine's UnityEngine.EventSystems event data: BaseEventData, PointerEventData, AxisEventData.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir;

        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left exists here; Unity's InputButton also has Right and Middle.
        /// </summary>
        public enum InputButton { Left }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 delta;
        public InputButton button;
    }
}
