/*
 * Initialises lazily, once, from Start or any public entry point: it caches the transform and
 * finds its EnemyController and whether a Bullet is attached. updatePosition runs either the flee
 * step or updateWhileAlive, then the cull check. Culling and arriving at the flee target both stop
 * further updates by clearing canUpdate, which restart sets again.
 */
using UnityEngine;

// Base of every mover: flies straight along `direction` unless a subclass overrides updateWhileAlive, culls its enemy or
// bullet outside the culling bounds, flees on request and starts its enemy's guns. Bullets drive their own mover; every
// other mover drives itself each frame.
public class Movement : MonoBehaviour
{
    public float speed = 5f;
    public Vector3 direction = Vector3.forward;
    public Vector3 position;
    public Transform myTransform;
    public bool canUpdate = true;
    public EnemyController myEnemy;
    public float fleeSpeed = 8f;

    bool initialized;
    bool drivenByOwner;
    bool fleeing;
    Vector3 fleeTarget;

    /// <summary>
    /// Public entry points can run before Start, so each one calls this; the guard keeps
    /// initializeMover from running twice.
    /// </summary>
    void ensureInitialized()
    {
        if (initialized) return;
        initialized = true;
        myTransform = transform;
        position = myTransform.position;
        if (myEnemy == null) myEnemy = GetComponent<EnemyController>();
        // Decided once at initialisation, so a Bullet added later doesn't stop Update from moving
        // this object.
        drivenByOwner = GetComponent<Bullet>() != null;
        initializeMover();
    }

    void Start()
    {
        ensureInitialized();
    }

    void Update()
    {
        if (drivenByOwner) return;
        // Nothing moves while the game is paused.
        if (GameController.instance != null && GameController.instance.gameIsPaused) return;
        updatePosition();
    }

    public virtual void initializeMover()
    {
    }

    public virtual void restart()
    {
        ensureInitialized();
        fleeing = false;
        canUpdate = true;
    }

    public void updatePosition()
    {
        ensureInitialized();
        if (!canUpdate) return;
        if (fleeing)
        {
            updateFlee();
        }
        else
        {
            updateWhileAlive();
        }
        // Checked again because the step may have stopped the mover, for example on reaching the
        // flee target.
        if (canUpdate) checkForCull();
    }

    public virtual void updateWhileAlive()
    {
        // Translate works in local space, so direction follows the object's rotation; the step is
        // scaled by game speed.
        myTransform.Translate(direction * speed * Time.deltaTime * gameSpeed());
    }

    public virtual void checkForCull()
    {
        position = myTransform.position;
        if (GameController.instance == null || GameController.instance.lowerCullingTransform == null) return;
        // Enemies hand culling to their controller. Other objects are culled only if they carry a
        // Bullet; anything else keeps moving.
        if (!GameController.positionIsOutsideCullingBounds(position, false, true)) return;

        if (myEnemy != null)
        {
            canUpdate = false;
            myEnemy.moverDidCull();
            return;
        }
        Bullet bullet = GetComponent<Bullet>();
        if (bullet != null)
        {
            canUpdate = false;
            bullet.cull();
        }
    }

    public virtual void flee()
    {
        ensureInitialized();
        fleeing = true;
        ZoneController zones = FindObjectOfType<ZoneController>();
        if (zones != null && zones.fleeZones != null && zones.fleeZones.Length > 0)
        {
            fleeTarget = zones.fleeTarget().position;
        }
        else
        {
            Vector3 away = myTransform.position;
            // Without flee zones, the mover heads 50 units further out along x on its current
            // side: x=-3 targets x=-53.
            away.x += away.x >= 0f ? 50f : -50f;
            fleeTarget = away;
        }
        // The target's y is set to the current height, so fleeing stays level.
        fleeTarget.y = myTransform.position.y;
    }

    void updateFlee()
    {
        Vector3 toTarget = fleeTarget - myTransform.position;
        // Skips rotating when almost on the target, since a zero vector gives LookRotation no
        // direction.
        if (toTarget.sqrMagnitude > 0.0001f)
        {
            myTransform.rotation = Quaternion.LookRotation(toTarget);
        }
        myTransform.position = Vector3.MoveTowards(myTransform.position, fleeTarget, fleeSpeed * Time.deltaTime * gameSpeed());
        // Coming within 0.1 units of the target (0.01 squared) ends the flee.
        if ((fleeTarget - myTransform.position).sqrMagnitude < 0.01f)
        {
            canUpdate = false;
            if (myEnemy != null) myEnemy.moverDidCull();
            else gameObject.SetActive(false);
        }
    }

    public virtual void startEnemyGuns(float bulletSpeed)
    {
        if (myEnemy != null) myEnemy.turnOnGuns(bulletSpeed);
    }

    public void setSpeed(float newSpeed)
    {
        speed = newSpeed;
    }

    static float gameSpeed()
    {
        // Without a GameController the speed factor is 1.
        return GameController.instance != null ? GameController.instance.GetGamePlaySpeed() : 1f;
    }
}
