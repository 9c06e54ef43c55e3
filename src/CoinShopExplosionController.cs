using System.Collections;
using UnityEngine;

/// <summary>
/// The coin shop's burst: display only, since the bought coins are already in the wallet.
/// </summary>
public class CoinShopExplosionController : CoinExplosionController
{
	public IEnumerator explodeCoins(int amount)
	{
		explodeCoins(amount, false);
		yield return new WaitForSeconds(flightTime());
		reset();
		System.Action completion = explodeComplete;
		explodeComplete = null;
		if (completion != null)
			completion();
		NotificationServer.instance.postNotification("PlayerWalletDidChange");
	}
}
