/*
 * Throws a hook to an enemy and drags the enemy back. grabAndPull stores the target and callback,
 * and snapOut moves the hook toward the enemy. pullIn then plays a sound and reels the hook home
 * while pinning the enemy to it, calling the callback at the end.
 */
using UnityEngine;
using System;

public class TowHook : MonoBehaviour 
{
	public GameObject hookObject;
	EnemyController target;
	System.Action finalAction;
	public SoundEventType hookHit;

	public void reset()
	{
		hookObject.transform.localPosition = Vector3.zero;
	}

	public void grabAndPull(EnemyController newTarget, System.Action completion)
	{
		target = newTarget;
		finalAction = completion;
		AnimationHelper.lerpMe(this,0.25f,new System.Action<float>(snapOut),pullIn);
	}

	public void snapOut(float lerpValue)
	{
		// Lerping from the current position at each step eases the hook in rather than moving it
		// linearly.
		hookObject.transform.position = Vector3.Lerp(hookObject.transform.position,target.transform.position,lerpValue);
	}

	public void snapIn(float lerpValue)
	{
		hookObject.transform.localPosition = Vector3.Lerp(hookObject.transform.localPosition,Vector3.zero,lerpValue);
		target.setOffcoursePosition(hookObject.transform.position);
	}
	public void pullIn()
	{
		SoundController.playSoundEvent(hookHit);
		AnimationHelper.lerpMe(this,0.25f,new System.Action<float>(snapIn), ()=>
		                       {
			hookObject.transform.localPosition = Vector3.zero;
			target.setOffcoursePosition(hookObject.transform.position);
			if(finalAction != null)
			{
				finalAction();
			}
		});
	}
}
