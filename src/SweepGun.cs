/*
 * Fires each shot as a burst that sweeps its aim from one target transform to the other, and
 * reverses direction after every burst. shootBullet sets the endpoints and timing, then the burst
 * coroutine aims, fires through shootTheBullet and waits before the next bullet. Sound comes
 * either per bullet as a posted notification or by chance via handleSoundEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SweepGun : AutoGun
{
	public Transform leftTargetTransform;
	public Transform rightTargetTransform;
	public int soundPlayChance;
	public int bulletCount = 5;
	public float sweepTime = 1f;
	bool leftToRight = true;
	int bulletCountdown = 5;
	float burstInterval = 0.1f;
	Vector3 targetPos;
	Vector3 startPos;
	Vector3 endPos;
	float endTime;
	
	public override void shootBullet()
	{
		if(leftToRight)
		{
			startPos = leftTargetTransform.position;
			endPos = rightTargetTransform.position;
		}
		if(!leftToRight)
		{
			startPos = rightTargetTransform.position;
			endPos = leftTargetTransform.position;
		}
		// Spreads the bullets evenly over the sweep: sweepTime 1 and bulletCount 5 give 0.2
		// seconds between shots.
		burstInterval = sweepTime/bulletCount;
		bulletCountdown = bulletCount;
		endTime = Time.time + sweepTime;
		StartCoroutine(burst());
	}
	
	IEnumerator burst()
	{
		while(bulletCountdown >0)
		{
			if(shootSound == SoundEventType.genericShoot)
			{
				NotificationServer.instance.postNotification("PlaySoundEffectNotification",shootSound); // this is a special sound, it stories up and plays them all at once
			}
			if(Time.time < endTime)
			{
				// The fraction is the elapsed share of sweepTime; once endTime has passed, the
				// last aim point is reused.
				targetPos = Vector3.Lerp(startPos,endPos,(1 -  (endTime - Time.time) / sweepTime));
			}
			transform.LookAt(targetPos);
			shootTheBullet();
			bulletCountdown--;
			yield return new WaitForSeconds(burstInterval);
		}
		leftToRight = !leftToRight;
	}
	
	public void shootTheBullet()
	{
		if(bulletSpeed <0.01f)
		{
			return;
		}
		BulletController.shootBullet(bulletPrefab,transform,bulletDamage,bulletSpeed,enemyID);
		handleSoundEvent();
	}
	
	public override void handleSoundEvent()
	{
		// Integer Random.Range excludes its upper bound, so soundPlayChance 4 plays on one shot in
		// four; genericShoot is skipped because burst already posts it.
		if(shootSound == SoundEventType.genericShoot || Random.Range(0,soundPlayChance) !=  0)
		{
			return;
		}
		if(shootSound == SoundEventType.enemyCustomShootSound)
		{
			SoundController.instance.playEnemyShootEvent(enemyID);
		}
		else
		{
			SoundController.playSoundEvent(shootSound);
		}
	}
}
