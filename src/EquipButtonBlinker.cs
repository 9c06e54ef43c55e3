/*
 * While enabled, listens for BlinkyEquipButton. On that notification it shows the badge and
 * toggles blinkObject every 1/fps seconds. Disabling the object removes the observer, stops the
 * loop and hides the badge again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipButtonBlinker : MonoBehaviour {


	public GameObject badge;
	public GameObject blinkObject;

	public float fps = 3;

	public void OnEnable()
	{
		NotificationServer.instance.addObserver(gameObject, "BlinkyEquipButton", startBlinkingButton);
		badge.SetActive(false);
	}
	
	void OnDisable()
	{
		NotificationServer.instance.removeObserver(gameObject, "BlinkyEquipButton");
		StopAllCoroutines();
		badge.SetActive(false);
	}
	
	void startBlinkingButton()
	{
		StartCoroutine(blinky());
	}
	
	private IEnumerator blinky()
	{
		badge.SetActive(true);
		while (true)
		{
			blinkObject.SetActive(!blinkObject.activeSelf);
			yield return new WaitForSeconds(1 / fps);
		}
	}
}
