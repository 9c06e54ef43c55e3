/*
 * Eases the static currentTimeFactor from 1 to timeFactor and back over transitionTime, so other
 * code can read it as a slowdown multiplier.
 */
using UnityEngine;

public class TimeCat : MonoBehaviour
{
	public float transitionTime = 2;
	public float timeFactor = 0.7f;
	public static float currentTimeFactor = 1;

	public void startWingman()
	{
		StopAllCoroutines();
		AnimationHelper.lerpMe(this, transitionTime, (lerpValue) => {
			currentTimeFactor = Mathf.Lerp(1, timeFactor, lerpValue);
		});
	}

	public void endWingman()
	{
		StopAllCoroutines();
		// This runs on GameController, so it is not tied to this component, while
		// StopAllCoroutines cancels a running start lerp.
		AnimationHelper.lerpMe(GameController.instance, transitionTime, (lerpValue) => {
			currentTimeFactor = Mathf.Lerp(timeFactor, 1, lerpValue);
		});
	}
}
