/*
 * Burst weapon that, on each trigger, fires bulletCount shots through AutoGun's shootBullet,
 * spaced burstInterval seconds apart in a coroutine.
 */
using System.Collections;
using UnityEngine;

public class BurstGun: AutoGun
{

public int bulletCount = 5;
public float burstInterval = 0.1f;

int bulletCountdown = 5;

public override void shootBullet()
{
	// The interval is clamped to at least 0.1 seconds.
	if (burstInterval < 0.1)
	{
		burstInterval = 0.1f;
	}
	bulletCountdown = bulletCount;

	StartCoroutine(burst());
}

IEnumerator burst()
{
	while (bulletCountdown > 0)
	{
		base.shootBullet();
        
		bulletCountdown--;
        
		// With 5 shots at 0.1 seconds, shots fire at 0, 0.1, 0.2, 0.3 and 0.4 seconds.
		yield return new WaitForSeconds(burstInterval);
	} 
}
}
