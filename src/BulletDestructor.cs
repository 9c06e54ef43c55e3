/*
 * Gives a bullet hit points against other bullets. Each unexploded bullet that enters its trigger
 * is exploded and costs one point. When the points run out, the bullet on this object explodes as
 * well and its collider is switched off. reset restores the points and the collider for reuse.
 */
using UnityEngine;

public class BulletDestructor : MonoBehaviour 
{
public int hitPoints = 1;

private Bullet myBullet;
private int currentHP;
private Collider	theCollider;
public void Start()
{
	currentHP = hitPoints;
}

public void OnTriggerEnter(Collider other)
{
	var otherBullet = other.GetComponent<Bullet>();
	if (otherBullet == null)
	{
		return;
	}
		    
	// Bullets that have already exploded pass through without costing a point.
	if (otherBullet.isExploded)
	{
		return;
	}
		    
	currentHP--;
		    
	otherBullet.explode(gameObject);
		    
	// With hitPoints 3, the first two hits only explode the incoming bullets, and the third also
	// explodes this one.
	if (currentHP > 0)
	{
		return;
	}

	if (myBullet == null)
	{
		myBullet = GetComponent<Bullet>();
	}
	myBullet.explode(otherBullet.gameObject);

	if (theCollider == null)
	{
		theCollider = GetComponent(typeof(Collider)) as Collider;
	}
	theCollider.enabled = false;
}

public void reset()
{
	currentHP = hitPoints;
	
	if (theCollider == null)
	{
		theCollider = GetComponent(typeof(Collider)) as Collider;
	}
	theCollider.enabled = true;
}

}
