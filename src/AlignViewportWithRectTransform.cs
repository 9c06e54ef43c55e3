/*
 * Each frame, fits this object's camera viewport to the screen area that a UI RectTransform covers
 * when seen through a second camera. Because of ExecuteInEditMode, the viewport also follows in
 * the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlignViewportWithRectTransform : MonoBehaviour {
    public RectTransform targetRect;
    public Camera rectCam;

    private Camera cam;
    private Vector3[] worldCorners = new Vector3[4];

    void Update() {
        if (!targetRect || !rectCam)
            return;

        if (!cam) {
            cam = GetComponent<Camera>();
        }

        targetRect.GetWorldCorners(worldCorners);

        // Dividing pixel coordinates by the screen size gives normalized viewport coordinates. For
        // example, x = 480 on a 1920-wide screen becomes 0.25.
        Vector2 screenSpaceScaleFactor = new Vector2(1.0f / Screen.width, 1.0f / Screen.height);
        // The bounds start inverted (min 1, max 0), so on-screen corners replace them.
        float min_x = 1;
        float max_x = 0;
        float min_y = 1;
        float max_y = 0;
        for (int i = 0; i < 4; i++) {
            Vector2 screenPt = RectTransformUtility.WorldToScreenPoint(rectCam, worldCorners[i]);
            screenPt = Vector2.Scale(screenPt, screenSpaceScaleFactor);
            if (screenPt.x < min_x)
                min_x = screenPt.x;
            if (screenPt.x > max_x)
                max_x = screenPt.x;
            if (screenPt.y < min_y)
                min_y = screenPt.y;
            if (screenPt.y > max_y)
                max_y = screenPt.y;
        }
        
        // The viewport becomes the axis-aligned box around the four projected corners.
        cam.rect = new Rect(min_x, min_y, max_x - min_x, max_y - min_y);
    }
}
