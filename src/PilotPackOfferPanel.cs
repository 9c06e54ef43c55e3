/*
 * Shows and sells the single pack whose ID is set on the component. panelWillMoveIn cancels the
 * panel's move-in when no ID is set, and otherwise labels it with the localized name and the
 * price. buyPackWasPressed hides this panel and hands the purchase to
 * CharacterSelectionController.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over pilot pack banner: shows the pack set in itemPackID and sells it.
/// </summary>
public class PilotPackOfferPanel : MonoBehaviour
{
	public string itemPackID = string.Empty;
	public Text packNameLabel;
	public Text priceLabel;

	void panelWillMoveIn()
	{
		if (string.IsNullOrEmpty(itemPackID))
		{
			GetComponent<PanelMover>().cancelMoveIn();
			return;
		}
		if (packNameLabel != null)
			packNameLabel.text = LocalizationController.stringForKey(itemPackID);
		if (priceLabel != null)
			priceLabel.text = EconomyController.priceStringForItem(itemPackID);
	}

	public void buyPackWasPressed()
	{
		CharacterSelectionController characters = FindObjectOfType<CharacterSelectionController>();
		if (characters == null || string.IsNullOrEmpty(itemPackID))
			return;
		// The panel is hidden by its GameObject name before the purchase starts.
		GameController.instance.hidePanelWithName(name);
		characters.purchasePackFromBanner(itemPackID);
	}
}
