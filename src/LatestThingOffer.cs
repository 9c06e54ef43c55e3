/*
 * Lists the sign-up banner as an optional pick until the saved sign-up flag is set, and never on
 * the PC version. After each showing it sits out the next four calculations: the countdown goes 5,
 * then 4, 3, 2 and 1, and only 0 lets it through.
 */
using UnityEngine;
using Ellavex;

public class LatestThingOffer : OfferPanel
{
	private int offerShowCountdown;
	
	public override void reset()
	{
		currentState = OfferPanelShowState.doNotShow;
		offerShowCountdown--;
		
		if (offerShowCountdown > 0)
		{
			return;
		}
		
		string reward = EconomyController.playerStringForKey("player_has_signed_up_charming");
		bool signedUp = MathfExtensions.parseBool(reward);
				
		if (signedUp == true)
		{
			currentState = OfferPanelShowState.doNotShow;
		}
		else
		{
			currentState = OfferPanelShowState.canShow;
		}
		
		if (EnvironmentController.isPCversion() == true)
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
		offerShowCountdown = 5;
	}
}
