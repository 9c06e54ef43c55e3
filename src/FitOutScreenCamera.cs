/*
 * Moves a second camera between its scene start pose and the main camera's pose using
 * AnimationHelper.lerpMe over 1.5 seconds. It enables the camera before heading to the start pose
 * and disables it once the move to the play pose finishes. inFitoutPosition records the last
 * requested direction, so repeated requests for the same direction are ignored.
 */
using UnityEngine;

public class FitOutScreenCamera : MonoBehaviour
{
	public Transform mainCameraTransform;
	
	private Vector3 startPosition;
	private Quaternion startRotation;
	
	public bool inFitoutPosition;
	
	void Awake(){
		startPosition = transform.position;
		startRotation = transform.rotation;
		
		inFitoutPosition = true;
		
		GetComponent<Camera>().enabled = true;
	}
	
	public void slewToFitOutPosition(){
		if(inFitoutPosition){
			return;
		}
		
		StopAllCoroutines();
		
		GetComponent<Camera>().enabled = true;
		
		inFitoutPosition = true;
		
		AnimationHelper.lerpMe(this, 1.5f, slewToFit);
	}
	
	/// <summary>
	/// Blends from the current pose rather than from the main camera pose, so a slew that
	/// interrupts a play slew starts from wherever the camera is.
	/// </summary>
	void slewToFit(float lerpValue){
		transform.position = Vector3.Lerp(transform.position, startPosition, lerpValue);
        transform.rotation = Quaternion.Slerp(transform.rotation, startRotation, lerpValue);
	}
	
	public void slewToPlayPosition(){
		if(!inFitoutPosition){
			return;
		}
		
		StopAllCoroutines();
		
		inFitoutPosition = false;
		
		AnimationHelper.lerpMe(this, 1.5f, slewToPlay, finishGoingToMain);
	}
	
	private void finishGoingToMain(){
		GetComponent<Camera>().enabled = false;
	}
	
	void slewToPlay(float lerpValue){
		// Blends from the fixed start pose and reads the main camera pose at each step, so it
		// tracks the main camera if that moves during the slew.
		transform.position = Vector3.Lerp(startPosition, mainCameraTransform.position, lerpValue);
        transform.rotation = Quaternion.Slerp(startRotation, mainCameraTransform.rotation, lerpValue);
	}
}
