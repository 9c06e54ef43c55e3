using UnityEngine;

/// <summary>
/// The unlock result screen: names the item just won (a duplicate shows its progress banners) and
/// lets the player fly it or open its details.
/// </summary>
public class UnlockDisplayController : MonoBehaviour
{
	public string currentItemID;
	public bool currentIsDuplicate;
	public string panelName = "UnlockDisplayButtons";
	public string backdropName = "PurpleBackdrop";

	public void show(string itemID, bool isDuplicate)
	{
		currentItemID = itemID;
		currentIsDuplicate = isDuplicate;
		GameController.instance.moveOutAllPanels();
		HeadDisplayRenderer heads = FindObjectOfType<HeadDisplayRenderer>();
		if (heads != null && itemID.StartsWith("goodguy"))
		{
			heads.activateHead(true);
			heads.loadupHead(itemID);
		}
		GameController.instance.showPanelWithName(backdropName, 0f);
		GameController.instance.showPanelWithName(panelName, 0.2f);
	}

	public void hide()
	{
		GameController.instance.hidePanelWithName(panelName);
		GameController.instance.hidePanelWithName(backdropName);
	}

	public void characterNameButtonWasPressed()
	{
		hide();
		CharacterDetailController details = FindObjectOfType<CharacterDetailController>();
		if (details == null)
			return;
		details.goBackContext = CharacterDetailBackOptions.unlockDisplay;
		details.show(currentItemID);
	}

	public void playButtonWasPressed()
	{
		hide();
		selectItem(currentItemID);
		GameController.instance.showFitOutScreen();
	}

	/// <summary>
	/// Pilots become the flown character; other items become the equipped boost.
	/// </summary>
	public static void selectItem(string itemID)
	{
		if (string.IsNullOrEmpty(itemID) || !EconomyController.itemIsUnlocked(itemID))
			return;
		if (itemID.StartsWith("goodguy"))
		{
			NotificationServer.instance.postNotification("PlayerHeadWillChangeNotification", itemID);
			EconomyController.setPlayerStringForKey("character selected", itemID);
			GameController.instance.currentCharacterKey = itemID;
		}
		else
		{
			EconomyController.setPlayerStringForKey("slot item selected", itemID);
		}
	}
}
