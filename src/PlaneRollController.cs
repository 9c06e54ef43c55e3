/*
 * Each LateUpdate, derives sideways speed from the X change since the last frame and eases the
 * local Z rotation toward a bank proportional to that speed.
 */
using UnityEngine;

// Banks the player's craft into its sideways motion; currentRoll is the bank angle in degrees (Z).
public class PlaneRollController : MonoBehaviour
{
    public float maxRoll = 35f;
    public float rollPerUnitSpeed = 6f;
    public float rollSmoothing = 8f;
    public float currentRoll;

    Vector3 lastPosition;
    bool hasLast;

    void LateUpdate()
    {
        Vector3 p = transform.position;
        float dt = Time.deltaTime;
        // The first frame only records a position, and zero-length frames are skipped so speed is
        // never divided by zero.
        if (hasLast && dt > 0f)
        {
            float sideSpeed = (p.x - lastPosition.x) / dt;
            // Moving right at 3 units per second gives -18 degrees; 10 units per second would give
            // -60, which is clamped to -35.
            float target = Mathf.Clamp(-sideSpeed * rollPerUnitSpeed, -maxRoll, maxRoll);
            // With smoothing 8 and a 0.016 second frame, the roll closes 12.8% of the remaining
            // gap per frame.
            currentRoll = Mathf.Lerp(currentRoll, target, Mathf.Clamp01(rollSmoothing * dt));
            Vector3 e = transform.localEulerAngles;
            e.z = currentRoll;
            transform.localEulerAngles = e;
        }
        lastPosition = p;
        hasLast = true;
    }
}
