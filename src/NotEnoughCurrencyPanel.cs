/*
 * Shows a localized message for the missing currency and, on request, hides the panels named in
 * panelsToHide through GameController and opens the matching shop; showPanels brings those same
 * panels back.
 */
using UnityEngine;

public class NotEnoughCurrencyPanel : MonoBehaviour
{
	public LocalizedUIText text;
	public string ticketsLocKey;
	public string coinsLocKey;
	public string[] panelsToHide;
	/// <summary>
	/// Hidden from the Inspector, so other code must set it before the panel moves in. True picks
	/// the tickets key and shop, false picks coins.
	/// </summary>
	[HideInInspector] public bool isGoldenTickets;
	
	public void panelWillMoveIn()
	{
		if(isGoldenTickets)
		{
			text.UpdateWithKey(ticketsLocKey);
		}
		else
		{
			text.UpdateWithKey(coinsLocKey);
		}
	}
	
	public void panelWillMoveOut()
	{
		
	}

	public void checkPurchasableCurrency()
	{
		// Related panels are hidden before the shop opens, so the shop is not covered.
		if(isGoldenTickets)
		{
			hidePanel();
			SingletonMono<GoldenTicketShop>.instance.Show();
		}
		else
		{
			hidePanel();
			SingletonMono<CoinShop>.instance.Show();
		}
	}

	public void hidePanel()
	{
		for (int i = 0; i < panelsToHide.Length; i++)
		{
			GameController.instance.hidePanelWithName(panelsToHide[i]);
		}
	}

	public void showPanels()
	{
		for (int i = 0; i < panelsToHide.Length; i++)
		{
			GameController.instance.showPanelWithName(panelsToHide[i], 0f);
		}
	}
}
