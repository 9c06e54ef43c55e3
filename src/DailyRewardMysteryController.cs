using UnityEngine;

/// <summary>
/// Reveals a mystery daily reward: the mystery id names a loot table to draw from (or is the item
/// itself); the item is unlocked and shown on the unlock screen. A reveal that did not finish is
/// shown again on the next return to the fitout screen.
/// </summary>
public class DailyRewardMysteryController : MonoBehaviour
{
	const string pendingKey = "daily_reward_pending_mystery";
	public float revealDelay = 0.5f;

	public static void checkForYuley()
	{
		string pending = EconomyController.playerStringForKey(pendingKey, null);
		if (string.IsNullOrEmpty(pending))
			return;
		DailyRewardMysteryController controller = FindObjectOfType<DailyRewardMysteryController>();
		if (controller == null)
			return;
		MDebug.Log("[DAILY REWARD] showing the unrevealed mystery reward " + pending);
		controller.reveal(pending);
	}

	public void unlockMystery(string mysteryID)
	{
		string itemID = mysteryID;
		if (LootDropTableController.instance.tableExists(mysteryID))
			itemID = LootDropTableController.instance.dropLoot(mysteryID);
		if (string.IsNullOrEmpty(itemID))
		{
			MDebug.LogWarning("[DAILY REWARD] mystery " + mysteryID + " gave nothing");
			return;
		}
		MDebug.Log("[DAILY REWARD] mystery " + mysteryID + " unlocks " + itemID);
		EconomyController.setPlayerStringForKey(pendingKey, itemID);
		EconomyController.save();
		reveal(itemID);
	}

	void reveal(string itemID)
	{
		bool duplicate = EconomyController.itemIsPermanentlyUnlocked(itemID);
		EconomyController.unlockItem(itemID);
		AnimationHelper.playAfterDelay(this, revealDelay, () => {
			UnlockDisplayController display = FindObjectOfType<UnlockDisplayController>();
			if (display == null)
				return;
			display.show(itemID, duplicate);
			EconomyController.setPlayerStringForKey(pendingKey, string.Empty);
			EconomyController.save();
		});
	}
}
