/*
 * Moves a cloud along its local up axis each frame, sending it back to minY once it passes maxY.
 * On show and hide notifications it slides the cloud horizontally in or out. Start randomizes
 * flip, scale and speed and records startX, the resting x that both slides use.
 */
using System;
using UnityEngine;

public class Cloud : MonoBehaviour
{
	public float speed = -2;
	public float minY = -20;
	public float maxY = 20;

	float startX;

	void Start()
	{
		Vector3 currentScale = transform.localScale;
		if(UnityEngine.Random.value > 0.5f)
		{
			currentScale.x *= -1;
		}
		// Scales all three axes by 0.9 to 1.1, applied after the optional horizontal flip.
		currentScale *= UnityEngine.Random.Range(0.9f,1.1f);
		transform.localScale = currentScale;

		// Gives each cloud a slightly different speed, within ±0.05 of the configured one.
		speed += UnityEngine.Random.Range(-0.05f,0.05f);

		NotificationServer.instance.addObserver(gameObject, "CloudsShouldShowNotification", showCloud);
		NotificationServer.instance.addObserver(gameObject, "CloudsShouldHideNotification", hideCloud);
		startX = transform.localPosition.x;
	}

	public void showCloud(object note)
	{
		// The offscreen x is taken at random from maxY or minY, so the vertical limits double as
		// horizontal ones.
		float endX = maxY;
		if(UnityEngine.Random.value > 0.5f)
		{
			endX = minY;
		}

		gameObject.SetActive(true);
		Vector3 pos = transform.localPosition;

		AnimationHelper.lerpMe(this, 0.5f, delegate (float lerpValue) {	

			pos = transform.localPosition;
			// Slides from the offscreen x to startX over 0.5 s.
			pos.x = Mathf.Lerp(endX,startX,lerpValue);
			transform.localPosition = pos;
		}, delegate {
		});
	}
	public void hideCloud(object note)
	{
		float endX = maxY;
		if(UnityEngine.Random.value > 0.5f)
		{
			endX = minY;
		}
		Vector3 pos = transform.localPosition;

		AnimationHelper.lerpMe(this, 1.0f, delegate (float lerpValue) {	

			pos = transform.localPosition;
			// Slides out over 1 s; the completion callback then deactivates the cloud.
			pos.x = Mathf.Lerp(startX,endX,lerpValue);
			transform.localPosition = pos;
		}, delegate {
			gameObject.SetActive(false);
		});
	}

	void Update ()
	{
		transform.Translate(Vector3.up * speed * Time.deltaTime, Space.Self);

		//if it's at the end of the top bound, return to the start of the bottom
		if(transform.localPosition.y > maxY)
		{
			// Keeps x and z, so wrapping does not disturb a horizontal slide.
			transform.localPosition = new Vector3(transform.localPosition.x, minY, transform.localPosition.z);
		}
	}
}
