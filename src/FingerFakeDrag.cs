/*
 * Mimics a drag gesture: once the panel has moved in and delay has passed, dragTarget slides from
 * its local origin to dragOffset over time. drag then calls itself from the completion callback to
 * repeat.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class FingerFakeDrag : MonoBehaviour
{
    public Vector3 dragOffset;
    public float time;
    public float delay;
    public Transform dragTarget;

    public void panelWillMoveIn()
    {
        dragTarget.localPosition = Vector3.zero;
    }

    public void panelDidMoveIn()
    {
        AnimationHelper.playAfterDelay(this, delay, () =>
        { 
            drag();
        });
    }

    public void panelWillMoveOut()
    {
        StopAllCoroutines();
    }

    public void drag()
    {
        // Each pass restarts at the origin, so the target snaps back before sliding again.
        var startPosition = Vector3.zero;
        
            AnimationHelper.lerpMe(this, time, (lerpValue) =>
            {
                dragTarget.localPosition = Vector3.Lerp(startPosition, dragOffset, lerpValue);
            }, () =>
            {
                drag(); 
            });
        
    }

}
