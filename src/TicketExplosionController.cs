/*
 * Spawns a pool of gift tickets in setup. explodeTickets then fires a share of them toward the
 * wallet, each carrying part of the amount, waits out the animation and invokes explodeComplete
 * once before clearing it. explodeTickets indexes into the tickets list that setup fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ellavex;

public class TicketExplosionController : MonoBehaviour 
{
	public Transform ticketParent;
	public Transform walletTarget;
	public GameObject giftTicketPrefab;
	public int ticketCount = 50;
	public List<FreeGiftCoin> tickets = new List<FreeGiftCoin>();
	public System.Action explodeComplete;

	float explosionTime;


	public void setup()
	{
		for(int i  = 0; i < ticketCount; i++)
		{
			GameObject newObject = (GameObject)Object.Instantiate(giftTicketPrefab,ticketParent);
			newObject.transform.localPosition = Vector3.zero;
			tickets.Add(newObject.GetComponent<FreeGiftCoin>());
		}
		enableParent(false);
		FreeGiftCoin ticketExample = giftTicketPrefab.GetComponent<FreeGiftCoin>();
		// The wait is derived from the prefab's own timings plus fixed margins, so it follows
		// changes to the ticket prefab.
		explosionTime = 0.25f + 1.1f * ticketExample.explosionTime + 1.5f + ticketExample.returnTime + ticketExample.randomDurationTweak;
	}

	public void reset()
	{
		for(int i  = 0; i < tickets.Count; i++)
		{
			tickets[i].reset();
		}
	}

	public void enableParent(bool enable)
	{
		MDebug.Log("TicketExplosionController enableParent(): " + enable);
		ticketParent.gameObject.SetActive(enable);
	}

	public IEnumerator explodeTickets(int amount)
	{
		enableParent(true);
		int totalCount = (int)MathfExtensions.MapClamped((float)amount,(float)1,(float)250,(float)5,(float)ticketCount);
		// With amount 100 and a totalCount of 30, each ticket carries 100/30 = 3 under integer
		// division.
		float ticketsPerIncrement = amount/totalCount;
		int incrementAmount = (int)ticketsPerIncrement;
		// Below 5, one ticket per unit: amount 3 fires 3 tickets worth 1 each.
		if(amount < 5)
		{
			totalCount = amount;
			incrementAmount = 1;
		}
		MDebug.Log("Explode tickets total count: " + totalCount+ "; amount: " + amount);
		int firstCount = totalCount/2;
		for(int i = 0; i < firstCount; i++)
		{
			tickets[i].explode(walletTarget,false,true,incrementAmount);
		}
		// Half the tickets start now and the rest one frame later.
		AnimationHelper.playOnNextFrame(this,()=>
			{
				for(int i = firstCount; i < totalCount; i++)
				{
					tickets[i].explode(walletTarget,false,true,incrementAmount);
				}
			}
		);
		yield return new WaitForSeconds(explosionTime);
		if(explodeComplete != null)
		{
			MDebug.Log("Explode complete");
			explodeComplete();
			NotificationServer.instance.postNotification("PlayerGoldenTicketsDidChange");
		}
		explodeComplete = null;
	}
}
