/*
 * Equips boosts through stateKey, which holds the ID of the equipped boost. activateBuyButton sets
 * buttons and labels from SpecialCharacterController's prices and the wallet. A coin purchase
 * unlocks the boost for a limited time, and a ticket purchase unlocks it for good. Both purchases
 * go through equip, which saves the ID, posts UsedBoostWithIDFromUpgradeScreen and refreshes the
 * selection. Play stores the selection only when it is unlocked, then hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boost carousel. Boosts are rented for coins (a limited-time unlock) or bought for tickets;
/// Play equips the selected boost in the "slot item selected" slot.
/// </summary>
public class SlotItemController : VendingItemController
{
	public GameObject disabledCoinButton;
	public GameObject disabledAdButton;
	public GameObject coinsBanner;
	public GameObject ticketsBanner;
	public Text disabledPriceLabel;
	public Text ticketsPriceLabel;
	public Text rentLabel;
	public NotEnoughCurrencyPanel currencyErrorPanel;
	/// <summary>
	/// Filled by allItemIDs and never cleared, so each read only appends missing IDs: carousel
	/// items first, then config-enabled ones.
	/// </summary>
	List<string> itemIDs = new List<string>();

	/// <summary>
	/// The carousel's items and every item the config enabled.
	/// </summary>
	public List<string> allItemIDs
	{
		get
		{
			for (int i = 0; i < allItems.Count; i++)
				addItemID(allItems[i].itemIdKey);
			List<string> enabled = SpecialCharacterController.instance.enabledItems;
			for (int i = 0; i < enabled.Count; i++)
				addItemID(enabled[i]);
			return itemIDs;
		}
	}

	void addItemID(string itemID)
	{
		if (!string.IsNullOrEmpty(itemID) && !itemIDs.Contains(itemID))
			itemIDs.Add(itemID);
	}

	public GameObject grabGeoForID(string itemID)
	{
		if (itemID == null)
			return null;
		// Geometry prefabs are matched by name first, then the slot's own geometry.
		if (geometryPrefabs != null)
		{
			GameObject geometry = geometryWithName(itemID);
			if (geometry != null)
				return geometry;
		}
		CarouselItemSlot slot = slotForID(itemID);
		return slot != null ? slot.geometry : null;
	}

	public override void showPanels()
	{
		GameController.instance.showPanelWithName("CoinsPanel", 0);
		GameController.instance.showPanelWithName("TicketsPanel", 0);
		GameController.instance.showPanelWithName("ItemSelectBackButton", 0);
		GameController.instance.showPanelWithName("ItemSelectPanelName", 0);
		GameController.instance.showPanelWithName("ItemSelectPanelButtons", 0);
	}

	public override void activateBuyButton()
	{
		string itemID = currentSelection.itemIdKey;
		int cost = SpecialCharacterController.instance.costForItem(itemID);
		int ticketCost = SpecialCharacterController.instance.ticketCostForItem(itemID);
		// A negative coin cost means the boost is not sold for coins, so it counts as
		// unaffordable.
		bool canAfford = cost >= 0 && EconomyController.playerWallet() >= cost;

		// Play, lock and info are hidden; either the buy button or the disabled coin button shows.
		playButton.SetActive(false);
		lockButton.SetActive(false);
		if (infoButton != null)
			infoButton.SetActive(false);
		buyButton.SetActive(canAfford);
		if (priceLabel != null)
			priceLabel.text = cost.ToString();
		if (rentLabel != null)
			rentLabel.text = cost.ToString();
		if (disabledCoinButton != null)
			disabledCoinButton.SetActive(!canAfford);
		if (disabledPriceLabel != null)
			disabledPriceLabel.text = cost.ToString();
		// The disabled ad button shows when the boost offers an ad but no video is available.
		if (disabledAdButton != null)
			disabledAdButton.SetActive(SpecialCharacterController.instance.itemShowsAd(itemID) && !AdNetworkController.instance.isVideoAvailable());
		if (coinsBanner != null)
			coinsBanner.SetActive(cost > 0);
		if (ticketsBanner != null)
			ticketsBanner.SetActive(ticketCost > 0);
		if (ticketsPriceLabel != null)
			ticketsPriceLabel.text = ticketCost.ToString();
	}

	/// <summary>
	/// The base's setup (carousel off, its items found), then an empty slot holds "item_single_gun"
	/// (FitoutPanelUpgradeSlot shows the slot's item): a first start saves it.
	/// </summary>
	public override void bootstrap()
	{
		base.bootstrap();
		// The null default tells a missing key apart from any saved value.
		if (EconomyController.playerStringForKey(stateKey, null) == null)
			EconomyController.setPlayerStringForKey(stateKey, UpgradeController.emptySlotItem);
	}

	public override void buyButtonWasPressed()
	{
		if (currentSelection == null)
			return;
		string itemID = currentSelection.itemIdKey;
		int cost = SpecialCharacterController.instance.costForItem(itemID);
		// A negative cost or too few coins shows the coin error panel.
		if (cost < 0 || EconomyController.playerWallet() < cost)
		{
			showCurrencyError(false);
			return;
		}
		EconomyController.incrementWallet(-cost);
		EconomyController.unlockItemForLimitedTime(itemID);
		EconomyController.incrementBoostsActivated();
		SegmentController.rentedBoostWithCoins();
		NotificationServer.instance.postNotification("CoinsSpentOnBoostNotification", cost);
		equip(itemID);
	}

	public override void buyTicketsButtonWasPressed()
	{
		if (currentSelection == null)
			return;
		string itemID = currentSelection.itemIdKey;
		int cost = SpecialCharacterController.instance.ticketCostForItem(itemID);
		// A ticket cost of zero or below means the boost is not sold for tickets.
		if (cost <= 0 || EconomyController.playerGoldenTickets() < cost)
		{
			showCurrencyError(true);
			return;
		}
		EconomyController.incrementGoldenTickets(-cost, "boost");
		EconomyController.unlockItem(itemID);
		equip(itemID);
	}

	void equip(string itemID)
	{
		EconomyController.setPlayerStringForKey(stateKey, itemID);
		EconomyController.save();
		NotificationServer.instance.postNotification("UsedBoostWithIDFromUpgradeScreen", itemID);
		// Refreshes the buttons for the boost just equipped.
		changeSelection(currentSelection);
	}

	void showCurrencyError(bool tickets)
	{
		if (currencyErrorPanel == null)
			return;
		currencyErrorPanel.isGoldenTickets = tickets;
		GameController.instance.showPanelWithName(currencyErrorPanel.name, 0.1f);
	}

	public override void playButtonWasPressed()
	{
		// A locked selection is not equipped, but the panel still hides.
		if (currentSelection != null && currentSelection.isUnlocked())
			EconomyController.setPlayerStringForKey(stateKey, currentSelection.itemIdKey);
		hide();
	}
}
