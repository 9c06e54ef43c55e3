/*
 * Slot-item variant of the vending buttons: attachVendor binds to the scene's SlotItemController
 * and hands it the shared buttons and labels. It then hands over the slot-only widgets, namely the
 * disabled buttons and price, ticket price, rent label, currency banners and the
 * not-enough-currency panel.
 */
using UnityEngine;
using UnityEngine.UI;


public class VendingButtonControllerItem : VendingButtonController 
{
    public GameObject disabledCoinButton;
    public GameObject disabledAdButton;
    public Text disabledPriceLabel;
    public Text ticketsPriceLabel;
    public Text rentLabel;
    public GameObject coinsBanner;
    public GameObject ticketsBanner;
    public NotEnoughCurrencyPanel currencyErrorPanel;

    public override void attachVendor()
    {
        theVendor = GameObject.FindObjectOfType<SlotItemController>();
        theVendor.progressionLabel = progressionLabel;
        theVendor.playButton = playButton;
        theVendor.buyButton = buyButton;
        theVendor.infoButton = infoButton;
        theVendor.lockButton = lockButton;
        theVendor.priceLabel = priceLabel;

        // theVendor is typed as the base class, so this cast reaches the slot-only fields; the
        // object came from FindObjectOfType<SlotItemController>, so the cast matches it.
        SlotItemController slotItemController = theVendor as SlotItemController;
        slotItemController.disabledCoinButton = disabledCoinButton;
        slotItemController.disabledAdButton = disabledAdButton;
        slotItemController.disabledPriceLabel = disabledPriceLabel;
        slotItemController.ticketsPriceLabel = ticketsPriceLabel;
        slotItemController.rentLabel = rentLabel;
        slotItemController.coinsBanner = coinsBanner;
        slotItemController.ticketsBanner = ticketsBanner;
        slotItemController.currencyErrorPanel = currencyErrorPanel;
    }
}
