/*
 * Chooses which offer banners appear and shows or hides them through a MenuController.
 * calculateOffers applies queued deregistrations, resets every offer and picks by priority:
 * tutorial, then mustShow, then needsToShow, then a mixed pool of wantsToShow, canShow and one
 * loot-named offer. A must-be-alone offer can replace everything gathered so far. showOffers and
 * hideOffers both work from the list calculateOffers builds.
 */
using UnityEngine;
using System.Collections.Generic;
using QuickButtonTutorial;

public class OfferController : MonoBehaviour
{
	public List<OfferPanel> allOffers = new List<OfferPanel>();
	public OfferPanel tutorialOffers;
	private List<OfferPanel> offersToShow = new List<OfferPanel>();
	/// <summary>
	/// Deregistration is queued because RateUsOffer and StarterPackOffer request it from inside
	/// reset, which calculateOffers calls while looping over allOffers.
	/// </summary>
	private List<OfferPanel> offersToDeregister = new List<OfferPanel>();
	// Set once the current calculation's banners are counted as shown; showing them again (after a
	// video or a gift) counts nothing.
	private bool offersWereMarkedShown;
	private static OfferController sharedInstance = null;
	
	/// <summary>
	/// Finds the scene's OfferController on first use and caches it; with none present it logs an
	/// error and returns null.
	/// </summary>
	public static OfferController instance
	{
		get
		{
			if (sharedInstance == null)
			{
				sharedInstance = GameObject.FindObjectOfType<OfferController>();
				
				if (sharedInstance == null)
				{
					MDebug.LogError("Could not locate a OfferController object. You have to have exactly one OfferController in the scene.");
					return null;
				}
			}
			return sharedInstance;
		}
	}
	
	public bool hasOffersToShow
	{
		get
		{
			return offersToShow.Count > 0;
		}
	}
	
	public void registerOffer(OfferPanel theOffer)
	{
		allOffers.Add(theOffer);
	}
	
	public void deregisterOffer(OfferPanel theOffer)
	{
		offersToDeregister.Add(theOffer);
	}
	
	/// <summary>
	/// Appends every WinPrizeOffer in allOffers unless three or more offers are already picked or
	/// one of them is a prize offer. For example, two picks plus one prize offer gives three picks.
	/// </summary>
	public void checkForWinAPrize()
	{
		if (offersToShow.Count > 2)
		{
			return;
		}
		for (int i = 0; i < offersToShow.Count; i++)
		{
			WinPrizeOffer wpo = offersToShow[i].GetComponent<WinPrizeOffer>();
			if (wpo != null)
			{
				return;
			}
		}
		for (int i = 0; i < allOffers.Count; i++)
		{
			WinPrizeOffer wpo = allOffers[i].GetComponent<WinPrizeOffer>();
			if (wpo == null)
			{
				continue;
			}
			offersToShow.Add(wpo);
		}
	}
	
	
	public void calculateOffers()
	{
		MDebug.LogChatreuse("CALCULATING OFFERS!");
		
		for (int i = 0; i < offersToDeregister.Count; i++)
		{
			// Queued deregistrations take the offers out of allOffers and offersToShow, so they
			// are no longer reset or picked.
			allOffers.Remove(offersToDeregister[i]);
			offersToShow.Remove(offersToDeregister[i]);
		}
		
		offersToDeregister.Clear();
		offersToShow.Clear();
		offersWereMarkedShown = false;
		
		// Editor shortcut: holding P picks only the starter pack, found among this object's
		// children even when inactive.
		if (Application.isEditor && Input.GetKey(KeyCode.P))
		{
			offersToShow.Add(GetComponentInChildren<StarterPackOffer>(true));
			MDebug.LogChatreuse("Just adding the starter pack offer");
			return;
		}
		
		if (tutorialOffers != null)
		{
			tutorialOffers.reset();
			
			if (tutorialOffers.panelShowState() == OfferPanelShowState.mustShow)
			{
				offersToShow.Add(tutorialOffers);
				return;
			}
		}
		
		for (int i = 0; i < allOffers.Count; i++)
		{
			allOffers[i].reset();
		}		
		for (int i = 0; i < allOffers.Count; i++)
		{
			if (allOffers[i].panelShowState() == OfferPanelShowState.mustShow)
			{
				if (allOffers[i].mustBeAlone())
				{
					offersToShow.Clear();
					offersToShow.Add(allOffers[i]);
					break;
				}
				else
				{
					offersToShow.Add(allOffers[i]);
				}
			}
		}
		
		if (offersToShow.Count > 0)
		{
			MDebug.LogPink("GOT A MUST SHOW!");
			return; 
		}
		
		List<OfferPanel> offerCandidates = new List<OfferPanel>();
		
		for (int i = 0; i < allOffers.Count; i++)
		{
			if (allOffers[i].panelShowState() == OfferPanelShowState.needsToShow)
			{
				offerCandidates.Add(allOffers[i]);
			}
		}
		
		for (int i = 0; i < offerCandidates.Count; i++)
		{
			if (offerCandidates[i].mustBeAlone() == true)
			{
				offersToShow.Clear();
				offersToShow.Add(offerCandidates[i]);
				return;
			}
			else
			{
				offersToShow.Add(offerCandidates[i]);
			}			
		}
		
		if (offersToShow.Count > 0)
		{
			MDebug.LogPink("GOT A NEEDS TO SHOW!");
			return; 
		}
		
		// Reaching here means no offer needed showing, since any such candidate was added or
		// returned early, so offerCandidates is still empty. wantsToShow offers go in first, then
		// canShow ones.
		for (int i = 0; i < allOffers.Count; i++)
		{
			if (allOffers[i].panelShowState() == OfferPanelShowState.wantsToShow)
			{
				offerCandidates.Add(allOffers[i]);
			}
		}
		
		for (int i = 0; i < allOffers.Count; i++)
		{
			if (allOffers[i].panelShowState() == OfferPanelShowState.canShow)
			{
				offerCandidates.Add(allOffers[i]);
			}
		}
		
		#region Loot controlled offers
		// Any offer whose name matches the looted name, ignoring case, joins the pool whatever its
		// state, so it can appear twice.
		string theOffer = LootDropTableController.instance.dropLootFromBag("gameover_offers");
		for (int i = 0; i < allOffers.Count; i++)
		{
			if (allOffers[i].name.ToLower() == theOffer.ToLower())
			{
				offerCandidates.Add(allOffers[i]);
			}
		}
		#endregion
		
		// Each must-be-alone candidate is skipped on a roughly even coin flip; otherwise it
		// replaces everything gathered and ends the pass. For example, the pool [A alone, B
		// shared] yields [A], or [B] when A is skipped.
		for (int i = 0; i < offerCandidates.Count; i++)
		{
			if (offerCandidates[i].mustBeAlone() == true)
			{
				if (UnityEngine.Random.value > 0.5f)
				{
					continue;
				}
				offersToShow.Clear();
				offersToShow.Add(offerCandidates[i]);
				return;
			}
			else
			{
				offersToShow.Add(offerCandidates[i]);
			}			
		}		
	}
	
	public void showOffers(MenuController menus)
	{
		// In the editor, holding 0 suppresses the banners.
		if (offersToShow.Count == 0 || (Application.isEditor && Input.GetKey(KeyCode.Alpha0)) )
		{
			return;
		}
		int count = offersToShow.Count;
		
		if (count > 3)
		{
			count = 3;
		}
		
		// Horizontal positions passed to showOfferPanel: 0 for one panel, -0.5 and 0.5 for two,
		// and -1, 0 and 1 for three.
		float[] xOffertures = new float[count];
		
		if (count == 1)
		{
			xOffertures[0] = 0;
		}
		if (count == 2)
		{
			xOffertures[0] = -0.5f;
			xOffertures[1] = 0.5f;
		}
		if (count == 3)
		{
			xOffertures[0] = -1;
			xOffertures[1] = 0.0f;
			xOffertures[2] = 1;
		}
		for (int i = 0; i < count; i++)
		{	
			menus.showOfferPanel(offersToShow[i], 0.1f,xOffertures[i]);
			if (!offersWereMarkedShown)
				offersToShow[i].offerWasShown();
		}
		offersWereMarkedShown = true;

		AnimationHelper.playAfterDelay(this, 0.75f, SetBannerNavigation);
    }
	
    public void SetBannerNavigation()
    {
    }
	
	public void hideOffers(MenuController menus)
	{
		// Hides the same first three picks that showOffers displayed.
		int count = offersToShow.Count;
		
		if (count > 3)
		{
			count = 3;
		}
		
		for (int i = 0; i < count; i++)
		{	
			menus.hideOfferPanel(offersToShow[i]);
		}
	}
}
