/*
 * Base class for vending panel buttons: each public handler forwards a UI press to a
 * VendingItemController, first calling attachVendor if none is set yet. attachVendor does nothing
 * here; subclasses find their vendor and hand it their labels and buttons. panelWillMoveIn records
 * the instance as lastActive, and the two static properties use it to tell whether navigation
 * focus sits on its carousel or terrain selectable; UINavFrame reads them to hide its highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VendingButtonController : MonoBehaviour
{
    /// <summary>
    /// Set by panelWillMoveIn to the instance whose panel moved in most recently.
    /// </summary>
    public static VendingButtonController lastActive;

    public static bool carouselNavSelected
    {
        get
        {
            var selected = EventSystem.current.currentSelectedGameObject;
            // The null checks stop a null current selection from matching an unassigned
            // selectable, and give false before any panel has moved in.
            return lastActive
                && lastActive.carouselNavSelectable
                && selected == lastActive.carouselNavSelectable;
        }
    }

    public static bool terrainNavSelected
    {
        get
        {
            var selected = EventSystem.current.currentSelectedGameObject;
            return lastActive
                && lastActive.terrainNavSelectable
                && selected == lastActive.terrainNavSelectable;
        }
    }

    public VendingItemController theVendor;
    public Text progressionLabel;
    public Text priceLabel;
    public Text creditsLabel;
    public Text nameLabel;
    public Image itemNameSlug;
    public Text infoLabel;
    public GameObject playButton;
    public GameObject buyButton;
    public GameObject lockButton;
    public GameObject infoButton;
    public GameObject creditsButton;
    public GameObject carouselNavSelectable;
    public GameObject terrainNavSelectable;

    public void panelWillMoveIn()
    {
        if (theVendor == null)
            attachVendor();

        lastActive = this;
    }

    /// <summary>
    /// Subclasses override this to set theVendor; the handlers below need it set before they
    /// forward.
    /// </summary>
    public virtual void attachVendor()
    {
        //OVERRIDE THIS... 

    }

    public void playButtonWasPressed()
    {
        // This lazy attach lets a press arrive before panelWillMoveIn has run.
        if (theVendor == null)
            attachVendor();

        theVendor.playButtonWasPressed();

    }

    public void linkButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.linkButtonWasPressed();
    }

    public void infoButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.infoButtonWasPressed();
    }

    public void infoActionButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.infoActionButtonWasPressed();
    }

    public void infoActionBackButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.infoActionBackButtonWasPressed();
    }

    public void buyButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.buyButtonWasPressed();
    }

    public void buyTicketsButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.buyTicketsButtonWasPressed();
    }

    public void backButtonFromQuestRewardWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.backButtonWasPressedFromQuestReward();
    }

    public void backButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.backButtonWasPressed();
    }

    public void showPrizesFromItemSelector()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.showPrizesFromItemSelector();
    }

    public void showButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        // Terrain is halted before the vendor shows its item.
        TerrainMachine.instance.haltTerrain();

        theVendor.showButtonWasPressed();
    }

    public void upgradeButtonWasPressed()
    {
        if (theVendor == null)
            attachVendor();

        theVendor.upgradeButtonWasPressed();
    }
}
