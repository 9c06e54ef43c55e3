/*
 * A carousel slot for a head pack. It caches its localized name when the head display refreshes,
 * and shows that name with empty info and no link button. Info, confirm and back follow the same
 * pattern as other slots, using the new pilot info panel. Selecting it starts animations under the
 * mount point, stores the item id in the environment, and notifies ancestors.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselHeadPack : CarouselItemSlot {

	/// <summary>
	/// Holds null until updateHeadDisplay runs, so info fields filled before then get no name.
	/// </summary>
	private string nameString;

	/// <summary>
	/// For example, a value naming a head's itemIdKey places this pack just left of that head.
	/// </summary>
	public string appearBeforeHead;		// use the itemIdKey of a CarouselHead that is in another CarouselPanel. appears to the LEFT of that item

	public override void updateHeadDisplay()
	{
		nameString = LocalizationController.stringForKey(itemIdKey);
	}


	public override void updateInfoFields(Text nameField, Text specialInfoField, GameObject linkButton, Image linkButtonImage, GameObject linkButtonLabel, Text creditsLabel, GameObject creditsButton, Image itemNameSlug, GameObject levelParent){
		nameField.text = nameString;
		specialInfoField.text = string.Empty;
		linkButton.SetActive(false);
	}

	public override void infoButtonWasPressed(VendingItemController controller){
		base.infoButtonWasPressed(controller);
		GameController.instance.showPanelWithName("NewPilotInfoPanel", 0.1f);
	}
	

	public override void infoActionButtonWasPressed(VendingItemController controller){
		// Hides the info panel through the back handler, then buys this slot.
		infoActionBackButtonWasPressed(controller);
		controller.purchaseItem(this, null, null);
	}
	
	public override void infoActionBackButtonWasPressed(VendingItemController controller){
		base.infoActionBackButtonWasPressed(controller);
		GameController.instance.hidePanelWithName("NewPilotInfoPanel");
	}

	public override void carouselSlotWasSelected(){
		mountPoint.BroadcastMessage("startAnimation",SendMessageOptions.DontRequireReceiver);
		// Stores this slot's item id in the environment, paired with the CarouselHeadPackItemID
		// string.
		EnvironmentController.addEnvironmentValueForKey(itemIdKey,"CarouselHeadPackItemID");
		// Passes this slot upward so parent components can react to the new selection.
		SendMessageUpwards("carouselSelectionDidChange",this);
	}

	/// <summary>
	/// The parameter shadows the field of the same name, so the id passed in is used. An id with no
	/// character info leaves headMeta unchanged.
	/// </summary>
	public void workOutCharacterBlock(string itemIdKey) {
		CharacterMeta info = SpecialCharacterController.instance.getCharacterInfo(itemIdKey);
		if(info != null) {
			headMeta.characterBlock = info.characterBlock;
		}
	}
}
