/*
 * Slides the object along local z at speed scaled by gameplay speed, starting from the local
 * position captured in initializeMover.
 */
using UnityEngine;

public class MovementTreadmill : Movement
{
    #region implemented abstract members of Movement

    public override void initializeMover()
    {
        position = myTransform.localPosition;
    }

    public override void updateWhileAlive()
    {
        float distance = speed * GameController.instance.GetGamePlaySpeed() * Time.deltaTime;
        // Only the z component of direction is used, so x and y stay where they were at
        // initialization.
        position.z += direction.z * distance;

        myTransform.localPosition = position;
    }

    /// <summary>
    /// Left empty, so this mover never culls itself.
    /// </summary>
    public override void checkForCull()
    {
    }

    #endregion
}
