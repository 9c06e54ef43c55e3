/*
 * Player laser beam. reset leaves it shrunk to 0.1 scale, with its collider off and the muzzle
 * flash stopped. activateBullet restores full scale, enables the collider, plays the flash and
 * starts a countdown of timeEnabled seconds; Update calls reset when the countdown ends. explode
 * only plays particles at the hit point and knocks enemies back, without scheduling cleanUp, so
 * the beam is removed by the culling check or by playerHasDied.
 */
using UnityEngine;

public class BulletPlayerLaserBeam: Bullet
{
public float timeEnabled;
public float explosionPower;
public float explosionDamage;
public ParticleSystem muzzleFlash;
private bool bulletIsActive;
private float activatedTimeCounter;

public void activateBullet()
{
	// Calls made while the beam is already active are ignored and do not restart the countdown.
	if (bulletIsActive == false)
	{
		bullet.transform.localScale = Vector3.one;

		if (myCollider == null)
		{
			myCollider = GetComponent(typeof(Collider)) as Collider;

			if (myCollider == null)
			{
				myCollider = GetComponentInChildren(typeof(Collider)) as Collider;
			}
		}
		myCollider.enabled = true;

		muzzleFlash.Play();

		bulletIsActive = true;

		activatedTimeCounter = timeEnabled;
	}
}

public override void Update()
{
	base.Update();

	// With timeEnabled 0.5 at 60 frames per second, reset runs after about 30 frames.
	if (activatedTimeCounter > 0)
	{
		activatedTimeCounter -= Time.deltaTime;

		if (activatedTimeCounter <= 0)
		{
			// reset leaves activatedTimeCounter at or below zero, so the countdown does not repeat
			// until activateBullet runs again.
			reset();
		}
	}
}

public override void explode(GameObject hitObject)
{
	if (myCollider == null)
	{
		myCollider = GetComponent(typeof(Collider)) as Collider;
	}
	myHitObject = hitObject;
	myCollider.enabled = true;
	
	// hit particles
	if (explosionParticles != null && explosionParticles.Length > 0)
	{
		int index = UnityEngine.Random.Range(0, explosionParticles.Length);
		
		explosionParticles[index].transform.position = hitObject.transform.position;
		
		explosionParticles[index].gameObject.SetActive(true);
		var mainModule = explosionParticles[index].emission;
		mainModule.enabled = true;
		explosionParticles[index].Play();
	}
	
	EnemyInfoController.instance.knockbackAllActiveEnemies(transform.position, explosionPower, explosionDamage);
	SoundController.playSoundEvent(bulletHitSoundEvent);
}
	
public override void reset()
{
	base.reset();

	bullet.transform.localScale = new Vector3(0.1f, 0.1f, 1);

	myCollider.enabled = false;

	bulletIsActive = false;

	myHitObject = null;

	muzzleFlash.Stop();
}
	
	public override void playerHasDied()
	{
		reset();
		// reset runs at once to hide the beam, while deactivation through cleanUp is deferred by
		// Invoke.
		Invoke("cleanUp", 0);
	}
}
