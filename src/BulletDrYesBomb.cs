/*
 * Delayed area bomb. On firing, it places a pooled target reticle at targetPos. After timeToPrep
 * plus timeToLive seconds it spawns an explosion effect at the reticle, returns the reticle to the
 * pool and deactivates itself. Its collider stays off after reset, and explode keeps the visible
 * bullet shown.
 */
using System.Collections;
using UnityEngine;

public class BulletDrYesBomb: Bullet
{

public float timeToLive;
public float timeToPrep;
public Transform targetPos;

public GameObject[] explosionTemplates;


public override void bulletDidShoot()
{
	StartCoroutine(prepBullet());

	var target = ObjectFactory.instance.pooledObject(ObjectFactory.instance.targetRetical);
	// The reticle is detached from any parent, so it stays where it is placed.
	target.transform.parent = null;
	target.transform.position = targetPos.transform.position;
	targetReticalPoolBehaviour = target.GetComponent<MonoBehaviourThatPools>();

	// This timer runs on the reticle's own component and returns the reticle after 2.5 seconds,
	// whether or not the bomb has gone off.
	AnimationHelper.playAfterDelay(targetReticalPoolBehaviour, 2.5f, () =>
	{
		targetReticalPoolBehaviour.returnSelfToPool();
	});
}

IEnumerator prepBullet()
{
	yield return new WaitForSeconds(timeToPrep);
	// With timeToPrep 1 and timeToLive 2, the explosion happens 3 seconds after firing.
	StartCoroutine(bulletIsActive());
}

IEnumerator bulletIsActive()
{
	yield return new WaitForSeconds(timeToLive);
	
	explodeMe();
	
	targetReticalPoolBehaviour.returnSelfToPool();
	
	Invoke("cleanUp", 0);
	gameObject.SetActive(false);
}
MonoBehaviourThatPools targetReticalPoolBehaviour;

public void explodeMe()
{
	GameObject explodey;
	// With no templates the factory's default explosion is used; otherwise one template is picked
	// at random.
	if (explosionTemplates.Length == 0)
	{
		explodey = ObjectFactory.instance.pooledObject(ObjectFactory.instance.defaultExplosionTemplate);
	}
	else
	{
		int randomExplosion = UnityEngine.Random.Range(0, explosionTemplates.Length);
		explodey = ObjectFactory.instance.pooledObject(explosionTemplates[randomExplosion]);	
	}
	
	explodey.transform.parent = null;
	explodey.transform.position = targetReticalPoolBehaviour.transform.position;
	MonoBehaviourThatPools theSystem = explodey.GetComponent<MonoBehaviourThatPools>();
	
	// The explosion object is returned to the factory 5 seconds later.
	AnimationHelper.playAfterDelay(theSystem, 5, () =>
	{
		ObjectFactory.instance.returnPooledObject(theSystem.gameObject);
	});
	
	// startSystem is sent on the next frame, after the pooled object has been detached and moved.
	AnimationHelper.playOnNextFrame(this, () =>
	{
		explodey.SendMessage("startSystem", SendMessageOptions.DontRequireReceiver);	
	});
}

public override void explode(GameObject hitObject)
{
	// base.explode hides the bullet, so it is shown again here.
	base.explode(hitObject);
	if (bullet != null)
	{
		bullet.SetActive(true);
	}
}

public override void reset()
{
	base.reset();
	
	// base.reset enables the collider, so it is switched back off here.
	myCollider.enabled = false;
}
}
