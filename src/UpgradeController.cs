/*
 * Keeps the equipped boost in the player string stored under slotItemKey, where emptySlotItem
 * means no boost. A BoostShouldUnlockNotification unlocks the named item for a limited time,
 * equips it and saves. resetUpgrade clears the slot once the boost is no longer unlocked;
 * otherwise it activates the boost on the player's gunBattery and announces its localized name.
 */
using UnityEngine;

/// <summary>
/// Applies the equipped boost (the "slot item selected" item) when a round or mission starts, and
/// equips a boost rented after a round (BoostShouldUnlockNotification) for a limited time.
/// </summary>
public class UpgradeController : MonoBehaviour
{
	public const string slotItemKey = "slot item selected";
	public const string emptySlotItem = "item_single_gun";

	/// <summary>
	/// When set, resetUpgrade applies the boost without posting the status banner.
	/// </summary>
	public static bool suppressUpgradeStatus;

	static UpgradeController sharedInstance;
	/// <summary>
	/// Searches the scene when no instance has registered yet; it can still return null if none
	/// exists.
	/// </summary>
	public static UpgradeController instance
	{
		get
		{
			if (sharedInstance == null)
				sharedInstance = FindObjectOfType<UpgradeController>();
			return sharedInstance;
		}
	}

	/// <summary>
	/// Time.frameCount at which a boost was last activated; stays -1 until one is.
	/// </summary>
	public int lastModifierUpgradeFrame = -1;

	void Awake()
	{
		// Keeps the first registered instance if another one wakes later.
		if (sharedInstance == null)
			sharedInstance = this;
	}

	void Start()
	{
		NotificationServer.instance.addObserver(gameObject, "BoostShouldUnlockNotification", boostShouldUnlock);
	}

	void boostShouldUnlock(object note)
	{
		string itemID = note as string;
		if (string.IsNullOrEmpty(itemID))
			return;
		MDebug.Log("[UPGRADES] boost unlocked for a limited time: " + itemID);
		EconomyController.unlockItemForLimitedTime(itemID);
		EconomyController.setPlayerStringForKey(slotItemKey, itemID);
		EconomyController.save();
	}

	public void resetUpgrade()
	{
		string boost = EconomyController.playerStringForKey(slotItemKey, emptySlotItem);
		// An empty saved value is treated the same as the empty slot.
		if (string.IsNullOrEmpty(boost) || boost == emptySlotItem)
			return;
		// Expiry is only noticed here. The slot is reset, but nothing is applied on this call.
		if (!EconomyController.itemIsUnlocked(boost))
		{
			MDebug.Log("[UPGRADES] boost " + boost + " has run out");
			EconomyController.setPlayerStringForKey(slotItemKey, emptySlotItem);
			return;
		}
		PlayerController player = GameController.instance.player;
		if (player == null || player.gunBattery == null)
			return;
		// Recorded only when a gun is actually activated.
		lastModifierUpgradeFrame = Time.frameCount;
		player.gunBattery.activateGunWithName(boost);
		MDebug.Log("[UPGRADES] boost applied: " + boost);
		if (!suppressUpgradeStatus)
			NotificationServer.instance.postNotification("ShowStatusBannerNotification", LocalizationController.stringForKey(boost));
	}
}
