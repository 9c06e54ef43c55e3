/*
 * Offers the remove-ads purchase while the player owns no ad removal and a video ad is available.
 * Each eligible calculation wants to show it and, when the countdown runs out, needs to. Pressing
 * the button starts the in-app purchase, with callbacks for success and failure.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class RemoveAdsOffer : OfferPanel
{
	public UnityEngine.UI.Text priceLabel;
	private int offerShowCountdown;


	private static Action<string> afs;

	public override void reset()
	{
		if (EconomyController.playerHasLegacyAdRemoval())
		{
			currentState = OfferPanelShowState.doNotShow;
			return;
		}
		if (EconomyController.playerOwnsAdRemovalIAP())
		{
			currentState = OfferPanelShowState.doNotShow;
			return;
		}
		if (!canShowVideo())
		{
			currentState = OfferPanelShowState.doNotShow;
			return;
		}
		currentState = OfferPanelShowState.wantsToShow;
		
		// The countdown moves only on eligible calculations. It starts at 0, so the first eligible
		// one goes to -1 and needs showing; after a showing sets 3, the next two stay wantsToShow.
		offerShowCountdown--;
		
		if (offerShowCountdown > 0)
		{
			return;
		}
		
		currentState = OfferPanelShowState.needsToShow;


		if (GameController.instance.isDemoBuild() == true)
		{
			currentState = OfferPanelShowState.doNotShow;
		}
	}
	
	public void panelWillMoveIn()
	{
		// Checks video availability again just before the panel moves in, and cancels the move if
		// no video is available.
		if (!AdNetworkController.instance.isVideoAvailable())
		{
			PanelMover pm = GetComponent<PanelMover>();
			pm.cancelMoveIn();
			return;
		}
		priceLabel.text = EconomyController.priceStringForItem("remove_ads_iap");
	}
	
	public override bool mustBeAlone()
	{
		return false;
	}

	public bool canShowVideo()
	{
		if (AdNetworkController.instance.isVideoAvailable())
		{
			MDebug.LogRed("REMOVEADSOFFER : isVideoAvailable: TRUE");
			return true;
		}
		MDebug.LogRed("REMOVEADSOFFER : isVideoAvailable: FALSE");
		return false;
	}
	
	public override void offerWasShown()
	{
		offerShowCountdown = 3;
	}
	
	public override void offerButtonWasPressed()
	{
		offerShowCountdown = 3;
		GameController.instance.showPanelWithName("darkDropTickets");
		EconomyController.instance.inAppPurchase("remove_ads_iap", HandleSuccessfulPurchase, id => {
			GameController.instance.showPanelWithName("PurchaseTicketsErrorPanel");
		});
		
		GameController.instance.hidePanelWithName("GameOverRemoveAds");
	}
	
	void HandleSuccessfulPurchase(string id)
	{
		MDebug.LogLtBlue("Successfully purchased ad removal IAP");
		GameController.instance.showPanelWithName("AdRemovalConfirmPanel", 0.1f);
		EconomyController.unlockItem("remove_ads_iap");
	}
}
