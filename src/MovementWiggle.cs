/*
 * Moves forward while swinging its heading back and forth: after a start delay it turns for a
 * while, goes straight for forwardDuration, then turns the other way, and repeats. Turning and
 * forward speed scale with gameplay speed, but the timers use raw deltaTime.
 */
using System;
using UnityEngine;

public class MovementWiggle : Movement
{
    #region telemetry
    public float turnSpeed = 125f;
    public float turnDuration = 0.3f;
    private float turnCountdown;
    public float forwardDuration = 0.3f;
    private float forwardCountdown;
    public float firstTurnDelay = 0.5f;
    private float firstTurnCountdown;
    public bool randomTweak = true;
    private bool isTurning = true;
    #endregion

    /// <summary>
    /// Resets the wiggle state and turns off random start jitter for later restarts; this reset
    /// still adds one random offset.
    /// </summary>
    public void disableRandomTweakage()
    {
        isTurning = true;
        // Half a turn first, so with defaults the object swings about 18.75 degrees (125 x 0.15)
        // and then 37.5 degrees each way, which keeps it weaving around its start heading.
        turnCountdown = turnDuration / 2;
        firstTurnCountdown = firstTurnDelay;
        // Jitter of up to 0.2 s stops a group of wigglers from moving in step.
        firstTurnCountdown += UnityEngine.Random.Range(-0.2f, 0.2f);
        randomTweak = false;
    }

    public override void restart()
    {
        base.restart();
        isTurning = true;
        turnCountdown = turnDuration / 2;
        firstTurnCountdown = firstTurnDelay;
        if (randomTweak)
        {
            firstTurnCountdown += UnityEngine.Random.Range(-0.2f, 0.2f);
        }
    }

    public override void updateWhileAlive()
    {
        // first delay, then start wiggling
        firstTurnCountdown -= Time.deltaTime;

        if (firstTurnCountdown < 0)
        {
            //Turn until turnCountdown ends.
            if (isTurning)
            {
                turnCountdown -= Time.deltaTime;

                this.transform.Rotate(Vector3.up, this.turnSpeed * Time.deltaTime * GameController.instance.GetGamePlaySpeed());
                if (turnCountdown <= 0)
                {
                    //Stop turning and start heading forward for duration of forwardCountDown
                    isTurning = false;
                    forwardCountdown = forwardDuration;
                }
            }
            else
            {
                forwardCountdown -= Time.deltaTime;

                if (forwardCountdown <= 0)
                {
                    // Once forwardCountDown is done, turn again the other way:
                    // invert turnSpeed and reset turnCountDown.
                    isTurning = true;
                    // The sign flip is stored in the field, and restart does not reset it, so a
                    // restarted wiggler may start turning the other way.
                    turnSpeed *= -1;
                    turnCountdown = turnDuration;
                }
            }
        }

        transform.Translate(Vector3.forward * speed * Time.deltaTime * GameController.instance.GetGamePlaySpeed());
    }
}
