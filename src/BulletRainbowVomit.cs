/*
 * Rainbow stream bullet. On firing, it flattens the visible bullet along z and disables its
 * collider. After timeToPrep seconds it grows toward full scale over scaleLerpTime, then enables
 * the collider, lives for timeToLive seconds and deactivates itself.
 */
using System.Collections;
using UnityEngine;

public class BulletRainbowVomit: Bullet
{
public float timeToLive;
public float timeToPrep;
public float scaleLerpTime = 0.05f;


public override void bulletDidShoot()
{
	bullet.transform.localScale = new Vector3(1, 1, 0.01f);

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
	// The growth window starts once the prep delay has ended.
	var endTime = Time.time + scaleLerpTime;

	while (Time.time < endTime)
	{
		// The lerp factor is 1 minus remaining time over scaleLerpTime; with 0.05 total and 0.02
		// left it is 0.6, giving z = 0.1 + 0.6 × 0.9 = 0.64.
		var scale = Vector3.Lerp(
			new Vector3(1, 1, 0.1f),
			Vector3.one,
			1 - (endTime - Time.time) / scaleLerpTime);

		bullet.transform.localScale = scale;

		yield return null;
	}

	// The collider is turned on only after the growth loop, so the flattened stream does not hit
	// anything.
	myCollider.enabled = true;

	yield return new WaitForSeconds(timeToLive);

	Invoke("cleanUp", 0);
	gameObject.SetActive(false);
}

public override void explode(GameObject hitObject)
{
	base.explode(hitObject);
	if (bullet != null)
	{
		// base.explode hides the bullet, so it is shown again here.
		bullet.SetActive(true);
	}
}

public override void reset()
{
	base.reset();
	
	// base.reset enables the collider, so it is switched back off until the prep and growth
	// finish.
	myCollider.enabled = false;
}
}
