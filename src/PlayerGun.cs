/*
 * Fires the gun's bullet prefab through BulletController, tagged with the player's fired-by ID. It
 * shoots from every non-null muzzle, or from the gun's own transform when none are set. It fires
 * in two ways: shootSequenceBullet fires one volley on demand, and Update fires on its own while
 * isShooting is set, paced by the countdown selfFireTimer. activateShooting and restart reset that
 * timer, so the first self-fired volley comes on the next frame.
 */
using UnityEngine;

// One of the player's guns (a prefab GunBattery instantiates): fires its bullet from each muzzle when the battery's
// firing sequence reaches it, or by itself while shooting is activated.
public class PlayerGun : MonoBehaviour
{
    public enum GunSoundType
    {
        none,
        machineGun,
        laser,
        missile,
        special
    }

    /// <summary>
    /// Tag passed with every bullet this gun fires.
    /// </summary>
    public const string playerFiredByID = "player";

    public Bullet bulletPrefab;
    public Transform[] muzzles;
    public bool customDamage;
    public float bulletDamage = 1f;
    public float bulletSpeed;
    public int gunLevel;
    public bool isMainGun = true;
    public float bulletsPerSecond = 6f;
    [SerializeField] GunSoundType gunSoundType = GunSoundType.machineGun;

    protected bool isShooting;
    float selfFireTimer;

    public GunSoundType GunType { get { return gunSoundType; } }

    public virtual void restart()
    {
        selfFireTimer = 0f;
    }

    public virtual void stop()
    {
        isShooting = false;
    }

    public virtual void activateShooting(bool shouldShoot)
    {
        isShooting = shouldShoot;
        // A zero timer goes negative on the next Update, so self fire starts at once.
        selfFireTimer = 0f;
    }

    public void shootSequenceBullet(float sequenceBulletsPerSecond)
    {
        fire();
    }

    protected void fire()
    {
        if (muzzles == null || muzzles.Length == 0)
        {
            // With no muzzles the bullet leaves from the gun itself.
            BulletController.shootBullet(bulletPrefab, transform, bulletDamage, bulletSpeed, playerFiredByID);
            return;
        }
        for (int i = 0; i < muzzles.Length; i++)
        {
            if (muzzles[i] != null) BulletController.shootBullet(bulletPrefab, muzzles[i], bulletDamage, bulletSpeed, playerFiredByID);
        }
    }

    protected virtual void Update()
    {
        // A rate of zero or below turns self fire off, which also keeps the division below from
        // dividing by zero.
        if (!isShooting || bulletsPerSecond <= 0f) return;
        selfFireTimer -= Time.deltaTime;
        if (selfFireTimer > 0f) return;
        // Adding the period instead of setting it keeps the average rate when a frame overshoots.
        // At 6 per second the period is about 0.167 s, so a timer at -0.02 becomes about 0.147.
        selfFireTimer += 1f / bulletsPerSecond;
        fire();
    }
}
