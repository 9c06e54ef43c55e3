/*
 * Rates the free-gift banner for OfferController on each calculation. While a gift is available it
 * needs showing until it has been shown three times since the last button press, and after that it
 * can merely be shown.
 */
using UnityEngine;
using Ellavex;

public class FreeGiftOffer : OfferPanel
{
	private int showCount;
	
	public override void reset()
	{
		if (EconomyController.freeGiftAvailable() == true)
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
		
		// With no gift ready, a loot-bag roll parsed as a bool and then a roughly even coin flip
		// must both pass.
		bool canShowFreeGift = MathfExtensions.parseBool( LootDropTableController.instance.dropLootFromBag("gameover_offers_show_free_gift_time") );
		if (canShowFreeGift == true && Random.value > 0.5f)
		{
			currentState = OfferPanelShowState.canShow;
		}
		else
		{
			currentState = OfferPanelShowState.doNotShow;
		}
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
