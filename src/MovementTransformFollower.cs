/*
 * Eases this object each frame toward followTransform's position plus followOffset; it does
 * nothing while no transform is set.
 */
using UnityEngine;

public class MovementTransformFollower : Movement
{
    public Transform followTransform;
    public Vector3 followOffset;
    public float followSpeed = .5f;

    public override void updateWhileAlive()
    {
        if (followTransform != null)
        {
            Vector3 fromPosition = followTransform.position;
            fromPosition += followOffset;
            // Lerp fraction is deltaTime over followSpeed, for example 0.016 / 0.5 = 0.032 per
            // frame. A frame time at or above followSpeed snaps straight to the target.
            transform.position = Vector3.Lerp(transform.position, fromPosition, Time.deltaTime / followSpeed);
        }
    }
}
