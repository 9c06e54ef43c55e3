/*
 * Turns input and collisions into the craft's firing, damage and death. Touch or the Fire control
 * calls touchDown and touchUp, which toggle the GunBattery through setShooting. Hits arrive
 * through OnTriggerEnter and takeHit and are passed to Health, and makeYourPeace runs the death
 * sequence once per life. Observers registered in Start stop firing on game over and clear, while
 * fingerIsDown survives death so that firing resumes when the player returns to the gameplay
 * position.
 */
using System.Collections;
using UnityEngine;

// The player's craft: fires the GunBattery while the finger (or the Fire key) is down, takes hits from enemy bullets and
// enemies through its Health (unless in god mode or unbreakable), dies on makeYourPeace (GameController.playerDidDie and
// PlayerDidDieNotification), and is revived at each round start and continue.
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// One-shot flag: when set, the next gameShouldClear skips resetHead and then clears the flag.
    /// </summary>
    public static bool suppressHeadReset;

    public MovementTouchControl playerMovement;
    public GunBattery gunBattery;
    public Health health;
    public Transform headMount;
    public GameObject[] ships;
    public GameObject goldSparkles;
    public ParticleSystem touchUpParticlesMax;
    public ParticleSystem touchUpParticlesBuild;
    public ParticleSystem deathExplosion;
    public bool chargeUpEnabled = true;
    public bool isDead;
    public bool fingerIsDown;
    public bool unbreakable;
    public SoundEventType deathSound = SoundEventType.explosion;

    public bool godMode { get; set; }
    public bool usingGoldPilot { get; set; }
    public string currentCharacterID { get; set; }
    public string currentCharacterBaseID { get; set; }
    public ModelSwapAnimation swapper { get; set; }

    Vector3 headLocalPosition;
    Quaternion headLocalRotation;
    Vector3 headLocalScale = Vector3.one;
    Coroutine unbreakableRoutine;
    bool shooting;

    void Awake()
    {
        // Missing inspector references are filled from this object or its children, inactive
        // children included.
        if (playerMovement == null) playerMovement = GetComponent<MovementTouchControl>();
        if (gunBattery == null) gunBattery = GetComponentInChildren<GunBattery>(true);
        if (health == null) health = GetComponent<Health>();
        if (swapper == null) swapper = GetComponentInChildren<ModelSwapAnimation>(true);
        // The mount's starting pose is kept so resetHead can restore it.
        if (headMount != null)
        {
            headLocalPosition = headMount.localPosition;
            headLocalRotation = headMount.localRotation;
            headLocalScale = headMount.localScale;
        }
    }

    void Start()
    {
        NotificationServer.instance.addObserver(gameObject, "GameShouldRestartNotification", revive);
        NotificationServer.instance.addObserver(gameObject, "PlayerShouldContinueNotification", continueRound);
        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", gameShouldClear);
        NotificationServer.instance.addObserver(gameObject, "GameOverNotification", stopShooting);
    }

    // The Fire key or button (ControllerSupportManager, its reverse mode included) presses and lifts like a finger; read
    // after the manager's per-frame update has taken this frame's input type.
    void LateUpdate()
    {
        ControllerSupportManager controls = ControllerSupportManager.instance;
        if (playerMovement.ignoreInput || GameController.instance.gameIsPaused) return;
        // A press starts firing, but a release stops it only when no finger is on the touch
        // control, so lifting the key while touching keeps firing.
        if (controls.fireWasPressed) touchDown();
        else if (controls.fireWasReleased && !playerMovement.fingerDown) touchUp();
    }

    public void touchDown()
    {
        // Recorded even when dead, so firing can resume on return to play.
        fingerIsDown = true;
        if (isDead) return;
        stopParticles();
        setShooting(true);
    }

    public void touchUp()
    {
        fingerIsDown = false;
        setShooting(false);
        // The charge-up build effect plays only for a living player with charge-up enabled.
        if (isDead || !chargeUpEnabled || touchUpParticlesBuild == null) return;
        touchUpParticlesBuild.gameObject.SetActive(true);
        touchUpParticlesBuild.Play(true);
    }

    void setShooting(bool shouldShoot)
    {
        // Only changes reach the GunBattery, so repeated calls with the same value do nothing.
        if (gunBattery == null || shooting == shouldShoot) return;
        shooting = shouldShoot;
        gunBattery.canShoot(shouldShoot);
    }

    void stopShooting()
    {
        setShooting(false);
        stopParticles();
    }

    void stopParticles()
    {
        if (touchUpParticlesMax != null) touchUpParticlesMax.Stop(true);
        if (touchUpParticlesBuild != null) touchUpParticlesBuild.Stop(true);
    }

    void revive()
    {
        // Only clears isDead; health, guns and movement are restarted by
        // playerWillMoveToGameplayPosition.
        isDead = false;
    }

    void continueRound()
    {
        playerWillMoveToGameplayPosition();
    }

    void gameShouldClear()
    {
        stopShooting();
        if (!suppressHeadReset) resetHead();
        suppressHeadReset = false;
    }

    void playerWillMoveToGameplayPosition()
    {
        isDead = false;
        if (health != null) health.restart();
        if (gunBattery != null)
        {
            gunBattery.setGunLevelNormal();
            gunBattery.restartAllGuns();
        }
        if (playerMovement != null) playerMovement.restart();
        // Resumes firing if the finger was held through the death or the continue.
        if (fingerIsDown) setShooting(true);
    }

    void playerWillMoveToFitoutPosition()
    {
        stopShooting();
        setUnbreakable(false);
        if (health != null) health.UpdateShieldVisuals();
    }

    public void playerWillMoveToDailyMissionPosition()
    {
        isDead = false;
        if (playerMovement != null) playerMovement.dailyMissionStart();
    }

    public void endedDailyMission()
    {
        stopShooting();
        if (playerMovement != null) playerMovement.canUpdate = false;
    }

    public void takeHit(float damage)
    {
        // Hits are ignored while dead, in god mode, unbreakable, without a Health, or outside game
        // mode.
        if (isDead || godMode || unbreakable || health == null) return;
        if (GameController.instance != null && !GameController.instance.isInGameMode()) return;
        NotificationServer.instance.postNotification("cameraSmallShakeNotification");
        health.takeHit(damage);
    }

    void OnTriggerEnter(Collider other)
    {
        if (isDead) return;
        Bullet bullet = other.GetComponentInParent<Bullet>();
        if (bullet != null)
        {
            // Bullets that have already exploded, or that the player fired, are ignored.
            if (bullet.isExploded || EnemyController.isPlayerBullet(bullet)) return;
            // The damage is read before explode is called on the bullet.
            float damage = bullet.damage;
            bullet.explode(gameObject);
            takeHit(damage);
            return;
        }
        EnemyController enemy = other.GetComponentInParent<EnemyController>();
        if (enemy != null && !enemy.killed)
        {
            takeHit(enemy.crashDamage);
            // A non-boss enemy takes its max health plus 1000 in damage so the crash kills it,
            // unless the player died from the same crash.
            if (!enemy.isBoss && !isDead) enemy.takeDamage(enemy.maxHealth + 1000f);
        }
    }

    void makeYourPeace()
    {
        // The guard on isDead limits the death sequence and its notifications to one per life.
        if (isDead) return;
        isDead = true;
        fingerIsDown = false;
        setUnbreakable(false);
        stopShooting();
        if (gunBattery != null) gunBattery.playerDeath();
        if (playerMovement != null)
        {
            playerMovement.playerDied();
            playerMovement.canUpdate = false;
        }
        if (deathExplosion != null)
        {
            deathExplosion.gameObject.SetActive(true);
            deathExplosion.Play(true);
        }
        SoundController.playSoundEvent(deathSound);
        NotificationServer.instance.postNotification("cameraShakeNotification");
        // The notification carries this controller as its note and is posted before GameController
        // hears of the death.
        NotificationServer.instance.postNotification("PlayerDidDieNotification", this);
        GameController.instance.playerDidDie();
    }

    public void resetHead()
    {
        if (headMount == null) return;
        headMount.localPosition = headLocalPosition;
        headMount.localRotation = headLocalRotation;
        headMount.localScale = headLocalScale;
    }

    public void SetGoldSparkles(bool on)
    {
        if (goldSparkles != null) goldSparkles.SetActive(on);
    }

    public void changeShipWithKey(string key)
    {
        if (ships == null || string.IsNullOrEmpty(key)) return;
        GameObject chosen = null;
        for (int i = 0; i < ships.Length; i++)
        {
            // Names match regardless of case; if several match, the last one wins, and no match
            // leaves every ship as it was.
            if (ships[i] != null && ships[i].name.ToLower() == key.ToLower()) chosen = ships[i];
        }
        if (chosen == null) return;
        for (int i = 0; i < ships.Length; i++)
        {
            if (ships[i] != null) ships[i].SetActive(ships[i] == chosen);
        }
    }

    public void setUnbreakable(bool on)
    {
        unbreakable = on;
        if (playerMovement != null) playerMovement.playerIsUnbreakable = on;
        // Turning unbreakable off also cancels any pending timed end.
        if (!on && unbreakableRoutine != null)
        {
            StopCoroutine(unbreakableRoutine);
            unbreakableRoutine = null;
        }
    }

    public void unbreakableForSeconds(float seconds)
    {
        // Cancelling first keeps timers from stacking: calling with 3 and then with 5 a second
        // later leaves the player unbreakable until 6 seconds after the first call.
        setUnbreakable(false);
        setUnbreakable(true);
        unbreakableRoutine = StartCoroutine(endUnbreakable(seconds));
    }

    IEnumerator endUnbreakable(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // The handle is cleared first, so setUnbreakable(false) does not try to stop this
        // finishing coroutine.
        unbreakableRoutine = null;
        setUnbreakable(false);
    }
}
