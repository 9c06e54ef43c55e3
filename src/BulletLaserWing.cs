/*
 * Laser projectile whose explode plays a random particle system at the hit object's position and
 * knocks back all active enemies. It does not mark itself exploded or hide the bullet, so it keeps
 * moving through targets until cleanUp runs explostionTimeToLive seconds after a hit. myHitObject
 * holds the last object hit and is cleared on reset.
 */
using UnityEngine;


public class BulletLaserWing: Bullet
{
	public float explosionPower;
	public float explosionDamage;
	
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
			
			// The particles are moved to the struck object rather than left at the laser's
			// position.
			explosionParticles[index].transform.position = hitObject.transform.position;

			explosionParticles[index].gameObject.SetActive(true);
			var mainModule = explosionParticles[index].emission;
			mainModule.enabled = true;
			explosionParticles[index].Play();
		}
		
		// Each hit schedules another cleanUp; the first one to fire deactivates the bullet.
		Invoke("cleanUp", explostionTimeToLive);
		
		EnemyInfoController.instance.knockbackAllActiveEnemies(transform.position, explosionPower, explosionDamage);
		SoundController.playSoundEvent(bulletHitSoundEvent);
	}

	public override void reset()
	{
		base.reset();

		myHitObject = null;
	}
}
