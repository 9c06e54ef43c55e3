/*
 * A terrain marker that grows when popped and shrinks when squished, with a static field holding
 * the one currently popped. The floaty's secondary movement is switched on only after the grow
 * animation completes, and off on squish.
 */
using UnityEngine;

public class TerrainNubbin : MonoBehaviour 
{
	public string characterPackID;
	public BBFloaty floaty;
	public float smallSize = 0.35f;
	public float bigSize = 0.65f;

	public static TerrainNubbin popped;

	void OnDrawGizmos()
	{
		// Editor-only: keeps the object name in step with characterPackID.
		if(Application.isPlaying)
		{
			return;
		}
		string formattedName = "TerrainNub_" + characterPackID;
		if(gameObject.name != formattedName)
		{
			gameObject.name = formattedName;
		}
	}

	public void squish()
	{
		StopAllCoroutines();
		// Starting from the current scale lets an interrupted animation continue without a jump.
		Vector3 start = transform.localScale;
		Vector3 end = Vector3.one * smallSize;
		if(popped == this)
		{
			popped = null;
		}
		AnimationHelper.lerpMe(this,0.05f,(lerpValue) =>{
			transform.localScale = Vector3.Lerp(start,end,lerpValue);
		});
		floaty.activateSecondaryMovement(false);
	}

	public void pop()
	{
		StopAllCoroutines();
		Vector3 start = transform.localScale;
		Vector3 end = Vector3.one * bigSize;
		popped = this;
		AnimationHelper.lerpMe(this,0.05f,(lerpValue) =>{
			transform.localScale = Vector3.Lerp(start,end,lerpValue);},
			()=>{
			floaty.activateSecondaryMovement(true);
		});
	}

}
