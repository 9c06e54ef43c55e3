/*
 * Tow-truck bullet. On a hit it looks for enemies within 15 units. With none, it explodes at once
 * through asplode. Otherwise hook A grabs the first enemy and calls asplode when it is done, and
 * hook B grabs the second enemy, if there is one, with no callback. asplode hides the bullet,
 * plays particles and the boom sound, schedules cleanUp and knocks back all active enemies.
 */
using UnityEngine;

public class BulletTowTruck: Bullet
{
	public float explosionPower;
	public float explosionDamage;
	public float towRange = 15f;

	public TowHook towHookA;
	public TowHook towHookB;

	public SoundEventType boomSound;

	public override void reset()
	{
		base.reset();

		towHookA.reset();
		towHookB.reset();
	}

	void asplode()
	{
		if (bullet != null)
		{
			bullet.SetActive(false);
		}

		// explosion particles
		if (explosionParticles != null && explosionParticles.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, explosionParticles.Length);

			explosionParticles[index].gameObject.SetActive(true);
			var mainModule = explosionParticles[index].emission;
			mainModule.enabled = true;
			explosionParticles[index].Play();
		}

		SoundController.playSoundEvent(boomSound);
		Invoke("cleanUp", explostionTimeToLive);
		EnemyInfoController.instance.knockbackAllActiveEnemies(transform.position, explosionPower, explosionDamage);
	}

	public override void explode(GameObject hitObject)
	{
		SendMessage("bulletDidExplode", SendMessageOptions.DontRequireReceiver);
		isExploded = true;

		if (myCollider == null)
		{
			myCollider = GetComponent(typeof(Collider)) as Collider;
		}
		myCollider.enabled = true;

		var enemies = EnemyInfoController.instance.enemiesWithinRange(transform.position, 15f);

		if (enemies.Count == 0)
		{
			asplode();
		} else
		{
			// With three enemies in range, only the first two are hooked, and the explosion timing
			// follows hook A alone.
			if (enemies.Count > 0)
			{
				towHookA.grabAndPull(enemies[0], asplode);
			}

			if (enemies.Count > 1)
			{
				towHookB.grabAndPull(enemies[1], null);
			}
		}

		// The hit sound plays right away, while boomSound plays only when asplode runs.
		SoundController.playSoundEvent(bulletHitSoundEvent);
	}
}
