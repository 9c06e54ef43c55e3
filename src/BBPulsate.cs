/*
 * Scales its object around the scale saved in Awake, moving from minScale to maxScale and back
 * once per period.
 */
using UnityEngine;

// Pulses its object's scale between minScale and maxScale; reset() restarts the pulse from the start.
public class BBPulsate : MonoBehaviour
{
    public float minScale = 0.9f;
    public float maxScale = 1.1f;
    public float period = 0.5f;
    public bool loop = true;

    Vector3 baseScale = Vector3.one;
    float time;
    bool hasBase;

    void Awake()
    {
        baseScale = transform.localScale;
        hasBase = true;
    }

    public void reset()
    {
        // Covers reset being called before Awake has run, as on an object that has never been
        // active.
        if (!hasBase) Awake();
        time = 0f;
        transform.localScale = baseScale * minScale;
    }

    void Update()
    {
        if (period <= 0f) return;
        time += Time.deltaTime;
        if (!loop && time > period) time = period;
        // Time is doubled so the ping-pong reaches maxScale halfway through the period: with 0.5
        // s, the scale peaks at 0.25 s and is back at the minimum at 0.5 s. Without loop, time
        // stops at period, where t is 0, so the object rests at minScale.
        float t = Mathf.PingPong(time * 2f / period, 1f);
        transform.localScale = baseScale * Mathf.Lerp(minScale, maxScale, t);
    }
}
