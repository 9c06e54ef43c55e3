/*
 * Fires bulletCount shots over sprayTime while a coroutine sweeps the gun's yaw back and forth
 * across arcLengthDegrees, calling the base shootBullet once per step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SprayGun : AutoGun
{

    public int bulletCount = 5;
    public float arcLengthDegrees = 45;
    public float backAndForthCount = 2;
    public float sprayTime = 1;



    private int bulletCountdown = 5;

    private float burstInterval = 0.1f;
    private float angleInterval = 0.1f;

    public override void shootBullet()
    {
        burstInterval = sprayTime / bulletCount;
        // E.g. 5 bullets, 45 degrees, 2 sweeps and 1 second give a 0.2 second gap and an 18 degree
        // step.
        angleInterval = arcLengthDegrees * backAndForthCount / bulletCount;

        bulletCountdown = bulletCount;

        // Coroutines cannot start on an inactive object, so an inactive gun fires nothing.
        if(gameObject.activeInHierarchy)
            StartCoroutine(burst());
    }

    IEnumerator burst()
    {
        Vector3 oilers = Vector3.zero;
        
        // The sweep starts at one edge, half the arc below zero.
        oilers.y = arcLengthDegrees / -2;

        while (bulletCountdown > 0)
        {
            if (shootSound == PlaySFXEvent.SeaFoamChatter)
                NotificationServer.instance.postNotification("PlaySoundEffectNotification", this.shootSound);

            transform.localEulerAngles = oilers;
            base.shootBullet();
            bulletCountdown--;

            oilers.y += angleInterval;

            // Overshooting an edge reverses the direction and reflects back, e.g. with the values
            // above the yaws are -22.5, -4.5, 13.5, then 31.5 flips to 4.5, then -13.5.
            if (oilers.y > arcLengthDegrees / 2)
            {
                angleInterval *= -1;
                oilers.y = arcLengthDegrees / 2 + angleInterval;
            }

            if (oilers.y < arcLengthDegrees / -2)
            {
                angleInterval *= -1;
                oilers.y = arcLengthDegrees / -2 + angleInterval;
            }

            yield return new WaitForSeconds(burstInterval);
        }
    }

}
