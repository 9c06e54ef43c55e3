/*
 * Each frame rebuilds the local position from the position saved in Awake plus sine offsets, so
 * the motion never wanders away from that starting point.
 */
using UnityEngine;

// Bobs its object up and down; the secondary movement adds a slow sideways drift and spin.
public class BBFloaty : MonoBehaviour
{
    public float bobHeight = 0.1f;
    public float bobPeriod = 1.5f;
    public float driftAmount = 0.1f;
    public float spinDegreesPerSecond = 30f;
    public bool secondaryMovement;

    Vector3 basePosition;
    float time;

    void Awake()
    {
        basePosition = transform.localPosition;
    }

    public void activateSecondaryMovement(bool on)
    {
        secondaryMovement = on;
        // Turning the movement off snaps the object back to its base at once, but any spin already
        // applied is kept.
        if (!on) transform.localPosition = basePosition;
    }

    void Update()
    {
        time += Time.deltaTime;
        // One full bob takes bobPeriod seconds, and a period of 0 or less holds the phase at 0 and
        // the object at its base. The half-speed drift takes twice as long, which is 3 s with the
        // default 1.5 s.
        float phase = bobPeriod > 0f ? time / bobPeriod * Mathf.PI * 2f : 0f;
        Vector3 p = basePosition;
        p.y += Mathf.Sin(phase) * bobHeight;
        if (secondaryMovement)
        {
            p.x += Mathf.Sin(phase * 0.5f) * driftAmount;
            transform.Rotate(Vector3.up, spinDegreesPerSecond * Time.deltaTime);
        }
        transform.localPosition = p;
    }
}
