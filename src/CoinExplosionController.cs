/*
 * setup builds a pool of coins once and hides their parent. explodeCoins sends up to one coin per
 * unit of amount toward walletTarget, each with an equal whole share. awardRemainder runs as a
 * coroutine after that: it waits out the longest flight, adds up what the coins credited and pays
 * the rest. It then resets the pool and calls explodeComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A burst of coins that fly to the wallet. Flying coins told to pay credit their share as they
/// land; awardRemainder credits whatever they did not, then reports completion. A burst that only
/// shows (XP, health) leaves awardsCoins off.
/// </summary>
public class CoinExplosionController : MonoBehaviour
{
	public Transform coinParent;
	public Transform walletTarget;
	public GameObject coinPrefab;
	public int coinCount = 50;
	public bool awardsCoins = true;
	public System.Action explodeComplete;

	protected List<FreeGiftCoin> coins = new List<FreeGiftCoin>();

	public void setup()
	{
		if (coinParent == null)
			coinParent = transform;
		// The empty-pool check keeps repeated setup calls from making a second set, and pooled
		// coins start inactive.
		if (coinPrefab != null && coins.Count == 0)
		{
			for (int i = 0; i < coinCount; i++)
			{
				GameObject coin = Instantiate(coinPrefab, coinParent);
				coin.transform.localPosition = Vector3.zero;
				FreeGiftCoin flyer = coin.GetComponent<FreeGiftCoin>();
				if (flyer != null)
					coins.Add(flyer);
				coin.SetActive(false);
			}
		}
		enableParent(false);
	}

	public void enableParent(bool enable)
	{
		(coinParent != null ? coinParent : transform).gameObject.SetActive(enable);
	}

	public void reset()
	{
		for (int i = 0; i < coins.Count; i++)
			coins[i].reset();
	}

	public void explodeCoins(int amount, bool incrementWallet = true, Vector2 fromFrustumPosition = default(Vector2))
	{
		// A zero vector, the default, leaves the parent where it is; any other value first moves
		// the parent to that viewport position.
		if (fromFrustumPosition != default(Vector2) && coinParent != null)
		{
			FrustrumFollowerAtADistance follower = coinParent.GetComponent<FrustrumFollowerAtADistance>();
			if (follower != null)
			{
				follower.viewportPosition = fromFrustumPosition;
				follower.setFrustrumPosition();
			}
		}
		int count = Mathf.Min(coins.Count, Mathf.Max(0, amount));
		if (count == 0)
			return;
		// This is integer division: 123 across 50 coins gives 2 each, so 100 is in flight and
		// awardRemainder pays the 23 left over. An amount of 7 gives 7 coins of 1 each.
		int amountEach = amount / count;
		for (int i = 0; i < count; i++)
			coins[i].explode(walletTarget, incrementWallet && awardsCoins, i == 0, amountEach);
	}

	protected float flightTime()
	{
		FreeGiftCoin example = coinPrefab != null ? coinPrefab.GetComponent<FreeGiftCoin>() : null;
		if (example == null)
			return 1.5f;
		// This is the longest a coin can be in flight: the explosion and return times, twice the
		// random tweak, and 0.1 s more. It is 1.5 s when the prefab has no FreeGiftCoin.
		return example.explosionTime + example.returnTime + 2f * example.randomDurationTweak + 0.1f;
	}

	public IEnumerator awardRemainder(int amount)
	{
		yield return new WaitForSeconds(flightTime());
		for (int i = 0; i < coins.Count; i++)
			coins[i].StopAllCoroutines();
		int credited = 0;
		for (int i = 0; i < coins.Count; i++)
			credited += coins[i].credited;
		// Callers pass the same amount they gave explodeCoins: with 123 and 100 credited, 23 is
		// added here.
		if (awardsCoins && amount > credited)
			EconomyController.incrementWallet(amount - credited);
		reset();
		if (explodeComplete != null)
			explodeComplete();
	}
}
