/*
 * UFO laser. It stays thin with its collider off until timeToPrep passes, then goes to full scale,
 * enables its collider and plays its particle system. If maintainAim is set, after one frame it
 * fixes a point straight ahead at the player's current distance and turns toward that point every
 * frame. When timeToLive expires, it deactivates itself.
 */
using System.Collections;
using UnityEngine;
using Ellavex;

public class BulletUfoLaser: Bullet
{
public float timeToLive;
public float timeToPrep;
public bool maintainAim;
internal Vector3? focusPoint;
public ParticleSystem myParticleSystem;


public override void bulletDidShoot()
{
	bullet.transform.localScale = new Vector3(0.1f, 0.1f, 1);

	if (myCollider == null)
	{
		myCollider = GetComponent(typeof(Collider)) as Collider;

		if (myCollider == null)
		{
			myCollider = GetComponentInChildren(typeof(Collider)) as Collider;
		}
	}
	myCollider.enabled = false;

	StartCoroutine(prepBullet());
}

IEnumerator prepBullet()
{
	yield return new WaitForSeconds(timeToPrep);
	StartCoroutine(bulletIsActive());
}

IEnumerator bulletIsActive()
{
	bullet.transform.localScale = Vector3.one;

	myCollider.enabled = true;

	if (myParticleSystem != null)
	{
		myParticleSystem.Play();
	}

	// The lifetime is measured from activation, before the frame waits that follow.
	var timeToDie = Time.time + timeToLive;
	yield return null;
	// The point is cleared on each activation, so one left from an earlier use is not reused.
	focusPoint = null;
	if (maintainAim)
	{
		var target = GameController.instance.player.transform;
		if (target)
		{
			var distance = (target.position - transform.position).magnitude;
			// If the player is 10 units away, the point lies 10 units along the current forward
			// direction; the beam keeps facing that fixed spot while the player moves.
			focusPoint = transform.position + transform.forward * distance;
			focusPoint.Value.DrawCross(1, Color.white, 3);
		}
	}
	yield return null;

	while (Time.time < timeToDie)
	{
		if (focusPoint != null)
		{
			transform.LookAt(focusPoint.Value);
		}
		yield return null;
	}

	Invoke("cleanUp", 0);
	gameObject.SetActive(false);
}

public override void explode(GameObject hitObject)
{
	base.explode(hitObject);
	if (bullet != null)
	{
		bullet.SetActive(true);
	}
}

public override void reset()
{
	base.reset();
	
	// base.reset enables the collider, so it is switched back off until the prep delay ends.
	myCollider.enabled = false;
}
}
