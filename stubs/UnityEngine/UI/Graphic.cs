// Stand-in for the Unity engine's UI graphics: Graphic, MaskableGraphic, Image and RawImage holding their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        /// <summary>
        /// Setting color only stores it here; Unity's Graphic also marks itself for redraw.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
