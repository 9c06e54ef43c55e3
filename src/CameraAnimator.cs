/*
 * Moves the gameplay camera in response to notifications: it shakes the camera around a rest
 * position, pulls it back when pro zoom is on, and in full widescreen re-fits it to a target field
 * of view. bootstrap must run first. It caches the rest position, subscribes to the notifications,
 * and measures where the bottom and top centre of the view meet the playfield plane. UpdateFOV
 * uses those two points to compute a new base position, and proModeDidChange turns that into the
 * rest position. Both shake coroutines jitter around that rest position, and camera moves are
 * announced with CameraPositionWasChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using Ellavex;

public class CameraAnimator : MonoBehaviour
{
    #region Constants
    #endregion

    #region Serialized Variables
    /// <summary>
    /// Shake durations are seconds of accumulated Time.deltaTime. Shake distances are the radius of
    /// the random offset applied each frame.
    /// </summary>
    [SerializeField]
    private float camShakeDuration = 1f;
    [SerializeField]
    private float camShakeDistance = 1f;
    [SerializeField]
    private float camSmallShakeDuration = 1f;
    [SerializeField]
    private float camSmallShakeDistance = 1f;
    #endregion

    #region Non-Serialized Variables
    /// <summary>
    /// Stays true for the whole run of a shake coroutine, including its last frame, so a shake
    /// request during it is dropped rather than stacked.
    /// </summary>
    private bool isShaking;
    public bool canShake = true;
    [UnityEngine.Serialization.FormerlySerializedAs("desktopFOV")]
    public float widescreenFOV = 22.5f;

    public float playfieldHeight = 1f;

    /// <summary>
    /// Rest position the shakes return to. proModeDidChange resets it whenever the pro zoom offset
    /// changes.
    /// </summary>
    private Vector3 startingPosition;
    public float proModeDistance = -5f;
    public float widescreenDistance = -1.5f;
    /// <summary>
    /// Base local position before any pro zoom offset. UpdateFOV replaces it with the re-fitted
    /// widescreen position.
    /// </summary>
    private Vector3 cacheStartingPosition;
    /// <summary>
    /// Camera forward at bootstrap time, used as the axis for the pro mode and widescreen pull-back
    /// distances.
    /// </summary>
    private Vector3 offsetVector;
    public bool continuousUpdate;
    #endregion

    #region Cached Data
    private Camera cam;
    private float baseFOV;
    /// <summary>
    /// Starts at 0, so the first UpdateFOV proceeds for any non-zero widescreenFOV. After that it
    /// blocks recomputing until widescreenFOV changes.
    /// </summary>
    private float lastFOV;
    /// <summary>
    /// Where the bottom-centre and top-centre viewport rays hit the horizontal plane at
    /// playfieldHeight.
    /// </summary>
    private Vector3 minPoint;
    private Vector3 maxPoint;
    private Vector3 camForward;
    private bool bootstrapped;
    private Vector3 newMinDir;
    private Vector3 newMaxDir;

    public void bootstrap()
    {
        offsetVector = transform.forward;
        this.cacheStartingPosition = transform.localPosition;
        this.startingPosition = transform.localPosition;

        NotificationServer.instance.addObserver(this.gameObject, "cameraKickBackNotification", this.KickBackNotification);
        NotificationServer.instance.addObserver(this.gameObject, "cameraShakeNotification", this.ShakeNotification);
        NotificationServer.instance.addObserver(this.gameObject, "cameraSmallShakeNotification", this.SmallShakeNotification);
        NotificationServer.instance.addObserver(this.gameObject, "CameraShakePreferencesDidChangeNotification", this.preferencesChanged);
        NotificationServer.instance.addObserver(this.gameObject, "ProModePreferencesDidChangeNotification", this.proModeDidChange);

        cam = GetComponent<Camera>();
        baseFOV = cam.fieldOfView;
        // Position camera throughout Widescreen experience
        if (Screen.width > Screen.height && DebugSettings.fullWidescreenIsOn)
        {
            // Moves the camera back along its forward axis before measuring, so the playfield
            // points below are taken from the widescreen position. With widescreenDistance -1.5
            // the camera ends up 1.5 units behind.
            transform.position = cacheStartingPosition + (offsetVector * widescreenDistance);
        }

        Ray minRay = cam.ViewportPointToRay(new Vector3(0.5f, 0f, 1f));
        Ray maxRay = cam.ViewportPointToRay(new Vector3(0.5f, 1f, 1f));

        var playfieldPlane = new Plane(Vector3.up, Vector3.up * playfieldHeight);

        float hitDist;
        // If a ray misses the plane, the point keeps its previous value, which is Vector3.zero on
        // the first run.
        if (playfieldPlane.Raycast(minRay, out hitDist)) {
            minPoint = minRay.GetPoint(hitDist);
        }
        if (playfieldPlane.Raycast(maxRay, out hitDist)) {
            maxPoint = maxRay.GetPoint(hitDist);
        }

        camForward = cam.transform.forward;

        // Must be set before UpdateFOV, which returns early while it is false.
        bootstrapped = true;

        // Position camera throughout Widescreen experience
        if (Screen.width > Screen.height && DebugSettings.fullWidescreenIsOn)
        {
            UpdateFOV();
        }
    }

    void UpdateFOV()
    {
        if (lastFOV == widescreenFOV) return;
        if (!bootstrapped) return;
        if (Screen.width < Screen.height || !DebugSettings.fullWidescreenIsOn) return;

        // Tilts the stored forward direction up and down by half the target FOV. With 22.5 degrees
        // that is 11.25 degrees, about 0.196 radians, passed to RotateX.
        newMinDir = camForward.RotateX(widescreenFOV * Mathf.Deg2Rad * 0.5f);
        newMaxDir = camForward.RotateX(-widescreenFOV * Mathf.Deg2Rad * 0.5f);

        // The plane holds minPoint, the world right axis and the direction back toward the camera
        // along the new lower edge. The ray runs back from maxPoint along the new upper edge.
        // Their intersection is a camera position from which the new lower and upper view edges
        // still pass through minPoint and maxPoint, so the same strip of playfield stays framed at
        // the new FOV.
        var playerImagePlane = new Plane(minPoint, minPoint + Vector3.right, minPoint - newMinDir);
        var maxInverseRay = new Ray(maxPoint, -newMaxDir);

        float dist;
        if (playerImagePlane.Raycast(maxInverseRay, out dist))
        {
            cam.fieldOfView = widescreenFOV;
            cacheStartingPosition = maxInverseRay.GetPoint(dist);

            // Re-applies any pro zoom offset on top of the new base position and announces the
            // move.
            proModeDidChange();
        }

        // Recorded even when the raycast misses, so a failed fit is not retried until
        // widescreenFOV changes.
        lastFOV = widescreenFOV;
    }

    public void bootstrapDidComplete()
    {
        // Lets viewport and frustum listeners recompute from the settled camera position, then
        // applies the saved shake preference.
        NotificationServer.instance.postNotification("CameraPositionWasChanged");
        preferencesChanged();
    }

    private void proModeDidChange() {
        MDebug.Log("[CAMERA ANIMATOR] Pro mode did change");
        // Pro zoom applies only outside full widescreen. With proModeDistance -5 the camera sits 5
        // units behind the base position along the bootstrap forward direction.
        if (!DebugSettings.fullWidescreenIsOn && EconomyController.proZoomActive()) {
            transform.localPosition = cacheStartingPosition + (offsetVector * proModeDistance);
        } else {
            transform.localPosition = cacheStartingPosition;
        }

        // Shakes centre on this value, so they return to the current zoomed or unzoomed position.
        startingPosition = transform.localPosition;

        NotificationServer.instance.postNotification("CameraPositionWasChanged");
    }

    private void preferencesChanged()
    {
        // The default of 1 leaves shaking enabled when the preference was never saved.
        if (PlayerPrefs.GetInt("CameraShakeEnabled", 1) == 1)
        {
            this.canShake = true;
        }
        else
        {
            this.canShake = false;
        }
    }

    private void SmallShakeNotification(object note)
    {
        if (!this.canShake) return;

        if (!isShaking)
            StartCoroutine(ShakeCameraSmall());
    }

    private void ShakeNotification(object note)
    {
        if (!this.canShake) return;

        if (!isShaking)
            StartCoroutine(ShakeCamera());
    }

    public IEnumerator ShakeCameraSmall()
    {
        isShaking = true;
        Transform camTrans = Camera.main.transform;

        float timer = 0;
        float duration = camSmallShakeDuration;
        // The loop ends once accumulated frame time reaches the duration, so a 1 second shake at
        // 60 fps runs about 60 frames. With a duration of 0 the camera is only reset.
        while (timer < duration)
        {
            timer += Time.deltaTime;

            // Each frame picks a fresh offset of exactly camSmallShakeDistance in a random
            // direction from the rest position, not from the previous frame's position.
            camTrans.localPosition = startingPosition + Random.onUnitSphere * camSmallShakeDistance;
            yield return new WaitForEndOfFrame();
        }

        camTrans.localPosition = startingPosition;
        // isShaking stays true for one more frame after the camera is put back.
        yield return null;
        isShaking = false;
    }

    public IEnumerator ShakeCamera()
    {
        isShaking = true;
        Transform camTrans = Camera.main.transform;

        float timer = 0;
        float duration = camShakeDuration;
        while (timer < duration)
        {
            timer += Time.deltaTime;

            // Same pattern as ShakeCameraSmall, using the larger shake duration and distance.
            camTrans.localPosition = startingPosition + Random.onUnitSphere * camShakeDistance;
            yield return new WaitForEndOfFrame();
        }

        camTrans.localPosition = startingPosition;
        yield return null;
        isShaking = false;
    }

    private void KickBackNotification(object note)
    {
        MDebug.Log("Kick back");
    }

    private void Update() {
        // continuousUpdate lets edited widescreenFOV values apply at runtime. UpdateFOV itself
        // ignores unchanged values.
        if (continuousUpdate && Screen.width > Screen.height && DebugSettings.fullWidescreenIsOn) {
            UpdateFOV();
        }
        // Scene-view debug lines: magenta marks the two playfield points, cyan the tilted edge
        // directions.
        Debug.DrawRay(minPoint, Vector3.up, Color.magenta);
        Debug.DrawRay(maxPoint, Vector3.up, Color.magenta);

        Debug.DrawRay(minPoint, newMinDir, Color.cyan);
        Debug.DrawRay(maxPoint, newMaxDir, Color.cyan);
    }
    #endregion
}
