/*
 * Drives a boss health bar from notifications. Observers are added when the panel moves in, which
 * also resets the fill to full, and they are removed when it moves out. Rising health triggers a
 * gradient flash, and the death notification asks the panel to move out.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHealthBanner : MonoBehaviour {
	public Image thermometer;
	public Color normalColor;
	public Gradient healFlashGradient;
	public float healFlashTime;

	public void panelWillMoveOut(){
		NotificationServer.instance.removeObserver (gameObject, "BossHealthDidUpdateNotification");
		NotificationServer.instance.removeObserver (gameObject, "BossDidDieNotification");
	}

	public void panelWillMoveIn(){
		NotificationServer.instance.addObserver (gameObject,"BossHealthDidUpdateNotification",updateHealthBar);
		NotificationServer.instance.addObserver (gameObject,"BossDidDieNotification",hideBanner);
		thermometer.fillAmount = 1f;
	}
	
	public void updateHealthBar(object note){
		// The notification payload must be a boxed float, or the cast throws.
		float newValue = (float)note;
		// This compares against the old fill, so it must come before the assignment below. A rise
		// from 0.4 to 0.6 counts as healing.
		if(newValue > thermometer.fillAmount){
			FlashHealing();
		}
		thermometer.fillAmount = newValue;
	}
	
	public void FlashHealing(){
		// Stops coroutines already running on this component before the new flash begins.
		StopAllCoroutines();
		AnimationHelper.lerpMe(this, healFlashTime, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.linear, delegate(float t){
			thermometer.color = healFlashGradient.Evaluate(t);
		}, delegate(){
			thermometer.color = normalColor;
		});
	}
	
	public void hideBanner(object note){
		gameObject.SendMessage("movePanelOut",SendMessageOptions.DontRequireReceiver);
	}
}
