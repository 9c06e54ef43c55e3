/*
 * Fits the widescreen field of view without the rest of the camera animation. On Start it measures
 * where the bottom-centre and top-centre of the view hit a horizontal plane at planeHeight.
 * UpdateFOV then moves the assigned camera so those two points stay on the edges of a view with
 * desktopFOV. It runs only on a landscape screen with DebugSettings.fullWidescreenSafeCheck set,
 * and announces each fit with CameraPositionWasChanged.
 */
using UnityEngine;
using Ellavex;

public class CameraFOVController : MonoBehaviour
{
    #region Constants
    #endregion

    #region Serialized Variables
    public Camera cam;
    public bool continuousUpdate;
    public float desktopFOV = 22.5f;

    public float planeHeight = 1f;

    #endregion

    #region Non-Serialized Variables
    private float baseFOV;
    /// <summary>
    /// Zero until the first fit, then equal to desktopFOV, so repeat calls are skipped until
    /// desktopFOV changes.
    /// </summary>
    private float lastFOV;
    private Vector3 minPoint;
    private Vector3 maxPoint;
    private Vector3 camForward;
    #endregion

    #region Cached Data
    #endregion

    #region Setup
    void Start()
    {
        baseFOV = cam.fieldOfView;

        Ray minRay = cam.ViewportPointToRay(new Vector3(0.5f, 0f, 1f));
        Ray maxRay = cam.ViewportPointToRay(new Vector3(0.5f, 1f, 1f));

        var playfieldPlane = new Plane(Vector3.up, Vector3.up * planeHeight);
        
        float hitDist;
        if (playfieldPlane.Raycast(minRay, out hitDist))
        {
            minPoint = minRay.GetPoint(hitDist);
        }
        if (playfieldPlane.Raycast(maxRay, out hitDist))
        {
            maxPoint = maxRay.GetPoint(hitDist);
        }

        camForward = cam.transform.forward;

        if (Screen.width > Screen.height && DebugSettings.fullWidescreenSafeCheck)
        {
            UpdateFOV();
        }
    }

    Vector3 newMinDir;
    Vector3 newMaxDir;
    void UpdateFOV() {
        if (lastFOV == desktopFOV) return;
        if (Screen.width < Screen.height || !DebugSettings.fullWidescreenSafeCheck) return;

        newMinDir = camForward.RotateX(desktopFOV * Mathf.Deg2Rad * 0.5f);
        newMaxDir = camForward.RotateX(-desktopFOV * Mathf.Deg2Rad * 0.5f);

        // Intersecting this plane with the ray back from maxPoint gives the position whose new
        // lower and upper edges pass through minPoint and maxPoint.
        var playerImagePlane = new Plane(minPoint, minPoint + Vector3.right, minPoint - newMinDir);
        var maxInverseRay = new Ray(maxPoint, -newMaxDir);

        float dist;
        if (playerImagePlane.Raycast(maxInverseRay, out dist)) {
            cam.fieldOfView = desktopFOV;
            // Sets the world position directly, with no rest position or zoom offset kept.
            cam.transform.position = maxInverseRay.GetPoint(dist);
        }

        // Posted whenever the gate checks pass, even if the raycast missed and the camera did not
        // move.
        NotificationServer.instance.postNotification("CameraPositionWasChanged");
        lastFOV = desktopFOV;
    }

    private void Update() {
        if (continuousUpdate) UpdateFOV();
        Debug.DrawRay(minPoint, Vector3.up, Color.magenta);
        Debug.DrawRay(maxPoint, Vector3.up, Color.magenta);

        Debug.DrawRay(minPoint, newMinDir, Color.cyan);
        Debug.DrawRay(maxPoint, newMaxDir, Color.cyan);
    }
    #endregion
}
