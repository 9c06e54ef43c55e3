// Stand-in for the Unity engine's UI layout components: they hold their settings, layout itself is the scene's.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        /// <summary>
        /// Only top and bottom exist here; Unity's RectOffset also has left and right.
        /// </summary>
        public int top, bottom;

        public RectOffset() { }
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
