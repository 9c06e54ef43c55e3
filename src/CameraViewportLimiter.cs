/*
 * Keeps camera viewports within an aspect ratio range by pillarboxing or letterboxing them.
 * UpdateViewport runs on Awake, on each screen size change seen in Update, and on
 * CameraPositionWasChanged. It writes one rect to every full camera and another to every UI-area
 * camera, passes the horizontal edges to the backdrop camera, and asks GameController to refresh
 * cull positions. All of this is skipped where LODController reports IsIPhoneX.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class CameraViewportLimiter : MonoBehaviour
{
    [FormerlySerializedAsAttribute("cameras")]
    public Camera[] fullCameras;
    public Camera[] uiAreaCameras;
    public BackdropCam backdropCam;

    public float minAspect;
    public float maxAspect;

    /// <summary>
    /// 0 places the clamped area at the left or bottom edge, 1 at the right or top, and 0.5 centres
    /// it.
    /// </summary>
    [Range(0, 1)]
    public float horizontalAlignment;
    [Range(0, 1)]
    public float verticalAlignment;

    /// <summary>
    /// Screen size seen by the last UpdateViewport. Update compares against it so it recomputes
    /// only after a resize.
    /// </summary>
    private int lastWidth;
    private int lastHeight;

    public void Awake()
    {
        if (LODController.instance.IsIPhoneX()) return;
        this.UpdateViewport();
    }

    public void Start()
    {
        if (LODController.instance.IsIPhoneX()) return;
        // The cast makes the lambda a parameterless System.Action.
        NotificationServer.instance.addObserver(this.gameObject, "CameraPositionWasChanged", (System.Action)(() =>
        {
            MDebug.Log("Camera position changed; updating viewport...");
            this.UpdateViewport();
        }));
    }

    public void Update()
    {

        if (LODController.instance.IsIPhoneX()) return;
        if (Screen.width == lastWidth && Screen.height == lastHeight) return;

        MDebug.Log("Screen size changed; updating viewport...");
        this.UpdateViewport();
    }

    private void UpdateViewport()
    {
        MDebug.LogCarnation("CameraViewportLimiter.UpdateViewport()");

        lastWidth = Screen.width;
        lastHeight = Screen.height;

        float x = 0;
        float y = 0;
        float w = 1;
        float h = 1;

        var fullViewportRect = new Rect(x, y, w, h);

        float screenAspect = (float)Screen.width / (float)Screen.height;
        // Worked example: minAspect 1, maxAspect 1.5 and a 2:1 screen give camAspect 1.5, so w =
        // 0.75, h = 1 and y = 0. With horizontalAlignment 0.5, x = 0.125, which gives a centred
        // pillarbox.
        float camAspect = Mathf.Clamp(screenAspect, minAspect, maxAspect);

        // If the Screen is wider than the View, clamp's width to match the Screen's aspect ratio
        x = (screenAspect > camAspect) ? (1 - (camAspect / screenAspect)) * horizontalAlignment : 0;
        // If the Screen is taller than the View, clamp's height to match the Screen's aspect ratio
        y = (screenAspect < camAspect) ? (1 - (screenAspect / camAspect)) * verticalAlignment : 0;

        // Clamp width to match the Screen's aspect ratio
        w = Mathf.Min(camAspect / screenAspect, 1);
        // Clamp height to match the Screen's aspect ratio
        h = Mathf.Min(screenAspect / camAspect, 1);

        MDebug.Log("screen aspect: " + screenAspect);
        MDebug.Log("cam aspect: " + camAspect);

        var uiViewportRect = new Rect(x, y, w, h);

        // Mobile uses the full screen for every camera. Desktop in full widescreen gives only the
        // UI cameras the clamped rect; otherwise every camera gets it.
        if (Application.isMobilePlatform)
        {
            uiViewportRect = fullViewportRect;
        }
        else
        {
            if (!DebugSettings.fullWidescreenSafeCheck)
            {
                fullViewportRect = uiViewportRect;
            }
        }

        for (int i = 0; i < this.fullCameras.Length; i++)
        {
            this.fullCameras[i].rect = fullViewportRect;
        }
        for (int i = 0; i < this.uiAreaCameras.Length; i++)
        {
            this.uiAreaCameras[i].rect = uiViewportRect;
        }

        if (backdropCam)
        {
            // Horizontal viewport edges of the clamped area, 0.125 and 0.875 in the example above.
            backdropCam.SetEdgePoints(x, x + w);
        }

        GameController.instance.setCullPositions();
    }
}
