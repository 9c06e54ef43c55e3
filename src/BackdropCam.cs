using UnityEngine;

// The camera that draws the backdrop behind the play area: its side edges follow the play area's viewport edges,
// and the side panels (when set) fill the margins outside them.
public class BackdropCam : MonoBehaviour
{
    public Camera backdropCamera;
    public Transform leftPanel;
    public Transform rightPanel;
    public float leftEdge;
    public float rightEdge = 1f;

    public void SetEdgePoints(float leftViewportX, float rightViewportX)
    {
        leftEdge = Mathf.Clamp01(leftViewportX);
        rightEdge = Mathf.Clamp01(rightViewportX);
        if (backdropCamera == null) backdropCamera = GetComponent<Camera>();
        if (backdropCamera == null) return;
        placePanel(leftPanel, leftEdge / 2f, leftEdge);
        placePanel(rightPanel, (1f + rightEdge) / 2f, 1f - rightEdge);
    }

    void placePanel(Transform panel, float centreX, float widthFraction)
    {
        if (panel == null) return;
        panel.gameObject.SetActive(widthFraction > 0.001f);
        Vector3 p = backdropCamera.ViewportToWorldPoint(new Vector3(centreX, 0.5f, backdropCamera.nearClipPlane + 1f));
        panel.position = p;
        Vector3 s = panel.localScale;
        s.x = Mathf.Max(0.001f, widthFraction);
        panel.localScale = s;
    }
}
