using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over prize machine banner: fills from the wallet before the round to the wallet now,
/// against the mystery box cost, then brings up the game-over menu and offers.
/// </summary>
public class MysteryBoxController : MonoBehaviour
{
	public Image progressFill;
	public Text progressLabel;
	public float fillTime = 1.2f;
	public float holdTime = 0.4f;

	public void startMachine()
	{
		StopAllCoroutines();
		if (!gameObject.activeInHierarchy)
		{
			finish();
			return;
		}
		StartCoroutine(runMachine());
	}

	IEnumerator runMachine()
	{
		int cost = Mathf.Max(1, EnvironmentController.intForKey("mystery box cost"));
		int wallet = EconomyController.playerWallet();
		int before = Mathf.Max(0, wallet - EconomyController.playerRoundWallet());
		for (float t = 0f; t < fillTime; t += Time.deltaTime)
		{
			show(Mathf.RoundToInt(Mathf.Lerp(before, wallet, t / fillTime)), cost);
			yield return null;
		}
		show(wallet, cost);
		yield return new WaitForSeconds(holdTime);
		finish();
	}

	void show(int coins, int cost)
	{
		if (progressFill != null)
			progressFill.fillAmount = Mathf.Clamp01((float)coins / cost);
		if (progressLabel != null)
			progressLabel.text = Mathf.Min(coins, cost) + "/" + cost;
	}

	void finish()
	{
		GameController.instance.showGameOverWithOffers();
	}
}
