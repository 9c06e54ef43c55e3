// Stand-in for the Unity engine's UI Slider, Scrollbar and ScrollRect: clamped values and content scrolled by geometry.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get { return m_WholeNumbers ? (float)System.Math.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (m_WholeNumbers) v = (float)System.Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        bool horizontal { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft; } }
        bool reverse { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }
        float stepSize { get { return m_WholeNumbers ? 1f : (maxValue - minValue) * 0.1f; } }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            var d = eventData.moveDir;
            bool along = horizontal ? (d == MoveDirection.Left || d == MoveDirection.Right) : (d == MoveDirection.Up || d == MoveDirection.Down);
            Selectable beyond = d == MoveDirection.Left ? FindSelectableOnLeft() : d == MoveDirection.Right ? FindSelectableOnRight()
                : d == MoveDirection.Up ? FindSelectableOnUp() : d == MoveDirection.Down ? FindSelectableOnDown() : null;
            if (!along || beyond != null) { base.OnMove(eventData); return; }
            bool up = d == MoveDirection.Right || d == MoveDirection.Up;
            Set(up != reverse ? value + stepSize : value - stepSize, true);
        }

        public override Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Automatic && horizontal ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Automatic && horizontal ? null : base.FindSelectableOnRight(); }
        public override Selectable FindSelectableOnUp() { return navigation.mode == Navigation.Mode.Automatic && !horizontal ? null : base.FindSelectableOnUp(); }
        public override Selectable FindSelectableOnDown() { return navigation.mode == Navigation.Mode.Automatic && !horizontal ? null : base.FindSelectableOnDown(); }
    }

    /// <summary>
    /// Empty here: this stub has no value, size, direction or events, all of which Unity's
    /// Scrollbar carries.
    /// </summary>
    public class Scrollbar : Selectable { }

    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Scrollbar verticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity;

        Vector2 m_Stored;
        Vector2 m_Prev = new Vector2(float.NaN, float.NaN);

        RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        // Content size beyond the view along axis (0 = x, 1 = y), with both lower edges in the view's space.
        float Scrollable(int axis, out float contentMin, out float viewMin)
        {
            contentMin = viewMin = 0f;
            var view = viewRect;
            if (content == null || view == null) return 0f;
            Vector3 off = content.parent == view ? content.localPosition : content.position - view.position;
            Rect c = content.rect, v = view.rect;
            contentMin = axis == 0 ? off.x + c.xMin : off.y + c.yMin;
            viewMin = axis == 0 ? v.xMin : v.yMin;
            return axis == 0 ? c.width - v.width : c.height - v.height;
        }

        float GetNormalized(int axis)
        {
            float cMin, vMin, s = Scrollable(axis, out cMin, out vMin);
            // When the content fits the view, this stub returns the last value set; Unity's
            // ScrollRect returns 0 or 1 by whether the view's lower edge lies past the content's.
            if (s <= 0.0001f) return axis == 0 ? m_Stored.x : m_Stored.y;
            return (vMin - cMin) / s;
        }

        void SetNormalized(int axis, float value)
        {
            if (axis == 0) m_Stored.x = value; else m_Stored.y = value;
            float cMin, vMin, s = Scrollable(axis, out cMin, out vMin);
            if (s <= 0.0001f) return;
            float delta = vMin - value * s - cMin;
            Vector3 p = content.localPosition;
            if (axis == 0) p.x += delta; else p.y += delta;
            content.localPosition = p;
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }

        void MoveContent(Vector2 delta)
        {
            if (content == null) return;
            Vector3 p = content.localPosition;
            if (horizontal) p.x += delta.x;
            if (vertical) p.y += delta.y;
            content.localPosition = p;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || eventData.button != PointerEventData.InputButton.Left) return;
            // Content follows the raw pointer delta with no bounds, elasticity, inertia or
            // screen-to-local conversion, and velocity is never updated, unlike Unity's
            // ScrollRect.
            MoveContent(eventData.delta);
        }

        protected virtual void LateUpdate()
        {
            Vector2 pos = normalizedPosition;
            if (pos.x == m_Prev.x && pos.y == m_Prev.y) return;
            m_Prev = pos;
            m_OnValueChanged.Invoke(pos);
        }
    }
}
