/*
 * Tracks achievement progress, shows unlock banners one at a time and pushes progress to the
 * platform achievement service. On Google Play, bootstrap subscribes gameplay notifications to
 * handlers that bump persisted counters and then either report step progress or unlock an
 * achievement, and it maps the local IDs for the Play Games plugin. Script commands build the
 * AchievementGroup list and their levels. Unlock notifications fill a queue that the banner
 * drains. SyncAchievements runs once per session to push local unlocks and progress the platform
 * lacks, and counted unique item IDs persist as one comma-separated player string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementController : SingletonMono<AchievementController>
{
	/// <summary>
	/// Local achievement IDs used by the counter handlers below; on Google Play each is mapped in
	/// bootstrap, and the same strings are passed to EconomyController as item IDs when unlocking.
	/// </summary>
	private string mysteryMachineID = "achievement_mysteryboxes";
	private string sherlockID = "achievement_sherlock";
	private string giftsID = "achievement_freegifts";
	private string treasureMasterID = "achievement_treasureMaster";
	private string bossMasterID = "achievement_bossMaster";
	private string tycoonID = "achievement_tycoon";
	private string treasureHunterID = "achievement_treasureHunter";
	private string bossHunterID = "achievement_bossHunter";
	private string collectorID = "achievement_collector";
	private string fanaticID = "achievement_fanatic";

	public List<Sprite> allIcons;

	public List<AchievementGroup> achievementGroups = new List<AchievementGroup>();
	/// <summary>
	/// Time between showing the unlock banner and hiding it, passed to
	/// AnimationHelper.playAfterDelay.
	/// </summary>
	public float popupDisplayTime = 3;
	/// <summary>
	/// Set as soon as a platform load is requested, so later SyncAchievements calls return early
	/// even while that load is still in flight.
	/// </summary>
	public bool hasSynchronised;

	/// <summary>
	/// In-memory mirror of uniqueItemsString, used for fast duplicate checks; both are changed
	/// together in CountUniqueItem and ResetAll.
	/// </summary>
	public HashSet<string> uniqueItemsCounted;
	private string uniqueItemsString;

	void bootstrap()
	{
		if (EnvironmentController.marketplace() == EnvironmentMarketplace.googlePlay)
		{
			NotificationServer.instance.addObserver(gameObject, "ItemWasUnlockedNotification", itemWasUnlocked);
			// The coin handler is only subscribed while tycoon is still locked, so after it
			// unlocks, coins no longer touch the counter on later launches.
			if (!EconomyController.itemIsUnlocked(tycoonID))
			{
				NotificationServer.instance.addObserver(gameObject, "CoinWasPickedUpNotification", coinWasPickedUp);
			}
			NotificationServer.instance.addObserver(gameObject, "CharacterShouldUnlockNotification", clawMachineBoxOpened);
			NotificationServer.instance.addObserver(gameObject, "BossDidDieNotification", bossDidDie);
			NotificationServer.instance.addObserver(gameObject, "SecretCharacterShouldUnlockNotification", secretCharacterDidUnlock);
			NotificationServer.instance.addObserver(gameObject, "FreeGiftWasCollectedNotification", freeGiftWasCollected);
			NotificationServer.instance.addObserver(gameObject, "QuestGiftWasCollectedNotification", mysteryMachineWasCollected);
			NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", SyncAchievements);

			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(mysteryMachineID, "GPGS_ACHIEVEMENT_ID_MYSTERYBOXES");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(sherlockID, "GPGS_ACHIEVEMENT_ID_SHERLOCK");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(giftsID, "GPGS_ACHIEVEMENT_ID_FREEGIFTS");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(treasureMasterID, "GPGS_ACHIEVEMENT_ID_TREASUREMASTER");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(bossMasterID, "GPGS_ACHIEVEMENT_ID_BOSSMASTER");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(collectorID, "GPGS_ACHIEVEMENT_ID_COLLECTOR");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(tycoonID, "GPGS_ACHIEVEMENT_ID_TYCOON");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(treasureHunterID, "GPGS_ACHIEVEMENT_ID_TREASUREHUNTER");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(bossHunterID, "GPGS_ACHIEVEMENT_ID_BOSSHUNTER");
			GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(fanaticID, "GPGS_ACHIEVEMENT_ID_FANATIC");
		}

		// Each defineAchievement command creates a group; defineAchievementLevel commands attach
		// levels to an existing group, so a group must be defined before its levels.
		CommandDispatch.dispatcher.registerFunction("defineAchievement", (command) => { achievementGroups.Add(new AchievementGroup(command)); });
		CommandDispatch.dispatcher.registerFunction("defineAchievementLevel", DefineAchievementLevel);

		uniqueItemsString = EconomyController.playerStringForKey("countedforachievements", "");
		// Rebuilds the set from the persisted list, e.g. a stored "a,b" gives the set {a, b}.
		uniqueItemsCounted = new HashSet<string>(uniqueItemsString.Split(','));

		//Listen for achievements unlocked, and display them		
		NotificationServer.instance.addObserver(this.gameObject, "AchievementUnlockedNotification", HandleAchievementNotification);
		NotificationServer.instance.addObserver(this.gameObject, "AchievementDisplayFinishedNotification", ShowNextAchievement);
	}

    void HandleAchievementNotification(object obj)
    {
		// A notification arriving while the panel is open, before golden tickets unlock or in
		// PaxMode is dropped, not queued for later.
		if(AchievementsPanel.isShowing || !EconomyController.goldenTicketsUnlocked || ConfigurationController.PaxMode)
		{
			return; //Don't allow display if currently showing the panel
		}
        AchievementDisplayData newDisplayData = (AchievementDisplayData)obj;
		MDebug.Log("Handling achievement notification: " + newDisplayData);
        //If dupe, update achievement to highest level
		for(int i=0;i<queuedAchievementDisplays.Count;i++)
		{
			AchievementDisplayData found = queuedAchievementDisplays[i];
			// One queue entry per group: a newer notification for a queued group replaces it only
			// if its level is higher, so level 2 then level 3 leaves one level-3 banner.
			if(found.group == newDisplayData.group)
			{
				if(newDisplayData.level > found.level)
				{
					queuedAchievementDisplays[i] = newDisplayData;
				}
				MDebug.Log("Found queued achievement");
				return;
			}
		}
        //New achievement, queue it
        queuedAchievementDisplays.Add((AchievementDisplayData)obj);

		//Only display if all achievements have finished unlocking
		AnimationHelper.playOnNextFrame(this, ()=>{
			// Deferred a frame so several unlocks in the same frame are queued and merged first;
			// showing starts only when no banner is up or pending, otherwise the finished
			// notification drains the queue.
			if(AchievementDisplay.isShowing == false && AchievementDisplay.achievementToShow == null)
			{
				MDebug.Log("Now showing new unlocks; from call: " + newDisplayData);
				ShowNextAchievement();
			}
		});
    }

	//Unlock Display
	private List<AchievementDisplayData> queuedAchievementDisplays = new List<AchievementDisplayData>();
	/// <summary>
	/// Pops the oldest queued entry into AchievementDisplay and shows the banner;
	/// AchievementDisplayFinishedNotification calls this again, so entries are shown in first-in,
	/// first-out order until the queue is empty.
	/// </summary>
	private void ShowNextAchievement()
	{
		if(queuedAchievementDisplays.Count == 0)
		{
			return;
		}
		AchievementDisplay.achievementToShow = queuedAchievementDisplays[0];
		queuedAchievementDisplays.RemoveAt(0);
		MDebug.Log("ShowNextAchievement: " + AchievementDisplay.achievementToShow);
		GameController.instance.showPanelWithName("AchievementUnlockedBanner");
		AnimationHelper.playAfterDelay(this, popupDisplayTime, ()=>{
			GameController.instance.hidePanelWithName("AchievementUnlockedBanner");
		});
	}

	/// <summary>
	/// Returns true only the first time an item ID is counted, and counting happens only once
	/// golden tickets are unlocked; items seen before that are not remembered and can count later.
	/// </summary>
	public bool CountUniqueItem(string itemID)
	{
		if(!EconomyController.goldenTicketsUnlocked)
		{
			return false;
		}
		if(uniqueItemsCounted.Contains(itemID))
		{
			return false;
		}

		uniqueItemsCounted.Add(itemID);

		// Adds a separator only when the string already has entries, e.g. "a" plus "b" becomes
		// "a,b".
		if(!string.IsNullOrEmpty(uniqueItemsString))
		{
			itemID = "," + itemID;
		}
		uniqueItemsString += itemID;
		EconomyController.setPlayerStringForKey("countedforachievements", uniqueItemsString);
		return true;
	}

	/// <summary>
	/// Reduces the level's ID to its group ID by removing one trailing digit and then one trailing
	/// underscore, e.g. "achievement_x_3" becomes "achievement_x". Only a single digit is removed,
	/// so "achievement_x_12" becomes "achievement_x_1" and matches no group. A level with no
	/// matching group is ignored, and only the first match gets it.
	/// </summary>
	private void DefineAchievementLevel(Command command)
	{
		string achievementID = command[1];
		if(char.IsDigit(achievementID[achievementID.Length-1]))
		{
			achievementID = achievementID.Substring(0, achievementID.Length-1);
		}
		if(achievementID[achievementID.Length-1] == '_')
		{
			achievementID = achievementID.Substring(0, achievementID.Length-1);
		}
		foreach(AchievementGroup g in achievementGroups)
		{
			if(g.id == achievementID)
			{
				g.DefineLevel(command);
				break;
			}
		}
	}

	public void InitializeAchievements()
	{
		foreach(AchievementGroup g in achievementGroups)
		{
			g.Initialize();
		}
	}


	/// <summary>
	/// Compares local state to the platform for every level flagged isOnPlatform, using one-based
	/// level numbers for the group calls.
	/// </summary>
	public void SyncAchievements()
	{
		if(hasSynchronised)
		{
			return;
		}
		
		if(!LeaderboardController.instance.leaderboardsAreAvailable())
		{
			return;
		}
		MDebug.Log("[ACHIEVEMENTS] Synchronizing achievement progress with platform service...");
		LeaderboardController.instance.loadAchievementProgress((platformAchievements) => {
			MDebug.Log("Received " + platformAchievements.Length + " platform achievement infos...");
			for(int g=0; g < achievementGroups.Count; g++)
			{
				AchievementGroup group = achievementGroups[g];
				for (int lvl = 0; lvl < group.levels.Count; lvl++)
				{
					if(group.levels[lvl].isOnPlatform)
					{
						IAchievement achievement = null;
						string storeID = group.StoreIDForLevel(lvl+1);
						MDebug.Log("Checking " + storeID);

						for(int i = 0; i < platformAchievements.Length; i++)
						{
							if(platformAchievements[i].id == storeID)
							{ //Found it
								achievement = platformAchievements[i];
								break;
							}
						}

						// A level missing from the platform list or not completed there, but
						// unlocked locally, is unlocked on the platform.
						if((achievement == null) || !achievement.completed)
						{ //If someone got an achievement during a time they weren't logged in, we need to make sure they get those now that we're logged in
							if(group.LevelUnlocked(lvl+1))
							{
								MDebug.Log("Achievement " + storeID + " is unlocked locally but not on platform - updating on social platform");
								unlockAchievement(storeID, true);
							}
						}

						//In case the achievement has progress rather than being binary, we need to get the progress anyways
						double platformProgress = 0;
						if(achievement != null)
						{
							platformProgress = achievement.percentCompleted;
						}
						double localProgress = group.ProgressPercentForLevel(lvl+1);
						// The platform is only updated when it lags by more than one unit, e.g.
						// local 45 against platform 44.5 sends nothing, while platform 43 sends
						// progress.
						if(platformProgress < localProgress - 1)
						{
							MDebug.Log("Achievement " + storeID + " has higher progress locally (" +
								localProgress + ") than on platform (" + platformProgress + ") - updating on social platform");
							// Passes raw progress and the level's requiredScore, so ReportProgress
							// converts them to a percentage through SetStepsAtLeast.
							ReportProgress(storeID, group.ProgressForLevel(lvl+1), group.levels[lvl].requiredScore);
						}
					}
				}
			}
		});
		hasSynchronised = true;
	}

	/// <summary>
	/// The player string is cleared before EconomyController.save so the saved data holds the empty
	/// list.
	/// </summary>
	public void ResetAll()
	{
		foreach(AchievementGroup group in achievementGroups)
		{
			group.ResetToZero();
		}
		uniqueItemsCounted.Clear();
		uniqueItemsString = "";
		EconomyController.setPlayerStringForKey("countedforachievements", uniqueItemsString);
		EconomyController.save();

		SteamController.ResetAchievements();
	}

	public static void showAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// If the availability check throws, the call is retried once, two frames later, with dontWait
	/// set. A second failure gives up, so there is at most one retry.
	/// </summary>
	public void ReportProgress(string achievementID, int steps, int max, bool incrementOnAndroid = false, bool dontWait = false)
	{
		try {
			if(!LeaderboardController.instance.leaderboardsAreAvailable())
			{
				return;
			}
		}catch ( Exception ) {
			if(dontWait)
			{ //If we've already tried to wait for it and it still fails, bail
				MDebug.Log("[ACHIEVEMENTS] exception: achievements still not yet available; bailing");
				return;
			}else{
				MDebug.Log("[ACHIEVEMENTS] exception: achievements not yet available. Trying again in 2 frames...");
				AnimationHelper.playAfterFrames(this, 2, () =>{
					ReportProgress(achievementID, steps, max, incrementOnAndroid, true);
				});
				return;
			}
		}

		if(incrementOnAndroid)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementID, steps, (bool success) =>
			{
			});
		}else{
			// Converts steps to a truncated percentage, e.g. 7 of 30 gives 23.33 and sends 23.
			GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(achievementID, (int)(steps*1f/max*100), (bool success) =>
			{
			});
		}
	}

	/// <summary>
	/// The economy unlock is recorded before the authentication check, so the local unlock persists
	/// even when the platform report is skipped.
	/// </summary>
	public void unlockAchievement(string econID, bool unlockInEconomyController = true)
	{
		if(!LeaderboardController.instance.leaderboardsAreAvailable())
		{
			return;
		}

		if(unlockInEconomyController)
		{
			EconomyController.unlockItem(econID);
		}
		if(!Social.localUser.authenticated)
		{ //If we're not authenticated, the leaderboard code will initialize achievements when it has connection
			return;
		}

		if(Social.localUser.authenticated)
		{
			Social.ReportProgress(econID, 100.0f, (bool success) =>
			{
				//Don't care >:D
			});
		}
	}

	public int numberOfAchievementsClaimed()
	{
		int sum = 0;
		for(int g = 0; g < achievementGroups.Count; g++)
		{
			for (int lvl = 0; lvl < achievementGroups[g].levels.Count; lvl++)
			{
				// Passes lvl+1 here, as the sync does, since levels are one-based.
				if(achievementGroups[g].LevelUnlocked(lvl+1))
				{
					sum += 1;
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Each coin raises the persisted counter. Below 1000 it reports one incremental step, and at
	/// the 1000th coin or later it unlocks instead.
	/// </summary>
	void coinWasPickedUp(object note)
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("TycoonAchievementUnlockCounter", 1);
		if(currentProgress >= 1000)
		{
			unlockAchievement(tycoonID, true);
		}else{
			ReportProgress(tycoonID, 1, 1000, true);
		}
	}

	/// <summary>
	/// Acts only when the count of normal characters differs from the stored count, then stores the
	/// new total. Collector gets the difference as incremental steps, e.g. stored 6 and total 8
	/// sends 2 toward 10.
	/// </summary>
	void itemWasUnlocked ()
	{
		int currentUnlockProgress = EconomyController.playerIntForKey("NewCharacterUnlockProgress", 0);
		var charcontroller = GameObject.FindObjectOfType<SpecialCharacterController>();
		int total = charcontroller.totalNormalCharactersUnlocked();
		if(total == currentUnlockProgress)
		{
			return;
		}else{
			EconomyController.setPlayerIntForKey("NewCharacterUnlockProgress", total);
		}

		if(!EconomyController.itemIsUnlocked(collectorID))
		{
			if(total >= 10)
			{
				unlockAchievement(collectorID, true);
			}else{
				int change = total - currentUnlockProgress;
				ReportProgress(collectorID, change, 10, true);
			}
		}
		if(!EconomyController.itemIsUnlocked(fanaticID))
		{
			if(total >= 30)
			{
				unlockAchievement(fanaticID, true);
			}else{
				// This one uses set-at-least, so it receives the total rather than the change.
				ReportProgress(fanaticID, total, 30, false);
			}
		}
	}

	/// <summary>
	/// One counter feeds two achievements. Below 20 each box reports an incremental step to
	/// treasure hunter, 20 unlocks it, and treasure master gets no progress reports, only the
	/// unlock at 50.
	/// </summary>
	void clawMachineBoxOpened ()
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("ClawMachineAchievementUnlockCounter", 1);
		if(currentProgress >= 20)
		{
			if(!EconomyController.itemIsUnlocked(treasureHunterID))
			{
				unlockAchievement(treasureHunterID, true);
			}
		}else{
			ReportProgress(treasureHunterID, 1, 20, true);
		}
		if(currentProgress >= 50)
		{
			if(!EconomyController.itemIsUnlocked(treasureMasterID))
			{
				unlockAchievement(treasureMasterID, true);
			}
		}
	}

	/// <summary>
	/// The first kill unlocks boss hunter and the twentieth unlocks boss master. No step progress
	/// is reported for either.
	/// </summary>
	void bossDidDie ()
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("BossKillerAchievementUnlockCounter", 1);
		if(currentProgress >= 1)
		{
			if(!EconomyController.itemIsUnlocked(bossHunterID))
			{
				unlockAchievement(bossHunterID, true);
			}
		}
		if(currentProgress >= 20)
		{
			if(!EconomyController.itemIsUnlocked(bossMasterID))
			{
				unlockAchievement(bossMasterID, true);
			}
		}
	}

	/// <summary>
	/// Unlocks sherlock when the counter reaches 5. Below that, it also checks the number of
	/// unlocked secret characters, so a player with 5 secret characters still unlocks it.
	/// </summary>
	void secretCharacterDidUnlock ()
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("SecretUnlockAchievementUnlockCounter", 1);
		if(currentProgress >= 5)
		{
			if(!EconomyController.itemIsUnlocked(sherlockID))
			{
				unlockAchievement(sherlockID, true);
			}
			return;
		}else{
			var charcontroller = GameObject.FindObjectOfType<SpecialCharacterController>();
			int total = charcontroller.totalSecretCharactersUnlocked();
			if(total >= 5)
			{ //If for some reason we've never told the dl that he needs to unlock
				if(!EconomyController.itemIsUnlocked(sherlockID))
				{
					unlockAchievement(sherlockID, true);
				}else{
					return;
				}
			}
		}
	}

	/// <summary>
	/// The seventh collected gift unlocks the achievement; no step progress is reported.
	/// </summary>
	void freeGiftWasCollected ()
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("FreeGiftAchievementUnlockCounter", 1);
		if(currentProgress >= 7)
		{
			if(!EconomyController.itemIsUnlocked(giftsID))
			{
				unlockAchievement(giftsID, true);
			}
		}
	}

	/// <summary>
	/// Mirrors freeGiftWasCollected with its own counter: the seventh collection unlocks the
	/// achievement.
	/// </summary>
	void mysteryMachineWasCollected ()
	{
		int currentProgress = EconomyController.incrementPlayerIntForKey("MysteryMachineAchievementUnlockCounter", 1);
		if(currentProgress >= 7)
		{
			if(!EconomyController.itemIsUnlocked(mysteryMachineID))
			{
				unlockAchievement(mysteryMachineID, true);
			}
		}
	}
}

[Serializable]
public class AchievementLevel
{
	/// <summary>
	/// Used as the denominator when SyncAchievements turns a level's progress into a platform
	/// percentage.
	/// </summary>
	public int requiredScore;
	public string googlePlayAchievementID;
	public string storeID;
	/// <summary>
	/// Only levels with this set are compared and pushed during SyncAchievements.
	/// </summary>
	public bool isOnPlatform;
}

/// <summary>
/// Queue entry for the unlock banner; HandleAchievementNotification matches entries by group and
/// compares them by level.
/// </summary>
public struct AchievementDisplayData {
	public AchievementGroup group;
	public int level;
    public override string ToString()
    {
        return "AchievementDisplayData: " + group.id + " lvl " + level;
    }
}
