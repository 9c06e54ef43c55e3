/*
 * Hides, or shows again, every panel named in panelsToHide through GameController, in array order.
 */
using UnityEngine;

public class ErrorPanelHider : MonoBehaviour {


	public string[] panelsToHide;

	public void hidePanel()
	{
		for (int i = 0; i < panelsToHide.Length; i++)
		{
			GameController.instance.hidePanelWithName(panelsToHide[i]);
		}
	}

	public void showPanels()
	{
		for (int i = 0; i < panelsToHide.Length; i++)
		{
			GameController.instance.showPanelWithName(panelsToHide[i], 0);
		}
	}
}
