// Stand-in for the Unity engine's Canvas, CanvasGroup, CanvasScaler and GraphicRaycaster: components holding their settings.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public class GraphicRaycaster : UIBehaviour { }
}
