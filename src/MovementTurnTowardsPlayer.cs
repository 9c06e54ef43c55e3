/*
 * Flies forward, and after a wait smoothly turns once to face the player target found at
 * initialization. restart resets the countdown and allows another turn; forward motion scales with
 * gameplay speed.
 */
using UnityEngine;

public class MovementTurnTowardsPlayer : Movement
{
    public float waitTime = 2f;
    public float turnTime = 1f;
    private bool isTurning;
    private float waitCountdown;

    private Transform thePlayer;

    #region implemented abstract members of Movement

    public override void initializeMover()
    {
        thePlayer = GameController.instance.playerTarget;
    }

    public override void restart()
    {
        base.restart();
        waitCountdown = waitTime;
        isTurning = false;
    }

    public override void updateWhileAlive()
    {
        // waitCountdown starts from waitTime each time the mover is restarted.
        waitCountdown -= Time.deltaTime;
        if (waitCountdown < 0f && isTurning == false)
        {
            turn();
        }

        transform.Translate(Vector3.forward * speed * Time.deltaTime * GameController.instance.GetGamePlaySpeed());
    }

    public void turn()
    {
        if (isTurning)
        {
            return;
        }

        isTurning = true;

        // LookAt is used only to compute the facing rotation; the old rotation is restored at once
        // so the turn can ease between the two.
        Quaternion startRotation = transform.localRotation;
        transform.LookAt(thePlayer);
        Quaternion endRotation = transform.localRotation;

        transform.localRotation = startRotation;

        AnimationHelper.lerpMe(this, turnTime, lerpValue =>
        {
            this.transform.localRotation = Quaternion.Slerp(startRotation, endRotation, lerpValue);
        });
    }

    #endregion
}
