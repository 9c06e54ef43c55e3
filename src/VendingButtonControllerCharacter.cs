/*
 * Character-carousel variant of the vending buttons. attachVendor binds to the
 * CharacterSelectionController found in the scene and copies its label, button and bubble
 * references onto it, so that vendor drives these widgets directly. The other handlers swap the
 * name banner for the level button, open the character detail view for the current selection, and
 * rotate the carousel group that holds the selected item.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class VendingButtonControllerCharacter : VendingButtonController
{
    public GameObject linkButton;
    public Image linkButtonImage;
    public GameObject linkLabel;
    public GameObject shareButton;
    public Text lockedName;
    public GameObject levelButtonObject;
    public GameObject nameBannerObject;
    public CarouselSelector selector;
    public GameObject levelParent;
    public GameObject coinButton;
    public GameObject ticketButton;
    public GameObject prizeArrow;
    public GameObject duplicatePrizeBubble;
    public GameObject uniquePrizeBubble;

    public override void attachVendor()
    {
        // Takes whichever active CharacterSelectionController Unity finds; every assignment below
        // needs one to exist.
        theVendor = GameObject.FindObjectOfType<CharacterSelectionController>();
        theVendor.buttonController = this.gameObject;
        theVendor.progressionLabel = progressionLabel;
        theVendor.playButton = playButton;
        theVendor.buyButton = buyButton;
        theVendor.infoButton = infoButton;
        theVendor.lockButton = lockButton;
        theVendor.priceLabel = priceLabel;
        theVendor.itemNameLabel = nameLabel;
        theVendor.itemNameSlug = itemNameSlug;
        theVendor.itemInfoLabel = infoLabel;
        theVendor.linkButton = linkButton;
        theVendor.linkButtonImage = linkButtonImage;
        theVendor.linkLabel = linkLabel;
        theVendor.shareButton = shareButton;
        theVendor.creditsLabel = creditsLabel;
        theVendor.creditsButton = creditsButton;
        theVendor.levelParent = levelParent;
        theVendor.coinButton = coinButton;
        theVendor.ticketButton = ticketButton;
        theVendor.prizeArrow = prizeArrow;
        theVendor.duplicatePrizeBubble = duplicatePrizeBubble;
        theVendor.uniquePrizeBubble = uniquePrizeBubble;

        string version = EnvironmentController.stringForKey("VerticalProgression");
        // Both parses throw on text that is not a number; the invariant culture reads text like
        // "1.5" the same on any locale.
        float versionF = float.Parse(version, CultureInfo.InvariantCulture);
        string otherVersion = ConfigurationController.majorReleaseVersion();
        float otherF = float.Parse(otherVersion, CultureInfo.InvariantCulture);
    }

    // Method that allows to update the name of the character if the user as bought it.

    public void SetLockedState(bool state, string lockedLabel)
    {
        if (nameBannerObject == null)
            return;
        if (levelButtonObject == null)
            return;


        // true shows the level button and hides the banner; false shows the banner and writes
        // lockedLabel into it, so the label is written only in the false case. Either object being
        // unassigned leaves everything unchanged.
        if (state)
        {
            nameBannerObject.SetActive(false);
            levelButtonObject.SetActive(true);
        }
        else
        {
            nameBannerObject.SetActive(true);
            lockedName.text = lockedLabel;
            levelButtonObject.SetActive(false);
        }
    }

    public void shareButtonWasPressed()
    {
        MDebug.LogPink("WHOOOOO SHARE!!!");
    }

    public void characterNameButtonWasPressed()
    {
        // The carousel is hidden before the detail view opens, and the back context is set to
        // carousel so the detail view returns here.
        theVendor.hide();
        CharacterDetailController vendingController = FindObjectOfType<CharacterDetailController>();
        vendingController.goBackContext = CharacterDetailBackOptions.carousel;
        vendingController.show(theVendor.currentSelectedID());
    }

    public void SwitchVariantButtonWasPressed()
    {
        if(!selector)
        {
            // The selector is looked up lazily, including inactive children, and cached for later
            // presses.
            selector = FindObjectOfType<CharacterSelectionController>().GetComponentInChildren<CarouselSelector>(true);
        }
        // Returns quietly when there is no selector, no selected item, or the item has no
        // CarouselItemGroup above it.
        if(!selector || !selector.selected) return;

        var group = selector.selected.GetComponentInParent<CarouselItemGroup>();
        
        if(!group) return;
        group.Rotate();
    }

}
