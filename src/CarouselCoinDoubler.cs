/*
 * A carousel slot for the coin doubler. It fills the name and info fields from localized keys,
 * hides the name slug, and shows level icons when vertical progression is on. The info button
 * opens a dedicated panel, and confirming closes that panel before buying.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselCoinDoubler : CarouselItemSlot {


	public override void updateInfoFields(Text nameField, Text specialInfoField, GameObject linkButton, Image linkButtonImage, GameObject linkButtonLabel, Text creditsLabel, GameObject creditsButton, Image itemNameSlug, GameObject levelParent){
		nameField.text = LocalizationController.stringForKey(itemIdKey);
		specialInfoField.text = LocalizationController.stringForKey(secretInfoKey);
		itemNameSlug.enabled = false;
		
		// Skipped when no level parent is passed or progression is off. In that case the level
		// parent keeps whatever active state it had.
		if(levelParent != null && SingletonMono<VerticalProgressionController>.instance.TurnVerticalProgressionOn){
			levelParent.GetComponent<CharacterLevelUI>().fillIcons(headMeta.level);
			levelParent.SetActive(true);
		}
	}

	public override void infoButtonWasPressed(VendingItemController controller){
		base.infoButtonWasPressed(controller);
		GameController.instance.showPanelWithName("CoinDoublerInfoPanel", 0.1f);
	}
	
	public override void infoActionButtonWasPressed(VendingItemController controller){
		// Runs the back handler first, which hides the info panel, then buys this slot with null
		// for the two remaining arguments.
		infoActionBackButtonWasPressed(controller);
		controller.purchaseItem(this, null, null);
	}
	
	public override void infoActionBackButtonWasPressed(VendingItemController controller){
		base.infoActionBackButtonWasPressed(controller);
		GameController.instance.hidePanelWithName("CoinDoublerInfoPanel");
	}



}
