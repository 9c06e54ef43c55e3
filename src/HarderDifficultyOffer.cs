/*
 * Offers a move to a harder difficulty, alone on screen. On Easy or Medium it needs boss kills in
 * two separate eligible calculations, and on Hard it needs two or more bosses in one round. Other
 * difficulties never qualify. Showing it restarts both the countdown and the boss-kill memory.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HarderDifficultyOffer : OfferPanel
{
	private int offerShowCountdown;
	public Text difficultyOfferText;
	public string locKey;
	private bool killedBossPreviously;

	public override void reset()
	{
		currentState = OfferPanelShowState.doNotShow;
		// The countdown is decremented before the check, so after offerWasShown sets it to three
		// the next two resets are skipped.
		offerShowCountdown--;
		
		if (offerShowCountdown > 0)
		{
			return;
		}
		
		if (DifficultyController.instance.currentDifficulty == DifficultyLevel.Easy || DifficultyController.instance.currentDifficulty == DifficultyLevel.Medium)
		{
			if (EconomyController.instance.bossesKilledThisRound > 0)
			{
				// The first eligible calculation with a boss kill only arms this flag; a later one
				// with a kill triggers the offer.
				if (killedBossPreviously == false)
				{
					killedBossPreviously = true;
				}
				else
				{
					currentState = OfferPanelShowState.needsToShow;
				}
			}
		}
		else if (DifficultyController.instance.currentDifficulty == DifficultyLevel.Hard)
		{
			if (EconomyController.instance.bossesKilledThisRound >= 2)
			{
				currentState = OfferPanelShowState.needsToShow;
			}
		}		
		
		if (currentState == OfferPanelShowState.needsToShow)
		{
			// Fills the "<1>" slot of the localized text with the higher difficulty's label,
			// looked up as DIFFICULTY_LABEL_ plus its upper-cased name.
			difficultyOfferText.text = LocalizationController.stringForKey(locKey).Replace("<1>", LocalizationController.stringForKey("DIFFICULTY_LABEL_" + DifficultyController.instance.getHigherDifficulty().ToString().ToUpper()));
		}
	}

	public override void offerButtonWasPressed()
	{
		GameController.instance.menuController.showDifficultiesFromGameOver();
	}

	public override bool mustBeAlone()
	{
		return true;
	}

	public override void offerWasShown()
	{
		offerShowCountdown = 3;
		killedBossPreviously = false;
	}
}
