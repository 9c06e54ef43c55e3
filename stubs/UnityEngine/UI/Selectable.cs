// Stand-in for the Unity engine's UI Selectable: interactable state, selection and explicit/automatic navigation.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct Navigation
    {
        [System.Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    [System.Serializable]
    public struct SpriteState
    {
        /// <summary>
        /// Only the highlighted sprite exists here; Unity's SpriteState also holds pressed,
        /// selected and disabled sprites.
        /// </summary>
        public Sprite highlightedSprite;
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler
    {
        static readonly List<Selectable> s_List = new List<Selectable>();

        public static List<Selectable> allSelectables
        {
            get { s_List.RemoveAll(s => s == null); return new List<Selectable>(s_List); }
        }

        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; if (!value && EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null); }
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_List.Contains(this)) s_List.Add(this);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            base.OnDisable();
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Automatic navigation: among active interactable Selectables, the best score of distance along dir over squared distance.
        public Selectable FindSelectable(Vector3 dir)
        {
            // This stub measures from the object's world position and ignores rotation; Unity's
            // Selectable starts from the edge of its own rect in the move direction and rotates
            // that direction by the transform.
            Vector3 pos = transform.position;
            float best = 0f;
            Selectable found = null;
            foreach (var sel in allSelectables)
            {
                if (sel == this || !sel.IsActive() || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = v.x * dir.x + v.y * dir.y + v.z * dir.z;
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; found = sel; }
            }
            return found;
        }

        Selectable Find(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(dir) : null;
        }

        public virtual Selectable FindSelectableOnLeft() { return Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, new Vector3(-1f, 0f, 0f)); }
        public virtual Selectable FindSelectableOnRight() { return Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, new Vector3(1f, 0f, 0f)); }
        public virtual Selectable FindSelectableOnUp() { return Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, new Vector3(0f, 1f, 0f)); }
        public virtual Selectable FindSelectableOnDown() { return Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, new Vector3(0f, -1f, 0f)); }

        void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// Pointer up does nothing here; Unity's Selectable clears its pressed state and updates
        /// its transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }
}
