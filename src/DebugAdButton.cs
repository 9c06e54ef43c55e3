/*
 * Makes the ad button clickable only when the ad network reports a video available as the panel
 * moves in.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugAdButton : MonoBehaviour 
{
	public Button adButton;
	
	public void panelWillMoveIn()
	{
		if(AdNetworkController.instance.isVideoAvailable(false, true))
		{
			adButton.interactable = true;
		}
		else
		{
			adButton.interactable = false;
		}
	}
}
