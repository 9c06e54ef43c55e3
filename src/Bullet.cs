/*
 * Base behaviour for pooled projectiles. A bullet is taken from a pool, aimed with setDirection
 * and reset, then moved each frame by its Movement component until explode or the culling check
 * stops it. explode hides the visible bullet, plays one particle system chosen at random and
 * schedules cleanUp after explostionTimeToLive seconds. cleanUp sets needsCull and deactivates the
 * object. Subclasses override reset, explode, bulletDidShoot, Update and playerHasDied to change
 * timing and effects.
 */
using UnityEngine;

////////////////////////////////////////////////////
// BASE CLASS for all Bullets and weapons projectiles
// messages sent to:
//     bulletDidExplode()
//          sent just after reaching an enemy or impassable terrain
////////////////////////////////////////////////////
public class Bullet: MonoBehaviourThatPools
{
public SoundEventType bulletHitSoundEvent;
protected float explostionTimeToLive = 2;
public float damage = 1;
/// <summary>
/// isExploded stops Update from moving the bullet and makes BulletDestructor ignore it.
/// </summary>
public bool isExploded;
public bool needsCull;
public GameObject bullet;              // set in inspector
private Movement mover;
public ParticleSystem[] explosionParticles;	// set in inspector
public bool billboardSprite;
public string firedBy = string.Empty;

private BulletDestructor destructor;
public GameObject myHitObject;
protected Collider myCollider;

private ModelSwapAnimation swapper;

public Transform originalGunTransform;

private Vector3 oilers;

private bool sliceTime;

// virtual
public virtual void bulletDidShoot()
{
}

void Awake()
{
	destructor = GetComponent<BulletDestructor>();
}

void Start()
{
	// playerHasDied does nothing here; subclasses override it to react to the player's death.
	NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", playerHasDied);
	reset();
}

public virtual void reset()
{
	// resetExplosionParticles loops over explosionParticles directly, so the inspector array must
	// be assigned, even if it is empty.
	resetExplosionParticles();
    
	if (mover == null)
	{
		mover = GetComponent(typeof(Movement)) as Movement;
	}
    
	if (bullet != null)
	{
		bullet.SetActive(true);
	}
    
	isExploded = false;
	needsCull = false;
	
	var position = bullet.transform.localPosition;
	position.z = -0.1f;
	bullet.transform.localPosition = position;
	mover.restart();
	
	if (destructor != null)
	{
		destructor.reset();
	}
	
	if (myCollider == null)
	{
		// The collider is looked up once, first on this object and then in its children, and is
		// cached for reuse.
		myCollider = GetComponent(typeof(Collider)) as Collider;

		if (myCollider == null)
		{
			myCollider = GetComponentInChildren(typeof(Collider)) as Collider;
		}
	}
	// The collider is re-enabled on every reuse because subclasses and BulletDestructor switch it
	// off.
	myCollider.enabled = true;

	swapper = GetComponent<ModelSwapAnimation>();
	if (swapper != null)
	{
		swapper.startAnimation();
	}
}

public void setBulletSpeed(float speed)
{
	if (mover == null)
	{
		mover = GetComponent(typeof(Movement)) as Movement;
	}
	mover.setSpeed(speed);    
}

public virtual void explode(GameObject hitObject)
{
	// The message is sent before isExploded is set, so receivers still see the bullet as
	// unexploded.
	SendMessage("bulletDidExplode", SendMessageOptions.DontRequireReceiver);
	isExploded = true;

	if (myCollider == null)
	{
		myCollider = GetComponent(typeof(Collider)) as Collider;
	}
	// The collider stays enabled after the explosion; further hits are filtered by isExploded
	// instead.
	myCollider.enabled = true;

	if (bullet != null)
	{
		bullet.SetActive(false);
	}

	// hit particles
	if (explosionParticles != null && explosionParticles.Length > 0)
	{
		// The integer Random.Range excludes its upper bound, so with three systems the index is 0,
		// 1 or 2.
		int index = UnityEngine.Random.Range(0, explosionParticles.Length);
        
		explosionParticles[index].gameObject.SetActive(true);
		var mainModule = explosionParticles[index].emission;
		mainModule.enabled = true;
		explosionParticles[index].Play();
	}

	// Deactivation is delayed by explostionTimeToLive (2 seconds by default) so the hit particles
	// can play out before the object is disabled.
	Invoke("cleanUp", explostionTimeToLive);
	
	SoundController.playSoundEvent(bulletHitSoundEvent);
}

void resetExplosionParticles()
{
	for (int i = 0; i < explosionParticles.Length; i++)
	{
		explosionParticles[i].Stop();
		explosionParticles[i].gameObject.SetActive(false);
	}
}

public void cull()
{
	cleanUp();
}

void cleanUp()
{
	needsCull = true;
	gameObject.SetActive(false);
}

public void setDirection(Transform gunTransform)
{
	originalGunTransform = gunTransform;
	transform.rotation = gunTransform.rotation;
	transform.position = gunTransform.position;
}

public virtual void Update()
{
	if (!isExploded)
	{
		mover.updatePosition();
		var myPos = mover.position;
		// sliceTime flips every frame, so the culling-bounds check runs only on every other frame.
		if (sliceTime && GameController.positionIsOutsideCullingBounds(myPos, true, true))
		{
			cleanUp();
		}
        
		sliceTime = !sliceTime;
        
		// The z rotation is zeroed every frame, keeping only the x and y euler angles.
		oilers = transform.eulerAngles;
		oilers.z = 0;
		transform.eulerAngles = oilers;
	}

}

public virtual void playerHasDied()
{
	
}



}
