/*
 * Offers a pilot item pack alone, only when the StarterPackStopShowing flag parses as true. It
 * keeps one pack on offer across sessions by saving its id and showing count. It draws a new pack
 * after two showings or once the current one is no longer worth unlocking.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class PilotPackOffer : OfferPanel, IMultiButtonBanner
{
	private int timesShown;
	private string itemId = string.Empty;
    public PilotPackOfferPanel panel;
	public Selectable[] orderedBannerButtons;
    private string lastPackOfferedKey = "LastPilotPackOffered";
	
	public Selectable[] GetOrderedBannerButtons()
	{
		return orderedBannerButtons;
	}

	public override void reset()
	{
        currentState = OfferPanelShowState.doNotShow;

        string reward = EconomyController.playerStringForKey("StarterPackStopShowing");
        bool stopShowing = MathfExtensions.parseBool(reward);

        if (!stopShowing)
            return;

        // Re-apply previously offered (and potentially not seen) pilot packs.
        string prevPack = EconomyController.playerStringForKey(lastPackOfferedKey, string.Empty);
        if(!string.IsNullOrEmpty(prevPack))
        {
            // Expects the "id|count" form written by offerWasShown. For example, "X|1" means pack
            // X shown once, which is below two, so it is offered again.
            string[] packInfo = prevPack.Split('|');
            itemId = packInfo[0];
            timesShown = int.Parse(packInfo[1]);

            if (timesShown < 2 && EconomyController.worthUnlockingPilotPack(itemId))
            {
                this.panel.itemPackID = itemId;
                currentState = OfferPanelShowState.wantsToShow;
                return;
            }
        }

        string packNumber = "itempack_starter_01";
        // A fresh pick starts at zero showings; with no pack worth offering the state stays
        // doNotShow.
        itemId = EconomyController.instance.randomItemPackWorthOffering(packNumber);
        timesShown = 0;

        if (string.IsNullOrEmpty(itemId))
            return;

        this.panel.itemPackID = itemId;
        currentState = OfferPanelShowState.wantsToShow;
	}

	public override bool mustBeAlone()
	{
		return true;
	}

	public override void offerWasShown()
	{
        // Saving after each showing lets reset resume the same pack: "X|1" becomes "X|2", and
        // after that reset picks a new pack.
        timesShown++;
        string result = itemId + "|" + timesShown;
        EconomyController.setPlayerStringForKey(lastPackOfferedKey, result);
	}
}
