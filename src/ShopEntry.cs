using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the coin or ticket shop: shows a SKU's amount and price, and buys it through the shop
/// it sits in.
/// </summary>
public class ShopEntry : MonoBehaviour
{
	public Selectable button;
	public ShopSKU sku;
	public Text amountLabel;
	public Text priceLabel;

	bool listening;

	public void SetSKU(ShopSKU newSKU)
	{
		sku = newSKU;
		if (button == null)
			button = GetComponentInChildren<Button>(true);
		Button pressable = button as Button;
		if (pressable != null && !listening)
		{
			listening = true;
			pressable.onClick.AddListener(buy);
		}
		if (amountLabel != null)
		{
			int total = 0;
			for (int i = 0; i < sku.items.Count; i++)
				total += sku.items[i].count;
			amountLabel.text = total.ToString();
		}
		UpdatePriceDisplay();
		UpdatePurchasable();
	}

	public void UpdatePriceDisplay()
	{
		if (priceLabel != null && sku != null)
			priceLabel.text = EconomyController.priceStringForItem(sku.name);
	}

	/// <summary>
	/// A SKU stays buyable until everything in it is owned for good; currencies never are.
	/// </summary>
	public void UpdatePurchasable()
	{
		if (button == null || sku == null)
			return;
		bool allOwned = sku.items.Count > 0;
		for (int i = 0; i < sku.items.Count; i++)
		{
			if (!EconomyController.itemIsPermanentlyUnlocked(sku.items[i].itemID))
				allOwned = false;
		}
		button.interactable = !allOwned;
	}

	void buy()
	{
		if (sku == null)
			return;
		CoinShop coinShop = GetComponentInParent<CoinShop>();
		if (coinShop != null)
		{
			coinShop.BuySKU(sku);
			return;
		}
		GoldenTicketShop ticketShop = GetComponentInParent<GoldenTicketShop>();
		if (ticketShop != null)
		{
			ticketShop.BuySKU(sku);
			return;
		}
		MDebug.LogWarning("[SHOP] entry " + sku.name + " is not inside a shop");
	}
}
