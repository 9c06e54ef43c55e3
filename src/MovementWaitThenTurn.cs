/*
 * Flies forward, then after a configured wait turns once by a fixed angle about the up axis over
 * turnTime. restart reloads wait, angle, turn time and speed from the environment config, so
 * inspector values are overwritten, and chooses the turn sign from the "fleet turn left" flag.
 */
using UnityEngine;

public class MovementWaitThenTurn : Movement
{
    public float waitTime = 2f;
    public float turnDegrees = 35f;
    public float turnTime = 1f;
    private bool isTurning;
    float waitCountdown;

    public override void restart()
    {
        base.restart();

        isTurning = false;

        StopAllCoroutines();

        waitTime = EnvironmentController.floatForKey("MovementWaitThenTurn waitTime");
        turnDegrees = EnvironmentController.floatForKey("MovementWaitThenTurn turnDegrees");
        turnTime = EnvironmentController.floatForKey("MovementWaitThenTurn turnTime");
        speed = EnvironmentController.floatForKey("MovementWaitThenTurn speed");

        waitCountdown = waitTime;

        if (EnvironmentController.boolForKey("fleet turn left"))
        {
            // The flag only chooses the sign; Abs lets the configured value be entered with either
            // sign.
            turnDegrees = Mathf.Abs(turnDegrees);
        }
        else
        {
            turnDegrees = Mathf.Abs(turnDegrees) * -1f;
        }
    }

    public override void updateWhileAlive()
    {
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

        Quaternion startRotation = transform.localRotation;
        // The end rotation is taken when the turn begins, so the angle is relative to the current
        // heading and not to the spawn heading.
        Quaternion endRotation = Quaternion.AngleAxis(turnDegrees, Vector3.up) * startRotation;

        // The lerp is owned by this mover, so StopAllCoroutines in restart stops a turn already
        // under way.
        AnimationHelper.lerpMe(this, turnTime, lerpValue =>
        {
            this.transform.localRotation = Quaternion.Slerp(startRotation, endRotation, lerpValue);
        });
    }
}
