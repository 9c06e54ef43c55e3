/*
 * Forces the secret-unlock banner, alone, whenever a secret character id is saved and that
 * character is still locked.
 */
using UnityEngine;

public class SecretUnlockOffer : OfferPanel
{
	
	public override void reset()
	{
		MDebug.LogPink("SECRET UNLOCK RESET!!");
		currentState = OfferPanelShowState.doNotShow;
		string characterID = EconomyController.playerStringForKey("SecretUnlockCharacterID");
		
		if (characterID == null)
		{
			return;
		}
		
		if (EconomyController.itemIsUnlocked(characterID)==true)
		{
			return;
		}
		
		MDebug.LogPink("SECRET UNLOCK READY!! "+characterID);
		currentState = OfferPanelShowState.mustShow;
	}
	
	public override bool mustBeAlone()
	{
		return true;
	}
	
	
	public override void offerButtonWasPressed()
	{
		// Pressing clears the state at once and passes the saved id to the coin machine's
		// secret-unlock display when a coin machine exists.
		currentState = OfferPanelShowState.doNotShow;
		PrizeController pc = PrizeController.coinMachine;
		string characterID = EconomyController.playerStringForKey("SecretUnlockCharacterID");
		
		if (pc != null)
		{
			pc.showSecretUnlock(characterID);
		}
	}
}
