/*
 * Offers the starter item pack alone to players with internet on an IAP-capable platform. It
 * deregisters itself once the pack is owned, stopped or no longer worth unlocking. Otherwise it
 * needs showing only after passing the shouldShowStarterPack gate and a one-in-three roll.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Ellavex;

public class StarterPackOffer : OfferPanel, IMultiButtonBanner
{
	private string itemIdKey = "itempack_starter_01";
	public Selectable[] orderedBannerButtons;

	public Selectable[] GetOrderedBannerButtons()
	{
		return orderedBannerButtons;
	}

	public override void reset()
	{

		currentState = OfferPanelShowState.doNotShow;
		if (!GameController.instance.internetIsAvailable || !EconomyController.platformSupportsIAPs())
			return;

		string timerKey = itemIdKey + "_starterpackcountdown";

		if (EconomyController.itemIsUnlocked(itemIdKey))
		{
			OfferController.instance.deregisterOffer(this);
			return;
		}

		string reward = EconomyController.playerStringForKey("StarterPackStopShowing");
		bool stopShowing = MathfExtensions.parseBool(reward);

		if (stopShowing)
		{
			OfferController.instance.deregisterOffer(this);
			return;
		}

		if (!EconomyController.worthUnlockingPilotPack(itemIdKey))
		{
			OfferController.instance.deregisterOffer(this);
			// This is the same flag PilotPackOffer.reset reads before offering pilot packs.
			EconomyController.setPlayerStringForKey("StarterPackStopShowing", "YES");
			return;
		}

		if (!EconomyController.shouldShowStarterPack())
		{
			return;
		}

		// Any Random.value above 0.33 skips, so roughly a third of eligible calculations go on.
		if ( UnityEngine.Random.value > 0.33f)
			return;
		
		currentState = OfferPanelShowState.needsToShow;
		
		if (GameController.instance.isDemoBuild() == true)
		{
			currentState = OfferPanelShowState.doNotShow;
		}
	}
	
	public override bool mustBeAlone()
	{
		return true;
	}
	
	public override void offerWasShown()
	{
		DateTime currentDate = CloudTime.UtcTime().ToLocalTime();
		EconomyController.setPlayerStringForKey("StarterPackLastTimeShown", currentDate.ToString());
		int timesShown = EconomyController.playerIntForKey("TimesStarterPackShown");
		timesShown++;
		EconomyController.setPlayerIntForKey("TimesStarterPackShown", timesShown);
		
		// The fourth showing writes the stop flag that reset checks.
		if (timesShown >= 4)
		{
			EconomyController.setPlayerStringForKey("StarterPackStopShowing", "YES");
		}

	}
}
