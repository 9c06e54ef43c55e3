/*
 * Forces the buy-the-try banner, alone, while a character tryout is active, choosing its panel
 * from the saved tryCharacterCountdown. Otherwise it stays hidden with only its own panel listed.
 */
using UnityEngine;
using System;

public class TryCharacterOffer : OfferPanel
{
	
	public override void reset()
	{
		// Rebuilt on every reset so that a panel from an earlier calculation never lingers.
		panelsToShow.Clear();
		currentState = OfferPanelShowState.doNotShow;
		
		if (inTheMiddleOfCharacterTryout() == false)
		{
			panelsToShow.Add(GetComponent<PanelMover>());
			return;
		}

		currentState = OfferPanelShowState.mustShow;
		int tracker = EconomyController.playerIntForKey("tryCharacterCountdown", 0);

		// A count of 0 picks panel _0, 1 picks _1 and anything above 1 picks _2. A negative count
		// adds no panel, yet the state stays mustShow.
		if (tracker == 0)
		{
			MDebug.LogRed("SHOWOFFERS : GAME OVER Buy the Try "+tracker);
			PanelMover firstTryOffer = GameController.instance.interfacePanels.panelWithName("GameOverBuyTheTry_0");
			panelsToShow.Add(firstTryOffer);
		}
		else if (tracker == 1)
		{
			MDebug.LogRed("SHOWOFFERS : GAME OVER Buy the Try "+tracker);
			PanelMover finalTryOffer = GameController.instance.interfacePanels.panelWithName("GameOverBuyTheTry_1");
			panelsToShow.Add(finalTryOffer);
		}
		else if (tracker > 1)
		{
			MDebug.LogRed("SHOWOFFERS : GAME OVER Buy the Try "+tracker);
			PanelMover secondChanceOffer = GameController.instance.interfacePanels.panelWithName("GameOverBuyTheTry_2");
			panelsToShow.Add(secondChanceOffer);
		}

	}
	
	public override bool mustBeAlone()
	{
		return true;
	}
	
	private bool inTheMiddleOfCharacterTryout()
	{		
			// The string save will default to null nothing has been saved or none loaded in from the cloud and written to local preferences
			string tryingOutCharacter = EconomyController.playerStringForKey("currentTryCharacterKey");
			
			// Empty, or "none" in any letter case, also means no tryout.
			if (tryingOutCharacter == null || tryingOutCharacter.Length == 0 || tryingOutCharacter.ToLower() == "none")
			{
				return false;
			}
			return true;
	}
}
