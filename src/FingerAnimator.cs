/*
 * Moves this object's local position along a per-axis sine wave read from a lookup table; speed
 * sets each axis's frequency and magnitude its amplitude, so magnitude.x of 2 keeps x within -2 to
 * 2.
 */
using Ellavex;
using UnityEngine;

public class FingerAnimator : MonoBehaviour
{
    float phase;
    public Vector3 speed = Vector3.one, magnitude = Vector3.one;
    SinCosLUT sinCosLUT = SinCosLUT.GetDefaultInstance();

    void Update()
    {
        phase += Time.deltaTime;
        var x = sinCosLUT.Sin(phase * speed.x) * magnitude.x;
        var y = sinCosLUT.Sin(phase * speed.y) * magnitude.y;
        var z = sinCosLUT.Sin(phase * speed.z) * magnitude.z;
        transform.localPosition = new Vector3(x, y, z);
    }
}
