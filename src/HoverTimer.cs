/*
 * A pooled radial timer image: leaving the pool empties its fill, and ScaleUp and ScaleDown
 * animate between zero scale and the size from setScale along an overshoot curve.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class HoverTimer : MonoBehaviourThatPools {
	public Image timerFill;
	private Vector3 scale;
	private AnimationCurve myCurve;
	
	public override void OnExitPool(MonoBehaviourObjectPool thePool) {
		myCurve = SingletonMonobehaviour<AnimationHelper>.Instance.overshoot;
		Reset();
	}
	
	public void Reset() {
		timerFill.fillAmount = 0f;
	}
	
	/// <summary>
	/// Sets the target that ScaleUp and ScaleDown animate to; until it is called the target is
	/// zero, so the animations stay invisible.
	/// </summary>
	public void setScale(Vector3 theScale) {
		transform.localScale = theScale;
		scale = theScale;
	}
	
	public void ScaleUp(){
		AnimationHelper.lerpMe(this, 0.4f, myCurve, (float lerpValue) => {
			transform.localScale = AnimationHelper.lerpNoClamp(Vector3.zero, scale, lerpValue);
		}, () => { 
			transform.localScale = scale;
		});
	}
	
	public void ScaleDown() {
		AnimationHelper.lerpMe(this, 0.35f, myCurve, (float lerpValue) => {
			// The end callback sets the scale to zero, so after scaling down the timer stays hidden.
			transform.localScale = AnimationHelper.lerpNoClamp(Vector3.zero, scale, 1f - lerpValue);
		}, () => { 
			transform.localScale = Vector3.zero;
		});
	}
	
	public void SetFill(float fillAmount) {
		timerFill.fillAmount = fillAmount;
	}
}
