/*
 * Pooled bullet spawner reached through a lazily found singleton. shootBullet takes a pooled copy
 * matching the template and records the shooter's ID. spawnBullet then activates and aims the
 * bullet, resets it, sets its damage and speed, parents it under this object and calls
 * bulletDidShoot. A coroutine returns inactive bullets to the pool every 0.2 seconds, and the
 * clear notification returns all of them at once.
 */
using System.Collections;
using UnityEngine;

public class BulletController: MonoBehaviour
{
private MonoBehaviourObjectPool objectPool = new MonoBehaviourObjectPool();

public static BulletController instance
{
	get
	{
		if (sharedInstance == null)
		{
			// FindObjectOfType is called only while no instance is cached; if none exists, an
			// error is logged and null is returned.
			sharedInstance = FindObjectOfType(typeof(BulletController)) as BulletController;

			if (sharedInstance == null)
			{
				MDebug.LogError("Could not locate a BulletController object. You have to have exactly one BulletController in the scene.");
				return null;
			}
			
		}
		return sharedInstance;
	}
}

void Start()
{
	NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", gameClearNotification);
	StartCoroutine(cleanPool());
}

void gameClearNotification(object note)
{
	objectPool.returnAllObjects();
}

public static GameObject pooledBullet(GameObject template)
{
	return instance.objectPool.nextObjectThatMatches(template);
}

public static void shootBullet(Bullet template, Transform gunTransform, float bulletDamage, float bulletSpeed, string firedByID)
{
	// Shots requested while the game is paused are dropped.
	if (GameController.instance.gameIsPaused)
	{
		return;
	}
    
    // Unity's bool conversion treats a destroyed template as false, as well as null.
    if (!template)
    {
        return;
    }
	GameObject bulletObject = pooledBullet(template.gameObject);
	var theBullet = bulletObject.GetComponent(typeof(Bullet)) as Bullet;
	theBullet.firedBy = firedByID;
	instance.spawnBullet(theBullet, gunTransform, bulletDamage, bulletSpeed);
}

public void spawnBullet(Bullet theBullet, Transform gunTransform, float bulletDamage, float bulletSpeed)
{
	theBullet.gameObject.SetActive(true);
	
	theBullet.setDirection(gunTransform);
	
	theBullet.reset();
	
	theBullet.damage = bulletDamage;
	
	// A speed of zero or less keeps the bullet's current Movement speed.
	if (bulletSpeed > 0)
	{
		theBullet.setBulletSpeed(bulletSpeed);
	}
    
	theBullet.gameObject.transform.parent = transform;
	
	// bulletDidShoot runs last, so subclass start-up code sees the final position, damage and
	// speed.
	theBullet.bulletDidShoot();
}

IEnumerator cleanPool()
{
// This loop runs for as long as the component lives.
for(;;)
{
	objectPool.returnInactiveObjects();
    
	yield return new WaitForSeconds(0.2f);
}
}

private static BulletController sharedInstance;
}
