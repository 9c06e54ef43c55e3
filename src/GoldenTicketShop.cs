/*
 * Runs an in-app purchase shop for ticket packs. bootstrap registers each configured SKU with the
 * economy and builds one entry per SKU. Show and Hide open and close the shop panels. BuySKU
 * starts a purchase whose success callback grants the SKU's items and then plays a ticket burst.
 * The showing and cameFromFitout flags link Show to Hide, so Hide can return to either the fit-out
 * screen or the earlier panels and share-button state, and ticketsToAward passes the count from
 * the purchase handler to the delayed explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;
using Ellavex;
using SP = Ellavex.SystemHelper;

public class GoldenTicketShop : SingletonMono<GoldenTicketShop>, IVariableDefaultSelectable {
	/// <summary>
	/// Each purchased SKU item is compared against this ID with stringsMatch to decide whether it
	/// is a golden ticket; every item is also checked against the special characters.
	/// </summary>
	public string goldenTicketID = "goldenTicket";
	public List<ShopSKU> SKUs;
	public Transform entryParent;
	public ShopEntry entryPrefab;
	PanelHelper myPanelHelper;
	public RawImage coinExplodeOverlay;
	public GameObject carouselShareButton;
	bool showing;
	bool carouselShareButtonWasVisible;
	/// <summary>
	/// Set by Show when the fit-out bottom buttons were on screen; Hide reads it to choose its
	/// return path and then clears it.
	/// </summary>
	bool cameFromFitout;
	/// <summary>
	/// Overwritten for each ticket item in a SKU, so the explosion shows the last ticket item's
	/// count, while every ticket item is credited.
	/// </summary>
	int ticketsToAward;
	internal List<Selectable> entryButtons = new List<Selectable>();
	List<ShopEntry> entries = new List<ShopEntry>();
	
	/// <summary>
	/// Returns the first entry's button, or null until bootstrap has created entries.
	/// </summary>
	public Selectable defaultSelectable {
		get {
			if(entries != null && entries.Count > 0) return entries[0].button;
			return null;
		}
	}
	
	/// <summary>
	/// Must run before Show, because Show and the lookups work only on the entries built here; each
	/// call appends another full set of entries and IAP registrations.
	/// </summary>
	public void bootstrap(){
		for(int i=0; i<SKUs.Count; i++){
			EconomyController.instance.addIAP("consumable", SKUs[i].name);
			ShopEntry newEntry = Instantiate(entryPrefab, entryParent, false) as ShopEntry;
			newEntry.SetSKU(SKUs[i]);
			entries.Add(newEntry);
			entryButtons.Add(newEntry.button);
		}
	}
	
	public void Show(){
		coinExplodeOverlay.gameObject.SetActive(false);
		// This returns before showing is set, so the shop never counts as open in an itch.io
		// build.
		if(EnvironmentController.marketplace() == EnvironmentMarketplace.itchio){ MDebug.Log("Can't show ticket shop - no IAPs in itch.io version"); return; }
		if(showing){ MDebug.Log("Can't show ticket shop; already visible"); return; }
		showing = true;
		
		// From fit-out, the tickets and coins panels are exempted from the next move-out before
		// every panel moves out; otherwise only the not-enough-tickets prompt is hidden.
		if(GameController.instance.interfacePanels.panelIsShowing("FitoutBottomButtons")){
			cameFromFitout = true;
			GameController.instance.menuController.suppressPanelNextMoveOut("TicketsPanel");
			GameController.instance.menuController.suppressPanelNextMoveOut("CoinsPanel");
			GameController.instance.moveOutAllPanels();
		} else {
			cameFromFitout = false;
			GameController.instance.hidePanelWithName("NotEnoughTicketsPanel");
		}
		
		GameController.instance.showPanelWithName("GoldenTicketShop");
		GameController.instance.showPanelWithName("PurpleBackdrop2");
		
		// The back button comes first, then each entry's button in list order, chained vertically;
		// keepCurrent is false, so any earlier links on these buttons are cleared first; prices
		// are refreshed on every Show.
		List<Selectable> navOrder = new List<Selectable>();
		navOrder.Add(GetComponentInChildren<BackButton>(true).GetComponent<Button>());
		for(int c=0; c<entries.Count; c++){
			entries[c].UpdatePriceDisplay();
			navOrder.Add(entries[c].GetComponentInChildren<Button>());
		}
		SetNavigationSequence(navOrder, false);
		
		// Hide restores this saved visibility on the non-fit-out path.
		carouselShareButtonWasVisible = carouselShareButton.activeSelf;
		carouselShareButton.SetActive(false);
		SegmentController.openedGoldenTicketScreen();
		
	}
	
	public void Hide(){
		showing = false;
		
		// On the fit-out path this method hides no panels and does not restore the share button
		// itself; it only calls showFitOutScreen.
		if(cameFromFitout){
			cameFromFitout = false;
			GameController.instance.showFitOutScreen();
		} else {
			coinExplodeOverlay.gameObject.SetActive(false);
			GameController.instance.hidePanelWithName("GoldenTicketShop");
			GameController.instance.hidePanelWithName("PurpleBackdrop2");
			carouselShareButton.SetActive(carouselShareButtonWasVisible);
		}
	}
	
	/// <summary>
	/// Linear search by SKU name; null when no SKU matches.
	/// </summary>
	public ShopSKU SKUWithID(string id){
		for(int s=0; s<SKUs.Count; s++){
			 if(SKUs[s].name == id){ return SKUs[s]; }
		}
		return null;
	}
	
	/// <summary>
	/// Compares by reference, so only SKU objects taken from SKUs (as SetSKU received them) are
	/// found; null otherwise.
	/// </summary>
	public ShopEntry EntryForSKU(ShopSKU sku){
		for(int e=0; e<entries.Count; e++){
			if(entries[e].sku == sku){
				return entries[e];
			}
		}
		return null;
	}
	
	public void BuySKU(ShopSKU sku){
		if(!EnvironmentController.boolForKey("useCoinsForIAPs")){
			// Using real money, show loading screens while we wait for SKU transaction
			GameController.instance.showPanelWithName("darkDropTickets");
		}
		// Once the overlay is active, it catches pointer input over the UI behind it.
		coinExplodeOverlay.raycastTarget = true;
		EconomyController.instance.inAppPurchase(sku.name, HandleSuccessfulPurchase, (string id) => {
			// Failed! 
			GameController.instance.showPanelWithName("PurchaseTicketsErrorPanel");
		});
	}
	
	/// <summary>
	/// Every item in the SKU goes through two checks: a golden-ticket match credits tickets and
	/// updates the player segment, and any special character with the same ID is unlocked if still
	/// locked. For example, a SKU holding goldenTicket x10 plus one character item credits 10
	/// tickets and unlocks that character.
	/// </summary>
	void HandleSuccessfulPurchase(string id){
		ShopSKU sku = SKUWithID(id);
		MDebug.LogLtBlue("Successfully purchased shop SKU: " + id);
		for(int i=0; i<sku.items.Count; i++){
			MDebug.Log("SKU item: " + sku.items[i].itemID + "; count: " + sku.items[i].count);
			if(Ellavex.SystemHelper.stringsMatch(sku.items[i].itemID, goldenTicketID)){
				EconomyController.incrementGoldenTickets(sku.items[i].count, "purchased");
				ticketsToAward = sku.items[i].count;
				
				// Set segment - the player has purchased tickets
				SegmentController.setPlayerInSegment (PlayerSegment.goldenTicketBuyer);
				SegmentController.purchasedGoldenTicketPack();
			}
			
			for(int s=0; s<SpecialCharacterController.instance.orderedCharacters.Count; s++){
				CharacterMeta info = SpecialCharacterController.instance.orderedCharacters[s];
				if(!Ellavex.SystemHelper.stringsMatch(info.characterID, sku.items[i].itemID)){ continue; }
				if(!EconomyController.itemIsUnlocked(info.characterID)){
					EconomyController.unlockItem(info.characterID);
				}
			}
		}
		EntryForSKU(sku).UpdatePurchasable();
		// The burst starts 0.5 s after the entry has refreshed its purchasable state.
		AnimationHelper.playAfterDelay(this, 0.5f, ShowTicketExplosion);
	}
	
	/// <summary>
	/// The loading panel is hidden first. If a BonusCoinExploder exists, the overlay shows its
	/// displayTexture during the burst and is deactivated in the completion callback. The sound
	/// plays in either case.
	/// </summary>
	void ShowTicketExplosion(){
		BonusCoinExploder exploder = FindObjectOfType<BonusCoinExploder>();
		GameController.instance.hidePanelWithName("darkDropTickets");
		if(exploder != null){
			coinExplodeOverlay.gameObject.SetActive(true);
			exploder.explodeTickets(ticketsToAward, () => {
				coinExplodeOverlay.gameObject.SetActive(false);
			});
			coinExplodeOverlay.texture = exploder.displayTexture;
		}
		SoundController.playSoundEvent(SoundEventType.ticketReward);
	}
	
	/// Set navigation on array of selectables from top to bottom, setting main left/right or up/down
	/// If keepCurrent is true (default), specify values only when not null, and only set up/down/left/right (otherwise erase)
	public static void SetNavigationSequence(IEnumerable<Selectable> selectables, bool horizontal, bool keepCurrent=true){
		// Links each element to the one before it. For a vertical list [Back, A, B] this gives
		// Back down A, A up Back, A down B, B up A. The first item's up and the last item's down
		// are left as they were, or cleared when keepCurrent is false.
		Selectable previous = null;
		foreach(Selectable selectable in selectables){
			if(!keepCurrent){
				SetNavigation(selectable, null, null, null, null, false);
			}
			Navigation nav = selectable.navigation;
			if(previous){
				Navigation previousNav = previous.navigation;
				if(horizontal){
					previousNav.selectOnRight = selectable;
					nav.selectOnLeft = previous;
				} else {
					previousNav.selectOnDown = selectable;
					nav.selectOnUp = previous;
				}
				// Navigation is a struct, so the edited copies must be assigned back or the links
				// are lost.
				previous.navigation = previousNav;
				selectable.navigation = nav;
			}
			previous = selectable;
		}
	}

	/// Set position of elements in navigation. If keepCurrent is true (default), specify values only when not null (override existing ones)
	public static void SetNavigation(Selectable selectable, Selectable up, Selectable down, Selectable left, Selectable right, bool keepCurrent = true){
		// With keepCurrent false, every direction is overwritten, null included;
		// SetNavigationSequence relies on this to clear old links.
		Navigation nav = selectable.navigation;
		if(up != null || !keepCurrent){ nav.selectOnUp = up; }
		if(down != null || !keepCurrent){ nav.selectOnDown = down; }
		if(left != null || !keepCurrent){ nav.selectOnLeft= left; }
		if(right != null || !keepCurrent){ nav.selectOnRight = right; }
		selectable.navigation = nav;
	}
}
