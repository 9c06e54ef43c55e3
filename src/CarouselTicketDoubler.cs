/*
 * A slot for the ticket doubler, with a fixed gold-colored name and its own info panel. Its info
 * action restores the character-select UI and then asks the vending controller to buy this item.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselTicketDoubler : CarouselItemSlot
{
	public override void updateInfoFields(Text nameField, Text specialInfoField, GameObject linkButton, Image linkButtonImage, GameObject linkButtonLabel, Text creditsLabel, GameObject creditsButton, Image itemNameSlug, GameObject levelParent)
    {
        // Ignores the lock state and the link and credits fields that the base method fills in.
        nameField.text = "<color=#FEEA00FF>" + LocalizationController.stringForKey("goodguy_missions_goldpiggy") + "</color>";
        specialInfoField.text = LocalizationController.stringForKey(this.secretInfoKey);
        itemNameSlug.enabled = showAsGoldVariant;
        if (levelParent != null && SingletonMono<VerticalProgressionController>.instance.TurnVerticalProgressionOn)
        {
            levelParent.GetComponent<CharacterLevelUI>().fillIcons(headMeta.level);
            levelParent.SetActive(true);
        }
    }

    public override void infoButtonWasPressed(VendingItemController controller)
	{
		base.infoButtonWasPressed(controller);
        GameController.instance.showPanelWithName("TicketDoublerInfoPanel", 0.1f);
    }

    public override void infoActionButtonWasPressed(VendingItemController controller)
	{
        // Restores the selection UI and hides the info panel before the purchase starts.
        this.infoActionBackButtonWasPressed(controller);
        controller.purchaseItem(this, null, null);
    }

    public override void infoActionBackButtonWasPressed(VendingItemController controller)
	{
        base.infoActionBackButtonWasPressed(controller);
        GameController.instance.hidePanelWithName("TicketDoublerInfoPanel");
    }
}
