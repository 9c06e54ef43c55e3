/*
 * Attaches a camera to newly spawned enemies so it views each one from a fixed local offset. It
 * starts inactive and is switched on at the first player input when the cockpit is visible outside
 * full widescreen. NewEnemy decides whether to move to a new enemy. Update detaches the camera
 * after maxDisplayTime, and OnDisable detaches it a frame later.
 */
using UnityEngine;

public class IncomingEnemyCamera : MonoBehaviour
{
    public Vector3 relativePos;
    public float minDisplayTime;
    public float maxDisplayTime;

    private float lastSpawnTime;
    private EnemyController lastSpawnedEnemy;
    private Transform tf;
    private bool quitting;

    public void Awake()
    {
        this.tf = this.transform;
        this.tf.localPosition = this.relativePos;
        // Looking along -relativePos points the camera back at the parent's origin.
        this.tf.localRotation = Quaternion.LookRotation(-this.relativePos);

        NotificationServer.instance.addObserver(this.gameObject, "EnemyWasSpawnedNotification", this.NewEnemy);
        NotificationServer.instance.addObserver(GameController.instance.gameObject, "FirstPlayerInputNotification", this.Activate);

        this.gameObject.SetActive(false);
    }

    private void Activate()
    {
        if (Cockpit.visible && !DebugSettings.fullWidescreenIsOn)
            this.gameObject.SetActive(true);
    }

    private void NewEnemy(object enemyObj)
    {
        if (!Cockpit.visible) return;
        var enemy = enemyObj as EnemyController;

        // Switches when nothing is shown, when the current enemy has been shown longer than
        // minDisplayTime, or when the new enemy has more health. For example, with minDisplayTime
        // 2, an enemy spawned 1 second after the current one is taken only if it is healthier.
        if (this.lastSpawnedEnemy == null || Time.time > this.lastSpawnTime + this.minDisplayTime || enemy.health > this.lastSpawnedEnemy.health)
        {
            if (!enemy.GetComponent<PowerupDeathHandler>())
            {
                this.lastSpawnedEnemy = enemy;
                this.lastSpawnTime = Time.time;
                // worldPositionStays false keeps relativePos and the look rotation as offsets from
                // the enemy.
                this.tf.SetParent(enemy.transform, false);
            }
        }
    }

    private void Update()
    {
        if (!Cockpit.visible) return;

        if (this.lastSpawnedEnemy != null && Time.time > this.lastSpawnTime + this.maxDisplayTime)
        {
            this.tf.SetParent(null, false);
            this.lastSpawnedEnemy = null;
        }
    }

    private void OnApplicationQuit()
    {
        this.quitting = true;
    }

    private void OnDisable()
    {
        if (this.quitting) return;
        // Deferred a frame and hosted on GameController.instance, because Unity rejects
        // reparenting while an object is being deactivated and this behaviour is being disabled.
        // Skipped during application quit.
        AnimationHelper.playOnNextFrame(GameController.instance, 
            (System.Action)(() => this.tf.SetParent(null, false)));
    }
}
