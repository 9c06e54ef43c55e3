/*
 * One enemy's life cycle from pool spawn to retirement. spawn resets health, colliders, geometry
 * and guns, then registers the enemy with EnemyInfoController. Player bullets call takeDamage,
 * which goes through the Health component when one is present and otherwise reduces the local
 * health. A kill runs makeYourPeace, and leaving the course runs moverDidCull. Both set killed,
 * unregister the enemy, stop the guns and hand the object back to the pool. killed is the guard
 * every entry point checks, so each death path runs at most once per spawn.
 */
using System.Collections.Generic;
using UnityEngine;

// One enemy of a wave: takes damage from the player's bullets (through its Health when it has one), dies or is
// culled, and tells the game: EnemyWasSpawned/DidDie/WasCulled/WasDestroyed notifications (itself as payload),
// EnemyWithIDDied (its ID), the enemyDidDie/enemyDidCull messages to its own object, and the boss notifications.
public class EnemyController : MonoBehaviour
{
    public string enemyID = string.Empty;
    public List<string> tags = new List<string>();
    public bool isBoss;
    /// <summary>
    /// Reset into health on every spawn. When a Health component exists, both values are replaced
    /// by that component's values.
    /// </summary>
    public float maxHealth = 1f;
    public float health = 1f;
    public int scoreValue = 10;
    public float bulletSpeed = 6f;
    public float crashDamage = 1f;
    /// <summary>
    /// Set by makeYourPeace or moverDidCull and cleared by spawn. Damage, targeting and
    /// repositioning all stop while it is set.
    /// </summary>
    public bool killed;
    public GameObject geometry;
    public ParticleSystem deathParticles;
    public SoundEventType deathSound = SoundEventType.explosion;
    /// <summary>
    /// Seconds between death and retire, leaving time for the death particles.
    /// </summary>
    public float removeDelay = 1f;

    Movement mover;
    Health healthComponent;
    AutoGun[] guns = new AutoGun[0];
    /// <summary>
    /// Ensures the player-death observer is added only once, however many times the pooled enemy
    /// respawns.
    /// </summary>
    bool observing;
    /// <summary>
    /// Becomes true once components are cached, so spawn can run correctly even before Awake.
    /// </summary>
    bool ready;

    void Awake()
    {
        cacheComponents();
    }

    void cacheComponents()
    {
        ready = true;
        mover = GetComponent<Movement>();
        healthComponent = GetComponent<Health>();
        guns = GetComponentsInChildren<AutoGun>(true);
    }

    void OnDestroy()
    {
        // Reports only enemies that were set up and are leaving while alive. A killed enemy has
        // already posted its death notifications.
        if (ready && !killed) NotificationServer.instance.postNotification("EnemyWasDestroyedNotification", this);
    }

    public void spawn()
    {
        if (!ready) cacheComponents();
        // Cancels a retire still pending from the previous life, so a quick respawn is not
        // deactivated by it.
        CancelInvoke();
        killed = false;
        health = maxHealth;
        if (healthComponent != null)
        {
            // The Health component's restarted values override maxHealth and health.
            healthComponent.restart();
            maxHealth = healthComponent.maxHealth;
            health = healthComponent.health;
        }
        if (geometry != null) geometry.SetActive(true);
        // Re-enables the colliders that makeYourPeace turned off, including those on inactive
        // children.
        foreach (Collider c in GetComponentsInChildren<Collider>(true)) c.enabled = true;
        for (int i = 0; i < guns.Length; i++) guns[i].enemyID = enemyID;
        if (!observing)
        {
            observing = true;
            NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", playerDidDie);
        }

        EnemyInfoController.instance.registerEnemy(this);
        if (mover != null)
        {
            mover.myEnemy = this;
            mover.restart();
        }
        NotificationServer.instance.postNotification("EnemyWasSpawnedNotification", this);
        // The boss bar starts full at 1.
        if (isBoss) NotificationServer.instance.postNotification("BossHealthDidUpdateNotification", 1f);
        // A mover decides when the guns start. Without one, they start immediately.
        if (mover != null) mover.startEnemyGuns(bulletSpeed);
        else turnOnGuns(bulletSpeed);
    }

    public bool canBeTargeted()
    {
        return !killed && gameObject.activeInHierarchy && GameController.positionIsInFiringRange(transform.position);
    }

    public void setOffcoursePosition(Vector3 newPosition)
    {
        if (killed) return;
        transform.position = newPosition;
    }

    public void turnOnGuns(float speed)
    {
        if (killed) return;
        for (int i = 0; i < guns.Length; i++)
        {
            // A speed of 0 or less keeps each gun's own bullet speed.
            if (speed > 0f) guns[i].bulletSpeed = speed;
            guns[i].startShooting();
        }
    }

    public void deactivateGuns()
    {
        for (int i = 0; i < guns.Length; i++)
        {
            if (guns[i] != null) guns[i].stopShooting();
        }
    }

    public void takeDamage(float damage)
    {
        // Zero or negative damage, and hits after death, are ignored.
        if (killed || damage <= 0f) return;
        if (healthComponent != null)
        {
            healthComponent.takeHit(damage);
            // Health is read back only if the enemy is still alive; makeYourPeace sets it to 0.
            if (!killed) health = healthComponent.health;
        }
        else
        {
            health -= damage;
            if (health <= 0f) makeYourPeace();
        }
        if (isBoss && !killed)
        {
            // Sends the remaining health fraction, clamped to 0..1. With health 3 and maxHealth 10
            // it posts 0.3. A maxHealth of 0 divides by 0.001 instead.
            NotificationServer.instance.postNotification("BossHealthDidUpdateNotification", Mathf.Clamp01(health / Mathf.Max(0.001f, maxHealth)));
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (killed) return;
        Bullet bullet = other.GetComponentInParent<Bullet>();
        if (bullet == null || bullet.isExploded || !isPlayerBullet(bullet)) return;
        // The damage is read before explode, so the hit still counts if exploding changes the
        // bullet.
        float damage = bullet.damage;
        bullet.explode(gameObject);
        takeDamage(damage);
    }

    public static bool isPlayerBullet(Bullet bullet)
    {
        // A bullet with an empty firedBy is treated as the player's.
        return string.IsNullOrEmpty(bullet.firedBy) || bullet.firedBy == PlayerGun.playerFiredByID;
    }

    public void makeYourPeace()
    {
        if (killed) return;
        killed = true;
        health = 0f;
        deactivateGuns();
        EnemyInfoController.instance.totalEnemyKilledCount++;
        EnemyInfoController.instance.unregisterEnemy(this);
        if (mover != null) mover.canUpdate = false;
        foreach (Collider c in GetComponentsInChildren<Collider>()) c.enabled = false;
        if (geometry != null) geometry.SetActive(false);
        if (deathParticles != null)
        {
            deathParticles.gameObject.SetActive(true);
            deathParticles.Play();
        }
        // The kill count and unregistering come before the notifications, so observers already see
        // the updated state.
        SoundController.playSoundEvent(deathSound);

        SendMessage("enemyDidDie", SendMessageOptions.DontRequireReceiver);
        NotificationServer.instance.postNotification("EnemyDidDieNotification", this);
        NotificationServer.instance.postNotification("EnemyWithIDDiedNotification", enemyID);
        if (isBoss)
        {
            NotificationServer.instance.postNotification("BossHealthDidUpdateNotification", 0f);
            NotificationServer.instance.postNotification("BossDidDieNotification", this);
            NotificationServer.instance.postNotification("BossWasKilled", this);
        }
        // The object returns to the pool only after removeDelay. spawn cancels this invoke on
        // reuse.
        Invoke("retire", removeDelay);
    }

    public void moverDidCull()
    {
        // A cull is not a kill: it adds nothing to the kill count, shows no particles, plays no
        // sound and retires at once.
        if (killed) return;
        killed = true;
        deactivateGuns();
        EnemyInfoController.instance.unregisterEnemy(this);
        SendMessage("enemyDidCull", SendMessageOptions.DontRequireReceiver);
        NotificationServer.instance.postNotification("EnemyWasCulledNotification", this);
        retire();
    }

    void enteredMovementZone()
    {
        if (isBoss) NotificationServer.instance.postNotification("BossHealthDidUpdateNotification", Mathf.Clamp01(health / Mathf.Max(0.001f, maxHealth)));
    }

    void playerDidDie()
    {
        // Inactive pooled enemies and dead enemies ignore the player's death. The others stop
        // shooting and let the mover flee.
        if (killed || !gameObject.activeInHierarchy) return;
        deactivateGuns();
        if (mover != null) mover.flee();
    }

    void retire()
    {
        if (deathParticles != null) deathParticles.Stop();
        // Hands the object back to the pool when one exists. Otherwise it is only deactivated.
        if (ObjectFactory.instance != null) ObjectFactory.instance.returnPooledObject(gameObject);
        else gameObject.SetActive(false);
    }
}
