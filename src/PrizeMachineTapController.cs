/*
 * Handles pointer events for a prize machine. When shakeOnTap is false, a click runs tapAction.
 * When it is true, press and release only bounce movementTarget toward bounceVector and back.
 * PrizeController switches these fields between purchase, claw and idle modes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PrizeMachineTapController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	/// <summary>
	/// Rest pose is the local origin, so movementTarget should sit at zero.
	/// </summary>
	private Vector3 startBounce = Vector3.zero;
	public float bounceTime = 0.7f;
	public float pressDownTime = 0.1f;
	public float springUpTime = 0.1f;
	public AnimationCurve bounceShape;
	public Transform movementTarget;
	public Vector3 bounceVector;

	public bool shakeOnTap;

	public System.Action tapAction;

	public void OnPointerClick(PointerEventData eventData) {
		MDebug.Log ("Tappy! action? " + (tapAction != null), this);
		if (shakeOnTap) {
			return;
		}

		if( tapAction != null )
		{
			tapAction();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (shakeOnTap) {
			pressDown();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (shakeOnTap) {
			springUp();
		}
	}


	/// <summary>
	/// Stopping coroutines cancels any running spring-up. The lerp always starts from the rest
	/// pose, even if the target was part way back.
	/// </summary>
	public void pressDown()
	{
		StopAllCoroutines();
		AnimationHelper.lerpMe(this, pressDownTime, (lerpValue) => {
			movementTarget.localPosition = Vector3.Lerp(startBounce, bounceVector, lerpValue);
		}, () => {});
	}

	public void springUp()
	{
		StopAllCoroutines();
		AnimationHelper.lerpMe(this, springUpTime, bounceShape, (lerpValue) => {
			movementTarget.localPosition = Vector3.Lerp(bounceVector, startBounce, lerpValue);	
		}, () => {
		});
	}

	/// <summary>
	/// Spring-up starts 0.01 seconds after the press-down lerp is due to finish.
	/// </summary>
	public void bounce() {
		pressDown();
		AnimationHelper.playAfterDelay(this, pressDownTime + 0.01f, () => {
			springUp();
		});
	}
}
