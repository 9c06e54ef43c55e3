/*
 * Runs the coin shop panel. bootstrap registers every SKU as a consumable in-app purchase and
 * builds one ShopEntry per SKU; Show and Hide move the panels and controller navigation in and
 * out; BuySKU starts a purchase. A successful purchase credits coins to the wallet, refreshes that
 * SKU's entry and, half a second later, plays a coin explosion on an overlay. Show records whether
 * the shop was opened from the fitout screen, so Hide can return there instead of only hiding its
 * own panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

[ExecuteInEditMode]
public class CoinShop : SingletonMono<CoinShop>, IVariableDefaultSelectable
{
	public List<ShopSKU> SKUs;
	public Transform entryParent;
	public ShopEntry entryPrefab;
	public RawImage coinExplodeOverlay;
	public GameObject carouselShareButton;
	protected bool showing, carouselShareButtonWasVisible, cameFromFitout;
	protected PanelHelper panel;
	int coinsToAward;
	public string coinID = "coin";
	
	#region IVariableDefaultSelectable
	List<ShopEntry> entries = new List<ShopEntry>();
	internal List<Selectable> entryButtons = new List<Selectable>();
	/// <summary>
	/// Controller focus starts on the first shop entry, or on nothing when bootstrap has not
	/// created any.
	/// </summary>
	public Selectable defaultSelectable
	{
		get { 
			return entries != null && entries.Count > 0
				? entries[0].button
				: null;}
	}
	#endregion
	
	#region Setup
   public void bootstrap()
   {
		for(int i = 0; i < SKUs.Count; i++)
		{
			EconomyController.instance.addIAP("consumable", SKUs[i].name);
			var entry = Instantiate(entryPrefab, entryParent, false);
			entry.SetSKU(SKUs[i]);
			entries.Add(entry);
			entryButtons.Add(entry.button);
		}
   }
    #endregion
	
	public void Show()
	{
		coinExplodeOverlay.gameObject.SetActive(false);
		// Repeated Show calls are ignored until Hide clears the flag.
		if(showing)
		{
			MDebug.Log("Can't show coin shop; already visible");
			return;
		}
		
		showing = true;
		if(GameController.instance.interfacePanels.panelIsShowing("FitoutBottomButtons"))
		{
			cameFromFitout = true;
			// The tickets and coins panels stay on screen while the rest of the fitout panels move
			// out.
			GameController.instance.menuController.suppressPanelNextMoveOut("TicketsPanel");
			GameController.instance.menuController.suppressPanelNextMoveOut("CoinsPanel");
			GameController.instance.moveOutAllPanels();
		}
		else
		{
			cameFromFitout = false;
			GameController.instance.hidePanelWithName("NotEnoughCoinsPanel");
		}
		
		GameController.instance.showPanelWithName("CoinShop", 0);
		GameController.instance.showPanelWithName("CoinBackdrop", 0);
				
		var buttons = new List<Selectable>();
		// Navigation order is the back button first, then each entry's button in SKU order.
		buttons.Add(GetComponentInChildren<BackButton>(true).GetComponent<Button>());
		for(int i = 0; i < entries.Count; i++)
		{
			entries[i].UpdatePriceDisplay();
			buttons.Add(entries[i].GetComponentInChildren<Button>());
		}
		
		GoldenTicketShop.SetNavigationSequence(buttons, false, true);
		
		// Visibility is remembered so Hide can put the share button back as it was.
		carouselShareButtonWasVisible = carouselShareButton.activeSelf;
		carouselShareButton.SetActive(false);
	}

	public void Hide()
	{
		showing = false;
		// The fitout path returns before the share button is restored and without hiding the shop
		// panels here.
		if(cameFromFitout)
		{
			cameFromFitout = false;
			GameController.instance.showFitOutScreen();
			return;
		}
		else
		{
			coinExplodeOverlay.gameObject.SetActive(false);
			GameController.instance.hidePanelWithName("CoinShop");
			GameController.instance.hidePanelWithName("CoinBackdrop");
		}
		carouselShareButton.SetActive(carouselShareButtonWasVisible);
	}
	
	public ShopSKU SKUWithID(string id)
	{
		for(int i = 0; i < SKUs.Count; i++)
		{
			if(SKUs[i].name == id)
				return SKUs[i];
		}
		
		return null;
	}
	
	public ShopEntry EntryForSKU(ShopSKU sku)
	{
		for(int i = 0; i < entries.Count; i++)
		{
			if(entries[i].sku == sku)
				return entries[i];
		}
		
		return null;
	}
	
	#region Transactions
	
	public void BuySKU(ShopSKU sku)
	{
		if(!EnvironmentController.boolForKey("useCoinsForIAPs"))
		{
			// The dark drop panel stays up until ShowCoinExplosion hides it.
			GameController.instance.showPanelWithName("darkDropTickets", 0f);
		}
	
		coinExplodeOverlay.raycastTarget = true;
		EconomyController.instance.inAppPurchase(sku.name, HandleSuccessfulPurchase, 
			(id)=> {
				GameController.instance.showPanelWithName("PurchaseTicketsErrorPanel", 0f);
			}
		);
	}
	
	void HandleSuccessfulPurchase(string id)
	{
		var sku = SKUWithID(id);
		
		MDebug.LogLtBlue("Successfully purchased shop SKU: " + id);
		
		// Every item whose ID matches coinID is credited. With several coin items the wallet gets
		// their sum, but coinsToAward keeps only the last count. Example: one "coin" item with
		// count 500 adds 500 and sets coinsToAward to 500. The int cast drops any fractional part
		// of a count.
		for(int i = 0; i < sku.items.Count; i++)
		{
			MDebug.Log("SKU item: " + sku.items[i].itemID + "; count: " + sku.items[i].count);
			if(sku.items[i].itemID.stringsMatch(coinID))
			{
				EconomyController.incrementWallet((int)sku.items[i].count);
				coinsToAward = (int)sku.items[i].count;
			}
		}
		
		EntryForSKU(sku).UpdatePurchasable();
		
		// The explosion starts 0.5 s after the purchase callback.
		AnimationHelper.playAfterDelay(this, 0.5f, ShowCoinExplosion);
	}
	
	void ShowCoinExplosion()
	{
		var exploder = FindObjectOfType<BonusCoinExploder>();
		// Hidden whether or not an exploder exists; the reward sound also plays in both cases.
		GameController.instance.hidePanelWithName("darkDropTickets");
		if(exploder != null)
		{
			coinExplodeOverlay.gameObject.SetActive(true);
			exploder.explodeCoinShop(coinsToAward,
				() => {coinExplodeOverlay.gameObject.SetActive(false);}
			);
			// The overlay shows the exploder's render texture and is turned off again by the
			// explosion's completion callback.
			coinExplodeOverlay.texture = exploder.displayTexture;
		}
		
		SoundController.playSoundEvent(SoundEventType.ticketReward);
	}
	#endregion
}
