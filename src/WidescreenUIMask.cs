/*
 * At Start, publishes the screen's pixel size and a full viewport rect from (0, 0) to (1, 1) as
 * static properties. IsAdjustingRectOffset returns false in every case.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class WidescreenUIMask : MonoBehaviour
{

    public CanvasScaler canvasScaler;
    public RectTransform decoupledParent;
    public PanelMover[] decouplePanels;
    public float maxAspect = 0.75f;
    public float paddingProportion = 0.1f;
    public float canvasScale = 9f / 8f;
    public static Vector2 uiPixelSize { get; private set; }
    public static Rect viewportRect { get; private set; }

    void Start()
    {
        uiPixelSize = new Vector2(Screen.width, Screen.height);
        viewportRect = new Rect(0, 0, 1, 1);
        MDebug.Log("[WIDESCREEN UI MASK] not standalone! " + uiPixelSize);
    }

    public bool IsAdjustingRectOffset()
    {
        return false;
    }
}
