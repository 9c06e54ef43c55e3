/*
 * activateShooting does not start continuous fire. It starts one fan coroutine of missileCount
 * shots, turning the gun about y in even steps from -fanDegrees/2 to +fanDegrees/2. When the fan
 * ends, the rotation and the count are reset.
 */
using System.Collections;
using UnityEngine;

// The finger-up gun: fires the charged number of missiles in a fan, one every missileInterval seconds.
public class SaturnMissiles : PlayerGun
{
    public int missileCount;
    public int minMissilesForMaxVaccuum = 6;
    public float fanDegrees = 60f;
    public float missileInterval = 0.05f;

    public override void restart()
    {
        base.restart();
        // Cancels a fan in progress and points the gun straight again.
        StopAllCoroutines();
        transform.localEulerAngles = Vector3.zero;
    }

    public override void activateShooting(bool shouldShoot)
    {
        // Keeps the base Update from firing on its own.
        isShooting = false;
        // A coroutine cannot start on an inactive object, so the charge is kept.
        if (!shouldShoot || missileCount <= 0 || !gameObject.activeInHierarchy) return;
        StartCoroutine(fireFan(missileCount));
    }

    IEnumerator fireFan(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Five missiles over 60° give angles -30, -15, 0, 15 and 30; a single missile gets t
            // 0.5, straight ahead.
            float t = count == 1 ? 0.5f : (float)i / (count - 1);
            transform.localEulerAngles = new Vector3(0f, Mathf.Lerp(-fanDegrees / 2f, fanDegrees / 2f, t), 0f);
            fire();
            yield return new WaitForSeconds(missileInterval);
        }
        transform.localEulerAngles = Vector3.zero;
        missileCount = 0;
    }
}
