/*
 * Asks for a rating after a good-score round once play time passes the configured minutes, except
 * in demo or PC builds. It stays silent for its first two calculations and sits out two more after
 * each showing. It deregisters itself once the current major version is rated.
 */
using UnityEngine;
using Ellavex;

public class RateUsOffer : OfferPanel
{
	private int offerShowCountdown;
	private int resetCountdown = 3;
	public override void reset()
	{
		currentState = OfferPanelShowState.doNotShow;
		resetCountdown--;
		if (resetCountdown > 0)
		{
			return;
		}
		
		offerShowCountdown--;
		if (offerShowCountdown > 0)
		{
			return;
		}
		
		string version = ConfigurationController.majorVersion();
		string reward = EconomyController.playerStringForKey("player_has_rated"+version);
		bool rated = MathfExtensions.parseBool(reward);
		
		if (rated == true)
		{
			OfferController.instance.deregisterOffer(this);
			return;
		}
		
		bool won = GameController.instance.gotGoodScore;
		if (won == true)
		{
			float totalSecondsPlayed = EconomyController.totalPlaySeconds();
			// Config gives minutes, so a value of 10 requires more than 600 seconds of play.
			float minimumTime = EnvironmentController.floatForKey("uiRateUsDelayMinutes")*60f;
			
			
			if (totalSecondsPlayed > minimumTime)
			{
                MDebug.Log("SHOWOFFERS : GameOverRateUs");
				currentState = OfferPanelShowState.needsToShow;
			}
		}
		
		
		if (GameController.instance.isDemoBuild() == true || EnvironmentController.isPCversion() == true)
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
		offerShowCountdown = 3;
	}
}
