// Stand-in for the Unity engine's UnityEngine.EventSystems event data: BaseEventData, PointerEventData, AxisEventData.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public BaseInputModule currentInputModule { get { return m_EventSystem ? m_EventSystem.currentInputModule : null; } }

        public GameObject selectedObject
        {
            get { return m_EventSystem ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector;
        public MoveDirection moveDir;

        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter;
        public GameObject pointerPress;
        public RaycastResult pointerCurrentRaycast;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int clickCount;
        public Vector2 scrollDelta;
        public InputButton button;
    }
}
