/*
 * Opens the credits screen and shows the debug button only when the environment flag
 * "developmentBuild" is true; hiding the credits returns to the options menu.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour
{
	public GameObject debugButton;
	public GameObject versionText;

	public void showCredits()
	{
		if(EnvironmentController.boolForKey("developmentBuild"))
		{
			debugButton.SetActive(true);
		}
		else
		{
			debugButton.SetActive(false);
		}
		GameController.instance.menuController.showCredits();
	}
	
	public void hideCredits()
	{
		GameController.instance.showOptionsMenu();
	}
	
	public void showDebugStatus()
	{
		// Ad status is refreshed before the debug status screen is shown.
		AdNetworkController.instance.updateAdStatus ();
		GameController.instance.menuController.showDebugStatus();
	}
}
