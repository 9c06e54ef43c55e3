/*
 * Shows or hides a set of debug objects together and drives a god-mode indicator from
 * notifications. Enabling hides the indicator and subscribes; the notification payload must be a
 * bool, which sets the indicator's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOptions : MonoBehaviour
{
	public GameObject[] debugOptions;
	public GameObject godModeIndicator;

	
	void OnEnable()
	{
		godModeIndicator.gameObject.SetActive(false);
		NotificationServer.instance.addObserver(this.gameObject, "ToggleGodModeUI", toggleGodModeUi);
	}

	void toggleGodModeUi(object note)
	{
		bool newState = (bool)note;
		godModeIndicator.gameObject.SetActive(newState);
	}

	public void activateDebugOptions()
	{
		for(int i = 0;i < debugOptions.Length; i++)
		{
			debugOptions[i].SetActive(true);
		}
	}
	
	public void deactivateDebugOptions()
	{
		for(int i = 0;i < debugOptions.Length; i++)
		{
			debugOptions[i].SetActive(false);
		}
	}
}
