/*
 * Bootstrap hides the announcement outside demo builds; in demo builds it shows it and listens for
 * two notifications that switch it on or off.
 */
using UnityEngine;

using UnityEngine.UI;

public class DemoAnnouncementController : MonoBehaviour
{

	public LocalizedUIDemoText text;


	public void bootstrap()
	{
		if(!GameController.instance.isDemoBuild())
		{
			DemoOFF();
		}
		else
		{
			// Observers are added only in demo builds, so outside them the object stays hidden.
			NotificationServer.instance.addObserver(this.gameObject, "DemoAnnouncementControllerON", DemoON);
			NotificationServer.instance.addObserver(this.gameObject, "DemoAnnouncementControllerOFF", DemoOFF);
			DemoON();
		}

	}

	void updateText()
	{
		text.updateText();
	}

	void DemoON()
	{
		MDebug.LogBlue("DemoAnnouncementControllerON recieved");
		gameObject.SetActive(true);
	}

	void DemoOFF()
	{
		MDebug.LogBlue("DemoAnnouncementControllerOFF recieved");
		gameObject.SetActive(false);
	}
}
