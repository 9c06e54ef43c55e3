/*
 * Sends an enemy to a zone target given by ZoneController, where it hovers and can shoot while
 * within 1 unit of the target. When loiterTime runs out it leaves the zone, turns to face the
 * player and flies straight on at exitSpeed. Every way out (death, cull, flee, loiter timeout)
 * calls ZoneController.remove for this mover.
 */
using System;
using UnityEngine;

public class MovementZoneHoming : Movement
{
    #region telemetry
    public float loiterTime = 5f;
    float countDown;
    bool homingMode;
    public float exitSpeed = 4f;
    public Vector3 hoverAmount = Vector3.zero;
    public float redirectDuration = 0.25f;
    public float turnSpeed = 1f;
    public bool shootsWhileInZone = true;
    
    private Transform zoneTarget;
    public GameZoneType zoneType;
    public float bulletSpeed;
    public bool hoversAroundZone;
    public bool shootsWhileMoving;
    bool isProximal;
    float proximityChangeCountdown = 0.1f;
    #endregion

    /// <summary>
    /// Random jitter of up to plus or minus hoverAmount on x and z; y is never changed.
    /// </summary>
    public Vector3 randomHoverAmount()
    {
        Vector3 newVector = Vector3.zero;
        newVector.x += UnityEngine.Random.Range(hoverAmount.x * -1f, hoverAmount.x);
        newVector.z += UnityEngine.Random.Range(hoverAmount.z * -1f, hoverAmount.z);
        return newVector;
    }

    public override void restart()
    {
        base.restart();

        homingMode = true;
        isProximal = false;
        countDown = loiterTime;
        // zoneTarget is filled in by this callback; updateWhileAlive leaves homing mode if it is
        // still null.
        ZoneController.instance.lookingForZone(this, zoneType, delegate(Transform newTarget)
        {
            zoneTarget = newTarget;
        });
    }

    public void enemyDidDie()
    {
        ZoneController.instance.remove(this);
    }

    public override void flee()
    {
        ZoneController.instance.remove(this);
        base.flee();
    }

    public void enemyDidCull()
    {
        enemyDidDie();
    }

    /// <summary>
    /// Stores the bullet speed so the zone-entry handler can use it later; guns start at once only
    /// for movers that shoot while moving.
    /// </summary>
    public override void startEnemyGuns(float speed)
    {
        bulletSpeed = speed;
        if (shootsWhileMoving)
        {
            myEnemy.turnOnGuns(bulletSpeed);
        }
    }

    public void didEnterZoneProximity()
    {
        gameObject.SendMessage("enteredMovementZone", SendMessageOptions.DontRequireReceiver);
        if (shootsWhileInZone)
        {
            myEnemy.turnOnGuns(bulletSpeed);
        }
    }

    public void didExitZoneProximity()
    {
        // Guns stay on for movers that also shoot while moving.
        if (shootsWhileInZone && shootsWhileMoving == false)
        {
            myEnemy.deactivateGuns();
        }
    }

    /// <summary>
    /// Tracks entering and leaving 1 unit of the target. After each change it waits 0.6 s before
    /// checking again, so jitter near the edge does not toggle the guns every frame. The first
    /// check waits 0.1 s, and that wait is not reset on restart.
    /// </summary>
    public void checkForProximity()
    {
        proximityChangeCountdown -= Time.deltaTime;
        if (proximityChangeCountdown > 0f)
        {
            return;
        }

        if (Vector3.Distance(transform.position, zoneTarget.position) < 1f)
        {
            if (isProximal == false)
            {
                isProximal = true;
                proximityChangeCountdown = 0.6f;
                didEnterZoneProximity();
            }
        }
        else
        {
            if (isProximal)
            {
                isProximal = false;
                proximityChangeCountdown = 0.6f;
                didExitZoneProximity();
            }
        }
    }

    public override void updateWhileAlive()
    {
        if (homingMode)
        {
            if (zoneTarget == null)
            {
                MDebug.LogError("[MovementZoneHoming] zoneTarget is null while homingMode is true. This should never happen so something super bad has happened.");
                homingMode = false;
                return;
            }

            Vector3 newPosition = transform.position;

            if (hoversAroundZone)
            {
                // Jitter is added before MoveTowards, so hovering stays near the target while the
                // mover is still drawn toward it.
                newPosition += this.randomHoverAmount();
            }

            newPosition = Vector3.MoveTowards(newPosition, zoneTarget.position, speed * Time.deltaTime * GameController.instance.GetGamePlaySpeed());

            transform.position = newPosition;

            //if close to zone then shoot gun if this is supposed to shoot at zones
            checkForProximity();

            //count down
            countDown -= Time.deltaTime;

            if (countDown < 0f)
            {
                #region wrap up homing
                // Turns off zone-only guns whether or not the mover was in the zone, so none are
                // left firing after it leaves.
                didExitZoneProximity();
                ZoneController.instance.remove(this);
                homingMode = false;
                if (GameController.instance.playerTarget == null)
                {
                    MDebug.LogError("[MovementZoneHoming] GameController.instance.playerTarget is null while homingMode is true. This should never happen so something super bad has happened.");
                }
                else
                {
                    transform.LookAt(GameController.instance.playerTarget.position);
                }
                #endregion
            }
        }
        else
        {
            // After homing, flies straight along the facing set by the LookAt above.
            myTransform.Translate(Vector3.forward * exitSpeed * GameController.instance.GetGamePlaySpeed() * Time.deltaTime);
        }
    }
}
