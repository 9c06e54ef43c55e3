/*
 * Rates the prize-machine banner. When the wallet or the pending gift amount strictly exceeds the
 * mystery box cost, it needs showing for its first three showings since a button press. Otherwise
 * it can merely be shown.
 */
using UnityEngine;

public class WinPrizeOffer : OfferPanel
{
	private int showCount;

	public override void reset()
	{
		int costPrize = EnvironmentController.intForKey("mystery box cost");
		bool canAffordPrize = EconomyController.playerWallet() > costPrize || EconomyController.instance.soonToBeGiftWalletAmount > costPrize;
		
		if (canAffordPrize == true)
		{
			if (showCount > 2)
			{
				currentState = OfferPanelShowState.canShow;
			}
			else
			{
				currentState = OfferPanelShowState.needsToShow;
			}			
			return;
		}
		currentState = OfferPanelShowState.canShow;
	}
	
	public override bool mustBeAlone()
	{
		return false;
	}
	
	public override void offerWasShown()
	{
		showCount ++;
	}
	
	public override void offerButtonWasPressed()
	{
		showCount = 0;
	}
}
