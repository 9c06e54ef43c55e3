/*
 * Pirate bomb explosion that skips the bulletDidExplode message, leaves isExploded false and keeps
 * the visible bullet shown. It still plays random particles, knocks back all active enemies and
 * schedules cleanUp.
 */
using UnityEngine;

public class BulletBombPirate: Bullet
{
public float explosionPower;
public float explosionDamage;

public override void explode(GameObject hitObject)
{
	if (myCollider == null)
	{
		myCollider = GetComponent(typeof(Collider)) as Collider;
	}
	myCollider.enabled = true;
	
	// hit particles
	if (explosionParticles != null && explosionParticles.Length > 0)
	{
		int index = UnityEngine.Random.Range(0, explosionParticles.Length);
		
		explosionParticles[index].gameObject.SetActive(true);
		var mainModule = explosionParticles[index].emission;
		mainModule.enabled = true;
		explosionParticles[index].Play();
	}
	
	// With isExploded still false, Update keeps moving the bullet until cleanUp deactivates it.
	Invoke("cleanUp", explostionTimeToLive);
	
	EnemyInfoController.instance.knockbackAllActiveEnemies(transform.position, explosionPower, explosionDamage);
	SoundController.playSoundEvent(bulletHitSoundEvent);
}
}
