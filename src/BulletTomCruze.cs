/*
 * Bomb-style bullet whose explode follows the same steps as BulletBomb: it sends the message, sets
 * the exploded flag, hides the bullet, plays random particles, schedules a delayed cleanup and
 * knocks back all active enemies. On every reuse it also resets headScalar, so that field must be
 * assigned.
 */
using UnityEngine;


public class BulletTomCruze: Bullet
{
	public float explosionPower;
	public float explosionDamage;
	public BBPulsate headScalar;

	public override void explode(GameObject hitObject)
	{
		SendMessage("bulletDidExplode", SendMessageOptions.DontRequireReceiver);
		isExploded = true;

		if (myCollider == null)
		{
			myCollider = GetComponent(typeof(Collider)) as Collider;
		}
		myCollider.enabled = true;

		if (bullet != null)
		{
			bullet.SetActive(false);
		}

		// hit particles
		if (explosionParticles != null && explosionParticles.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, explosionParticles.Length);

			explosionParticles[index].gameObject.SetActive(true);
			var mainModule = explosionParticles[index].emission;
			mainModule.enabled = true;
			explosionParticles[index].Play();
		}

		Invoke("cleanUp", explostionTimeToLive);

		// The knockback is centred on the bullet's position at the moment of the hit.
		EnemyInfoController.instance.knockbackAllActiveEnemies(transform.position, explosionPower, explosionDamage);
		SoundController.playSoundEvent(bulletHitSoundEvent);
	}

	public override void reset()
	{
		base.reset();
		headScalar.reset();
	}
}
