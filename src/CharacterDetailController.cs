/*
 * show records the pilot and replaces every panel with the detail buttons panel. The two button
 * handlers hide that panel and route onward: back to the screen named by goBackContext, or, after
 * selecting the pilot, to the fit-out screen.
 */
using UnityEngine;

/// <summary>
/// The pilot detail screen; going back returns to where it was opened from.
/// </summary>
public class CharacterDetailController : MonoBehaviour
{
	public string currentItemID;
	public CharacterDetailBackOptions goBackContext = CharacterDetailBackOptions.none;
	public string panelName = "CharacterDetailButtons";

	public void show(string itemID)
	{
		currentItemID = itemID;
		GameController.instance.moveOutAllPanels();
		GameController.instance.showPanelWithName(panelName, 0.1f);
	}

	public void goBackWasPressed()
	{
		GameController.instance.hidePanelWithName(panelName);
		switch (goBackContext)
		{
		case CharacterDetailBackOptions.carousel:
			// FindObjectOfType finds only active objects; when none is found, the switch falls
			// through to the fit-out screen.
			CharacterSelectionController characters = FindObjectOfType<CharacterSelectionController>();
			if (characters != null)
			{
				characters.show(currentItemID);
				return;
			}
			break;
		case CharacterDetailBackOptions.unlockDisplay:
			UnlockDisplayController unlock = FindObjectOfType<UnlockDisplayController>();
			if (unlock != null)
			{
				// Reuses the unlock screen's own item and duplicate flag, so that screen shows
				// what it showed before and not currentItemID.
				unlock.show(unlock.currentItemID, unlock.currentIsDuplicate);
				return;
			}
			break;
		}
		// Reached for none, for any other context, and whenever the expected controller is
		// missing.
		GameController.instance.showFitOutScreen();
	}

	public void playButtonWasPressed()
	{
		GameController.instance.hidePanelWithName(panelName);
		UnlockDisplayController.selectItem(currentItemID);
		GameController.instance.showFitOutScreen();
	}
}
