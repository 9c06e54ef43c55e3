/*
 * Shows a panel offering a character for purchase. On the first show after a reset it picks a head
 * and loads it into the scene's HeadDisplayRenderer, then fills the image, price and title from
 * that renderer. The choice is kept across later shows until a game-over notification calls
 * resetPanel. purchaseCharacter buys the displayed head and, when giveBonusCoins is set, passes a
 * callback that explodes the configured number of bonus coins.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class DailyMissionCharacterPurchasePanel : SingletonMono<DailyMissionCharacterPurchasePanel>
{
	public RawImage displayImage;
	public Text priceLabel;
	public Text titleLabel;
	protected HeadDisplayRenderer theHeadDisplay;
	public bool useTryCharacter;
	public bool giveBonusCoins;

	/// <summary>
	/// True until a head has been chosen; set again on game over so the next show picks a fresh
	/// offer.
	/// </summary>
	private bool firstrun = true;


	#region Setup
	public void Start()
	{
		NotificationServer.instance.addObserver(gameObject, "GameOverNotification", gameOverNotification);
	}

	public void gameOverNotification(object note)
	{
		resetPanel ();
	}
	#endregion

	#region PanelInterface
	public void show(string pilotID, float delay)
	{
		GameController.instance.showPanelWithName(name, delay);
		var canBuy = GameController.instance.internetIsAvailable && EconomyController.platformSupportsIAPs();

		if (firstrun) {
			MDebug.Log ("bloop");
			theHeadDisplay = FindObjectOfType<HeadDisplayRenderer> ();
			// On failure the move-in has already been cancelled and firstrun stays true, so the
			// next show tries again.
			if(!chooseHeadToOffer(theHeadDisplay))
				return;
		}
		firstrun = false;
		// Later shows reuse the renderer and head chosen on the first run.
		loadCharacterImage (theHeadDisplay);
	}

	public void resetPanel()
	{
		firstrun = true;
	}

	public void purchaseCharacter()
	{
		var csc = FindObjectOfType<CharacterSelectionController>();

		System.Action setBonus = () => {
			if (giveBonusCoins) {
				var totalValue = EnvironmentController.intForKey ("bonus coins count");
				var exploder = FindObjectOfType<BonusCoinExploder> ();
				if (exploder != null) {
					exploder.explodeCoins (totalValue);
				}
			}
		};

		// setBonus is only passed on here, not called.
		csc.purchaseFromUnlockBanner(theHeadDisplay.displayedHeadID, setBonus);
	}
	#endregion

	#region HeadHandling
	public virtual void loadCharacterImage(HeadDisplayRenderer headRenderer)
	{
		if(headRenderer == null) return;
		
		displayImage.texture = headRenderer.headSpinTexture;
		priceLabel.text = EconomyController.priceStringForItem(headRenderer.displayedHeadID);
		titleLabel.text = LocalizationController.stringForKey(headRenderer.displayedHeadID);
	}

	/// <summary>
	/// Tries sources in order: the stored try-character key when useTryCharacter is set, then the
	/// current character if it is locked and purchasable, then a random head from
	/// allCharactersToOffer. Returns false and cancels the panel's move-in when there is no
	/// selection controller, when a daily mission is in progress, or when nothing is left to offer.
	/// </summary>
	public bool chooseHeadToOffer(HeadDisplayRenderer headRenderer)
	{
		var csc = FindObjectOfType<CharacterSelectionController>();
		if(csc == null)
		{
			MDebug.LogRed("Cannot find a CharacterSelectionController");
			PanelMover myPanelMover = GetComponent<PanelMover>();
			myPanelMover.cancelMoveIn();
			MDebug.Log ("nope1");
			return false;
		}
		
		if(useTryCharacter)
		{
			var keyToOffer = EconomyController.playerStringForKey("currentTryCharacterKey");
			var slotToOffer = csc.slotForID(keyToOffer);
			headRenderer.activateHead(true);					
			headRenderer.loadupHead(slotToOffer.itemIdKey, false);

			MDebug.Log ("yep1");
			return true;
		}
		if (!EconomyController.itemIsUnlocked (GameController.instance.currentCharacterKey)) {
			if (GameController.instance.currentCharacterKey != null && SpecialCharacterController.instance.characterSettings [GameController.instance.currentCharacterKey].canBePurchased ()) {
				headRenderer.activateHead (true);					
				headRenderer.loadupHead (GameController.instance.currentCharacterKey, false);
				MDebug.Log ("yep2");
				return true;
			} else {
				MDebug.Log ("nope3");
			}
		}

		// This check comes after the current-character check, so with a daily mission active only
		// the current character can be offered, never a random one.
		if (SingletonMono<DailyMissionController>.instance.currentDailyMission != null)
		{
			PanelMover myPanelMover = GetComponent<PanelMover>();
			myPanelMover.cancelMoveIn();
			return false;
		}


		var charMetasToOffer = csc.allCharactersToOffer();

		if(charMetasToOffer.Count == 0)
		{
			MDebug.LogRed("There are no heads left to buy");
			PanelMover myPanelMover = GetComponent<PanelMover>();
			myPanelMover.cancelMoveIn();
			MDebug.Log ("nope2");
			return false;
		}
		var charMetaToOffer = charMetasToOffer.randomElement();	
		headRenderer.activateHead(true);					
		headRenderer.loadupHead(charMetaToOffer.characterID, false);
		MDebug.Log ("yep3");
		return true;
	}

	#endregion


}
