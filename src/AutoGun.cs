/*
 * Fires a gun from a coroutine: startShooting launches shootLoop, which counts frame time and
 * fires through shootBullet. shootBullet hands the bullet to BulletController and plays the
 * matching sound. isShooting and shootingRoutine are the shared state. stopShooting, the end of
 * the loop and OnDisable all clear them, but only the first two send the stop message.
 */
using System.Collections;
using UnityEngine;

// A gun that fires by itself: after initialDelay it shoots every shotDelay seconds (scaled by the difficulty's
// shot delay) until stopped or, with a duration, until its time is up. It tells its object
// autogunDidStart / autogunWillStop(seconds left) / autogunDidStop.
public class AutoGun : MonoBehaviour
{
    public SoundEventType shootSound;
    public Bullet bulletPrefab;
    public float bulletDamage = 1f;
    public float bulletSpeed;
    public string enemyID = string.Empty;
    public float initialDelay = 0.5f;
    public float shotDelay = 1.5f;
    /// <summary>
    /// A value of 0 or less means the gun shoots until stopShooting is called.
    /// </summary>
    public float duration;
    public float stopWarningTime = 1f;
    public bool startOnEnable;
    public bool isShooting;

    Coroutine shootingRoutine;

    void OnEnable()
    {
        if (startOnEnable) startShooting();
    }

    void OnDisable()
    {
        // Disabling the object stops its coroutines, so only the handle and the flag need clearing
        // here, and no autogunDidStop is sent on this path.
        shootingRoutine = null;
        isShooting = false;
    }

    public virtual void shootBullet()
    {
        BulletController.shootBullet(bulletPrefab, transform, bulletDamage, bulletSpeed, enemyID);
        handleSoundEvent();
    }

    public virtual void handleSoundEvent()
    {
        // None and genericShoot play nothing here, while the custom case picks its sound by
        // enemyID.
        if (shootSound == SoundEventType.none || shootSound == SoundEventType.genericShoot) return;
        if (shootSound == SoundEventType.enemyCustomShootSound)
        {
            if (SoundController.instance != null) SoundController.instance.playEnemyShootEvent(enemyID);
            return;
        }
        SoundController.playSoundEvent(shootSound);
    }

    public void shootOnce()
    {
        shootBullet();
    }

    public void startShooting()
    {
        // StartCoroutine cannot run on an inactive object, so a gun under an inactive parent
        // ignores the request and stays not shooting.
        if (!gameObject.activeInHierarchy) return;
        // A second start restarts the schedule from initialDelay instead of running two loops.
        if (shootingRoutine != null) StopCoroutine(shootingRoutine);
        isShooting = true;
        shootingRoutine = StartCoroutine(shootLoop());
        SendMessage("autogunDidStart", SendMessageOptions.DontRequireReceiver);
    }

    public void stopShooting()
    {
        // This guard makes autogunDidStop go out once per start, even when both the loop's end and
        // a caller stop the gun.
        if (!isShooting) return;
        isShooting = false;
        if (shootingRoutine != null) StopCoroutine(shootingRoutine);
        shootingRoutine = null;
        SendMessage("autogunDidStop", SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator shootLoop()
    {
        float elapsed = 0f;
        bool warned = false;
        float nextShot = initialDelay;
        while (duration <= 0f || elapsed < duration)
        {
            // With a duration of 5 and a stopWarningTime of 1, the warning goes out on the first
            // frame at or past 4 s, with about 1 s left. A warning time as long as the duration or
            // longer warns on the very first frame.
            if (duration > 0f && !warned && elapsed >= duration - stopWarningTime)
            {
                warned = true;
                SendMessage("autogunWillStop", Mathf.Max(0f, duration - elapsed), SendMessageOptions.DontRequireReceiver);
            }
            // The gun fires at most one shot per frame, so after a long frame the missed shots
            // follow on later frames. The defaults with a multiplier of 1 give shots at 0.5, 2.0
            // and 3.5 s. While the game is paused, the shot is skipped but the schedule still
            // moves on.
            if (elapsed >= nextShot)
            {
                if (GameController.instance == null || !GameController.instance.gameIsPaused) shootBullet();
                // The 0.05 s floor keeps a zero or negative product from leaving nextShot in
                // place, which would fire a shot every frame.
                nextShot += Mathf.Max(0.05f, shotDelay * shotDelayMultiplier());
            }
            yield return null;
            elapsed += Time.deltaTime;
        }
        // Cleared first so stopShooting does not call StopCoroutine on the routine that is still
        // running it.
        shootingRoutine = null;
        stopShooting();
    }

    float shotDelayMultiplier()
    {
        // Only guns with an enemyID follow the difficulty's shot delay; all other guns keep a
        // multiplier of 1.
        if (!string.IsNullOrEmpty(enemyID) && DifficultyController.instance != null)
        {
            return DifficultyController.instance.shotDelayMultiplier();
        }
        return 1f;
    }
}
