/*
 * Slides the geometry child out of view on the "UpgradeSlotShouldHide" notification and back on
 * "UpgradeSlotShouldShow", each over half a second, and deactivates it once hidden. The root is
 * placed at a viewport position through the camera, both in the editor via gizmo drawing and one
 * frame after Start.
 */
using UnityEngine;

public class UpgradeMover : MonoBehaviour
{
    public Transform geometry;
    public Vector3 movement;
    public Vector3 homeScreenPosition;

    public Camera myCamera;

    void OnDrawGizmos()
    {
        transform.position = myCamera.ViewportToWorldPoint(homeScreenPosition);
    }

    void Start()
    {
        NotificationServer.instance.addObserver(gameObject, "UpgradeSlotShouldShow", (note) => { moveIn(); } );
        NotificationServer.instance.addObserver(gameObject, "UpgradeSlotShouldHide", (note) => { moveOut(); }  );
        AnimationHelper.playOnNextFrame(this, () => { transform.position = myCamera.ViewportToWorldPoint(homeScreenPosition); } );
    }

    void moveOut()
    {
        Vector3 start = Vector3.zero;
        start.y = geometry.localPosition.y;
        // The target's y is overwritten with the current height, so the slide runs only in x and z
        // from the origin; at height 2 with movement (5, 0, 0) it goes from (0, 2, 0) to (5, 2,
        // 0).
        movement.y = geometry.localPosition.y;
        AnimationHelper.lerpMe(this, 0.5f, (lerpValue) =>
        {
            geometry.localPosition = Vector3.Lerp(start, movement, lerpValue);
        }, () =>
        {
            geometry.gameObject.SetActive(false);
        });

    }

    void moveIn()
    {
        Vector3 start = Vector3.zero;
        start.y = geometry.localPosition.y;
        geometry.gameObject.SetActive(true);
        movement.y = geometry.localPosition.y;
        AnimationHelper.lerpMe(this, 0.5f, (lerpValue) =>
        {
            // moveIn reactivates the geometry first, then runs the same path in reverse, ending at
            // x and z of zero.
            geometry.localPosition = Vector3.Lerp(movement, start, lerpValue);
        }, () =>
        {
        });

    }
}
