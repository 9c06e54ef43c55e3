/*
 * Tracks one tiered achievement. It reads its definition and per-level overrides from Command rows
 * and keeps each level's progress, unlock flag and reward flag in a dictionary. That dictionary is
 * saved as a JSON string under the group's id, and game notifications feed it new progress. The
 * expected order is the constructor, then DefineLevel for each level row, then Initialize, which
 * loads the saved progress, registers Google Play ID mappings and subscribes the handlers chosen
 * by scoringType. Every handler ends in IncrementProgress or SetProgressIfHigher, and both go
 * through SetProgress. SetProgress applies the gates, records progress or unlocks a level, carries
 * any excess into the next level, posts the unlock notification and saves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ellavex;

public class AchievementGroup
{
	/// <summary>
	/// When a level row supplies a Google Play ID, DefineLevel replaces it with the value stored
	/// here under that level's store ID, if the table has one.
	/// </summary>
	static Dictionary<string, string> googlePlayAchievementCodes = new Dictionary<string, string>
	{
		{ "achievement_arcade_avenger_1", "CgkIvfn9y4MIEAIQDg" },
		{ "achievement_arcade_avenger_2", "--" },
		{ "achievement_arcade_avenger_3", "CgkIvfn9y4MIEAIQDw" },
		{ "achievement_crew_cabin_1", "CgkIvfn9y4MIEAIQEA" },
		{ "achievement_crew_cabin_2", "--" },
		{ "achievement_crew_cabin_3", "CgkIvfn9y4MIEAIQEQ" },
		{ "achievement_gold_lounge_1", "CgkIvfn9y4MIEAIQEg" },
		{ "achievement_gold_lounge_2", "--" },
		{ "achievement_gold_lounge_3", "CgkIvfn9y4MIEAIQEw" },
		{ "achievement_having_a_ball_1", "CgkIvfn9y4MIEAIQFA" },
		{ "achievement_having_a_ball_2", "--" },
		{ "achievement_having_a_ball_3", "CgkIvfn9y4MIEAIQFW" },
		{ "achievement_hey_boost_spender_1", "CgkIvfn9y4MIEAIQFg" },
		{ "achievement_hey_boost_spender_2", "--" },
		{ "achievement_hey_boost_spender_3", "CgkIvfn9y4MIEAIQFw" },
		{ "achievement_gold_ticket_magnet_1", "CgkIvfn9y4MIEAIQGA" },
		{ "achievement_gold_ticket_magnet_2", "--" },
		{ "achievement_gold_ticket_magnet_3", "CgkIvfn9y4MIEAIQGQ" },
		{ "achievement_hoard_of_the_rings_1", "CgkIvfn9y4MIEAIQGg" },
		{ "achievement_hoard_of_the_rings_2", "--" },
		{ "achievement_hoard_of_the_rings_3", "CgkIvfn9y4MIEAIQGw" },
		{ "achievement_improbable_mission_agent_1", "CgkIvfn9y4MIEAIQHA" },
		{ "achievement_improbable_mission_agent_2", "--" },
		{ "achievement_improbable_mission_agent_3", "CgkIvfn9y4MIEAIQHQ" },
		{ "achievement_mighty_month_1", "CgkIvfn9y4MIEAIQHg" },
		{ "achievement_mighty_month_2", "--" },
		{ "achievement_mighty_month_3", "CgkIvfn9y4MIEAIQHw" },
		{ "achievement_mission_mastery", "CgkIvfn9y4MIEAIQIA" },
		{ "achievement_mo_money_1", "CgkIvfn9y4MIEAIQIQ" },
		{ "achievement_mo_money_2", "--" },
		{ "achievement_mo_money_3", "CgkIvfn9y4MIEAIQIg" },
		{ "achievement_more_drama", "CgkIvfn9y4MIEAIQIw" },
		{ "achievement_next_level_1", "CgkIvfn9y4MIEAIQJA" },
		{ "achievement_next_level_2", "--" },
		{ "achievement_next_level_3", "CgkIvfn9y4MIEAIQJQ" },
		{ "achievement_notches_1", "CgkIvfn9y4MIEAIQJg" },
		{ "achievement_notches_2", "--" },
		{ "achievement_notches_3", "CgkIvfn9y4MIEAIQJw" },
		{ "achievement_rare_air_1", "CgkIvfn9y4MIEAIQKA" },
		{ "achievement_rare_air_2", "--" },
		{ "achievement_rare_air_3", "CgkIvfn9y4MIEAIQKQ" },
		{ "achievement_rogue_gallery_1", "CgkIvfn9y4MIEAIQKg" },
		{ "achievement_rogue_gallery_2", "--" },
		{ "achievement_rogue_gallery_3", "CgkIvfn9y4MIEAIQKw" },
		{ "achievement_sidekick_sortie_1", "CgkIvfn9y4MIEAIQLA" },
		{ "achievement_sidekick_sortie_2", "--" },
		{ "achievement_sidekick_sortie_3", "CgkIvfn9y4MIEAIQLQ" },
		{ "achievement_smitten_with_kittens_1", "CgkIvfn9y4MIEAIQLg" },
		{ "achievement_smitten_with_kittens_2", "--" },
		{ "achievement_smitten_with_kittens_3", "CgkIvfn9y4MIEAIQLw" },
		{ "achievement_special_recruits_1", "CgkIvfn9y4MIEAIQMA" },
		{ "achievement_special_recruits_2", "--" },
		{ "achievement_special_recruits_3", "CgkIvfn9y4MIEAIQMQ" },
		{ "achievement_the_big_score_1", "CgkIvfn9y4MIEAIQMg" },
		{ "achievement_the_big_score_2", "--" },
		{ "achievement_the_big_score_3", "CgkIvfn9y4MIEAIQMw" },
		{ "achievement_the_bodyguard_1", "CgkIvfn9y4MIEAIQNA" },
		{ "achievement_the_bodyguard_2", "--" },
		{ "achievement_the_bodyguard_3", "CgkIvfn9y4MIEAIQNQ" },
		{ "achievement_unstoppable_1", "CgkIvfn9y4MIEAIQNg" },
		{ "achievement_unstoppable_2", "--" },
		{ "achievement_unstoppable_3", "CgkIvfn9y4MIEAIQNw" },
		{ "achievement_weapon_tester_1", "CgkIvfn9y4MIEAIQOA" },
		{ "achievement_weapon_tester_2", "--" },
		{ "achievement_weapon_tester_3", "CgkIvfn9y4MIEAIQOQ" },
		{ "achievement_the_super_score_1", "CgkIvfn9y4MIEAIQOg" },
		{ "achievement_the_super_score_2", "--" },
		{ "achievement_the_super_score_3", "CgkIvfn9y4MIEAIQOw" },
		{ "achievement_the_big_score_chilled_1", "CgkIvfn9y4MIEAIQPA" },
		{ "achievement_the_big_score_chilled_2", "--" },
		{ "achievement_the_big_score_chilled_3", "--" },
		{ "achievement_the_big_score_furious_1", "CgkIvfn9y4MIEAIQPQ" },
		{ "achievement_the_big_score_furious_2", "--" },
		{ "achievement_the_big_score_furious_3", "--" },
		{ "achievement_next_level_chilled_1", "CgkIvfn9y4MIEAIQPg" },
		{ "achievement_next_level_chilled_2", "--" },
		{ "achievement_next_level_chilled_3", "--" },
		{ "achievement_rogue_gallery_furious_1", "CgkIvfn9y4MIEAIQPw" },
		{ "achievement_rogue_gallery_furious_2", "--" },
		{ "achievement_rogue_gallery_furious_3", "--" },
		{ "achievement_the_bodyguard_furious_1", "CgkIvfn9y4MIEAIQQA" },
		{ "achievement_the_bodyguard_furious_2", "--" },
		{ "achievement_the_bodyguard_furious_3", "--" },
		{ "achievement_having_a_ball_furious_1", "CgkIvfn9y4MIEAIQQQ" },
		{ "achievement_having_a_ball_furious_2", "--" },
		{ "achievement_having_a_ball_furious_3", "--" }
	};
	
	/// <summary>
	/// Levels are held 0-based here, but every public method takes a 1-based level number, so level
	/// n lives at levels[n - 1].
	/// </summary>
	public List<AchievementLevel> levels = new List<AchievementLevel>();
	/// <summary>
	/// An empty list means progress counts on any difficulty; otherwise the current difficulty must
	/// equal one of these.
	/// </summary>
	public List<DifficultyLevel> difficultyLevelsRequired = new List<DifficultyLevel>();
	
	public const string ACHIEVEMENT_UNLOCKED_NOTIFICATION = "AchievementUnlockedNotification";
	
	/// <summary>
	/// progressStore keys are these prefixes joined to the 1-based level number, for example
	/// "progress2", "unlocked2" or "gotTicket2". countedIDs is a single comma-joined string for the
	/// whole group.
	/// </summary>
	const string progressKey = "progress";
	const string unlockedKey = "unlocked";
	const string gotTicketKey = "gotTicket";
	const string countedIDsKey = "countedIDs";

	static PlayerController _player;
	/// <summary>
	/// The !_player test uses Unity's overloaded null check, so a destroyed controller triggers a
	/// fresh scene search. It is used only to skip enemy kills that land after the player died.
	/// </summary>
	static PlayerController player
	{
		get
		{
			if (!_player)
				_player = UnityEngine.Object.FindObjectOfType<PlayerController>();
			return _player;
		}
	}

	static bool debug = false;

	public string id;
	public string descriptionKey;
	public string scoreID;
	public string steamStatID;

	/// <summary>
	/// Chosen by a case-insensitive sprite name match against AchievementController's icons. It
	/// stays null when the column is "--" or nothing matches.
	/// </summary>
	public Sprite icon;
	
	public AchievementScoringType scoringType;
	
	/// <summary>
	/// When set, the current level's progress is zeroed on the first player input of each game. In
	/// unique mode the unique-ID set is cleared then as well.
	/// </summary>
	public bool singleGameScore;
	/// <summary>
	/// When set, a level's threshold is subtracted before the surplus carries into the next level;
	/// otherwise the full value carries over.
	/// </summary>
	public bool resetProgressEachLevel;
	public bool countUniqueOnly = false;
	/// <summary>
	/// When false, any progress made while a daily mission is active is dropped.
	/// </summary>
	public bool countInDailyMissions = false;
	/// <summary>
	/// Makes non-cloud saves also write the local economic state.
	/// </summary>
	public bool saveWithAllProgress = false;
	public bool showCurrentStreak = false;
	
	/// Used for uniqueID count scoring.
	HashSet<string> uniqueItemsCountedSet = new HashSet<string>();
	
	/// <summary>
	/// Stays null until LoadProgress runs. After its sanity pass, every level's keys hold an int or
	/// a bool, and countedIDs holds a string.
	/// </summary>
	Dictionary<string, object> progressStore;

	/// <summary>
	/// Set by LoadProgress when an existing save has no countedIDs entry. It triggers a one-time
	/// migration in InitializeCollectionAchievement and is cleared at the end of Initialize.
	/// </summary>
	bool switchToOwnCountedIDs = false;

	/// <summary>
	/// Columns are read by fixed index: 1 id, 2 description key, 3 icon name, 4 scoring type, 5
	/// score ID, 6 thresholds, 7 to 11 flags, 13 Steam stat ID, 14 difficulty IDs and 15
	/// show-streak flag. A value of "--" marks an empty column.
	/// </summary>
	public AchievementGroup(Command theCommand)
	{
		if (debug)
			MDebug.Log("[ACHIEVEMENTS] parsing group: " + theCommand.joinedArgs(1));
			
		id = theCommand[1];
		descriptionKey = theCommand[2];
		if (!string.IsNullOrEmpty(theCommand[3]) && theCommand[3] != "--")
		{
			for (int i = 0; i < AchievementController.instance.allIcons.Count; i++)
			{
				Sprite iconToUse = AchievementController.instance.allIcons[i];
				if (iconToUse.name.ToLower() == theCommand[3].ToLower())
				{
					icon = iconToUse;
				}
			}
		}

		scoringType = theCommand[4].parseEnum<AchievementScoringType>();
		scoreID = theCommand[5].ToLower();
		if (scoreID == "--")
			scoreID = string.Empty;
			
		// Each comma-separated threshold becomes one level. For example, "10, 50, 100" gives
		// required scores 10, 50 and 100, store IDs id_1 to id_3, and isOnPlatform true, false,
		// true, because even indices are marked as platform levels. int.Parse throws on a
		// non-numeric entry.
		string[] scores = theCommand[6].Split(new char[]{','});
		for (int i = 0; i < scores.Length; i++)
		{
			AchievementLevel newLevel = new AchievementLevel();
			newLevel.requiredScore = int.Parse(scores[i].Trim());
			newLevel.isOnPlatform = (i % 2 == 0);
			newLevel.storeID = id + "_" + (i + 1);
			levels.Add(newLevel);
		}

		singleGameScore = theCommand[7].parseBool();

		resetProgressEachLevel = theCommand[8].parseBool();

		countUniqueOnly = theCommand[9].parseBool();

		countInDailyMissions = theCommand[10].parseBool();

		saveWithAllProgress = theCommand[11].parseBool();
		showCurrentStreak = theCommand[15].parseBool();
		steamStatID = theCommand[13];

		if (theCommand[14] != "--")
		{
            string[] difficultyIDsRequired = theCommand[14].Split(',');
            for (int i = 0; i < difficultyIDsRequired.Length; i++)
            {
                // Empty entries left by stray commas are skipped and do not add a difficulty.
                if (string.IsNullOrEmpty(difficultyIDsRequired[i]))
                    continue;
                DifficultyLevel difficulty = DifficultyController.instance.getDifficultyFromString(difficultyIDsRequired[i].Trim());
                difficultyLevelsRequired.Add(difficulty);
            }
		}
	}

	/// <summary>
	/// Returns the first locked level but never goes past levels.Count. With three levels, and
	/// levels 1 and 2 unlocked, it returns 3; with all three unlocked it still returns 3, so
	/// callers need allLevelsComplete to detect completion.
	/// </summary>
	public int currentLevel
	{
		get
		{
			int i = 1;
			for (; i < levels.Count && LevelUnlocked(i); ++i) { }
			return i;
		}
	}

	public bool allLevelsComplete
	{
		get
		{
			for (int i = 1; i <= levels.Count; i++)
			{
				if (!LevelUnlocked(i))
				{
					return false;
				}
			}

			return true;
		}
	}

	Func<int> currentStreakFunction;
	/// <summary>
	/// Uses the current level's stored progress unless a scoring type installed its own function;
	/// ConsecutiveDaysPlayed installs one.
	/// </summary>
	public int currentStreak
	{
		get
		{
			if (currentStreakFunction == null)
				return ProgressForLevel(currentLevel);

			return currentStreakFunction();
		}
	}

	/// <summary>
	/// The level number comes from the last character of column 1; for example,
	/// "achievement_notches_3" gives level 3, and a non-digit ending means level 1. That level must
	/// already exist from the constructor, or the index throws.
	/// </summary>
	public void DefineLevel(Command theCommand)
	{
		if (debug)
			MDebug.Log("[ACHIEVEMENTS] parsing level: " + theCommand.joinedArgs(1));
			
		int i = 1;
		string lastChar = theCommand[1].Substring(theCommand[1].Length - 1, 1);
		if (!int.TryParse(lastChar, out i))
			i = 1;

		levels[i - 1].isOnPlatform = theCommand[2].parseBool();
		// The store ID defaults to the row's name in column 1, and column 4 replaces it when
		// present.
		levels[i - 1].storeID = theCommand[1];
		if (!string.IsNullOrEmpty(theCommand[4]) && theCommand[4] != "--")
			levels[i - 1].storeID = theCommand[4];
		
		if (!string.IsNullOrEmpty(theCommand[3]) && theCommand[3] != "--")
		{
			levels[i - 1].googlePlayAchievementID = theCommand[3];
			if (googlePlayAchievementCodes.ContainsKey(theCommand[1]))
				levels[i - 1].googlePlayAchievementID = googlePlayAchievementCodes[theCommand[1]];
		}
	}
	
	/// <summary>
	/// With no localization, it returns the id followed by the level in brackets. Otherwise
	/// "&lt;1&gt;" is replaced with the level's threshold.
	/// </summary>
	public string LocalizedName(int level = 1)
	{
		string localized = LocalizationController.stringForKey(id);
		if (localized == null)
			return id + "[" + level.ToString() + "]";
		int requirement = levels[level - 1].requiredScore;
		// escortseconds thresholds are stored in seconds but shown in whole minutes by integer
		// division: 300 becomes 5 and 90 becomes 1.
		if (scoreID.ToLower() == "escortseconds")
			requirement /= 60;

		return localized.Replace("<1>", requirement.ToString());
	}

	public string LocalizedDescription(int level = 1)
	{
		string localized = LocalizationController.stringForKey(descriptionKey);
		if (localized == null)
			return id + "desc [" + level.ToString() + "]";
		int requirement = levels[level - 1].requiredScore;
		if (scoreID.ToLower() == "escortseconds")
			requirement /= 60;

		string workingLocalized = localized.Replace("<1>", requirement.ToString());
		// The plural fix only affects the literal word "bosses", for text whose threshold is 1.
		if (requirement == 1)
		{
			workingLocalized = workingLocalized.Replace("bosses", "boss");
		}

		return workingLocalized;
	}
	
	//- Read-write
	
	public string StoreIDForLevel(int level = 1)
	{
		// The constructor always fills storeID, so this fallback only applies if a level's ID has
		// since been emptied. A single-level group then uses the bare id.
		if (string.IsNullOrEmpty(levels[level - 1].storeID))
		{
			// Avoid index mismatches
			if (levels.Count == 1)
				return id;
			
			return id + "_" + level;
		}
		
		return levels[level - 1].storeID;
	}
	
	public int ProgressForLevel(int level = 1)
	{
		// The cast reads the dictionary directly, so it throws if LoadProgress has not run or the
		// level is outside 1..levels.Count.
		return (int)progressStore[progressKey + level];
	}
	
	public double ProgressPercentForLevel(int level = 1)
	{
		// Unlocked levels report 100 whatever is stored. Otherwise, progress 25 against a
		// threshold of 100 gives 25.0.
		if (LevelUnlocked(level))
		{
			return 100.0;
		}
		else
		{
			return (int)progressStore[progressKey + level] / (double) levels[level - 1].requiredScore * 100.0;
		}
	}
	
	//- Reset Methods

	public void ResetCurrentLevelProgress()
	{
		// Registered as the first-input observer for singleGameScore groups. It saves locally
		// only, not to the cloud.
		progressStore[progressKey + currentLevel] = 0;
		SaveProgress(false);
	}
	
	public void ResetToZero()
	{
		// Clears every level's progress, unlock and reward flags, plus both forms of the unique-ID
		// record, and writes the result without a cloud save.
		for (int i = 1; i <= levels.Count; ++i)
		{
			progressStore[progressKey + i] = 0;
			progressStore[unlockedKey + i] = false;
			progressStore[gotTicketKey + i] = false;
			progressStore[countedIDsKey] = string.Empty;
		}
		uniqueItemsCountedSet.Clear();
		
		SaveProgress(false, false);
	}
	
	public bool LevelUnlocked(int level)
	{
		return (bool)progressStore[unlockedKey + level];
	}
	
	public bool GotTicketForLevel(int level = 1)
	{
		return (bool)progressStore[gotTicketKey + level];
	}
	
	public void GrantTicketForLevel(int level = 1)
	{
		// The flag blocks a second payout for the same level: it logs an error and returns without
		// awarding.
		if (GotTicketForLevel(level))
		{
			MDebug.LogError("[ACHIEVEMENTS] Tried to grant achievement reward for '" + id + "' level " + level + " but it has already been granted!");
			return;
		}
		
		int goldenTicketsToAward = EnvironmentController.intForKey("goldenTickersToAwardForAchievement");
		EconomyController.incrementGoldenTickets(goldenTicketsToAward, "achievementReward", false);
		// GoldenTicketsCollected groups observe this notification, so the reward itself counts
		// toward those achievements.
		NotificationServer.instance.postNotification("IncrementGoldenTicketAchievemnt", goldenTicketsToAward);

		// The flag is set only after the tickets are awarded, and a cloud save then persists both
		// together.
		progressStore[gotTicketKey + level] = true;

		SaveProgress(true);
	}

	public void ResetGotTicketRewards()
	{
		// This changes memory only; nothing is written until the next SaveProgress.
		for(int i = 1; i < levels.Count; i++)
		{
			progressStore[gotTicketKey + i] = false;
		}
	}
	
	//- Incremental Writes
	
	public void IncrementProgress(int amount = 1)
	{
		if (debug)
		{
			int currentValue = ProgressForLevel(currentLevel);
			MDebug.Log("[ACHIEVEMENT] " + id + " incrementing level " + currentLevel + " by " + amount + " from " + currentValue + " to " + (currentValue + amount));
		}
		// Adds to the current level's stored value. All gating happens inside SetProgress, so a
		// blocked increment is simply lost.
		SetProgress(ProgressForLevel(currentLevel) + amount);
	}
	
	/// <summary>
	/// Intended for absolute counts such as days in a row or unique totals. It returns true
	/// whenever SetProgress was called, even if a gate inside it then discarded the value.
	/// </summary>
	public bool SetProgressIfHigher(int progress, bool ignoreDifficulty = false)
	{
		if (debug)
			MDebug.Log("[ACHIEVEMENT] " + id + " setting level " + currentLevel + " with min " + progress);
			
		if (progress > ProgressForLevel(currentLevel))
		{
			SetProgress(progress, ignoreDifficulty);
			return true;
		}

		return false;
	}
	
	//- Private Writes
	
	void SetProgress(int progress, bool ignoreDifficulty = false)
	{
		// The gates run in order: required difficulty unless ignoreDifficulty, golden tickets
		// unlocked, no blocking daily mission, and not already complete.
		if (!OnCorrectDifficultySetting() && !ignoreDifficulty)
		{
			if (debug)
				MDebug.Log("[ACHIEVEMENT] " + id + " is not being incremented due to not being required difficulty level ");
			return;
		}

		if (!EconomyController.goldenTicketsUnlocked)
			return;
			
		if (SingletonMono<DailyMissionController>.instance.currentDailyMission != null && !countInDailyMissions)
			return;
			
		if (allLevelsComplete)
			return;
			
		// A local copy is taken because the property would move to the next level once this one is
		// unlocked below.
		int currentLevel = this.currentLevel;
		int currentLevelThreshold = levels[currentLevel - 1].requiredScore;
		string levelStoreID = StoreIDForLevel(currentLevel);
		if (progress >= currentLevelThreshold)
		{
			// Stored progress is clamped to the threshold, so an unlocked level never shows more
			// than its requirement.
			progressStore[progressKey + currentLevel] = currentLevelThreshold;
			progressStore[unlockedKey + currentLevel] = true;
			
			if (levels[currentLevel - 1].isOnPlatform)
				AchievementController.instance.unlockAchievement(levelStoreID);
			NotificationServer.instance.postNotification(ACHIEVEMENT_UNLOCKED_NOTIFICATION, new AchievementDisplayData { group = this, level = currentLevel });
			
			// The surplus carries forward through recursion. With thresholds 10 and 50, reset set
			// and progress 15, level 1 stores 10 and level 2 gets 5. Without reset, level 2 gets
			// 15. The recursive call does not pass ignoreDifficulty.
			if (currentLevel < levels.Count)
			{
				if (resetProgressEachLevel)
					progress -= currentLevelThreshold;

				if (progress > 0)
					SetProgress(progress);
			}
			
			// On unlock the group saves to the cloud. A recursive call has already saved the next
			// level's state.
			SaveProgress(true);
		}
		else
		{
			progressStore[progressKey + currentLevel] = progress;
			
			// Below the threshold, partial progress is reported only for platform levels, and the
			// save is local.
			if (levels[currentLevel - 1].isOnPlatform)
				AchievementController.instance.ReportProgress(levelStoreID, progress, currentLevelThreshold, false);
				
			SaveProgress(false);
		}
	}

	public void SetSteamStat(int progress)
	{
		// escortseconds values are sent in minutes as a float; for example, 90 becomes 1.5.
		if (scoreID.ToLower() == "escortseconds")
			SteamController.SetStat(steamStatID, progress / 60f);
		else
			SteamController.SetStat(steamStatID, progress);
	}

	//- Persistence
	
	void LoadProgress()
	{
		// If the decoded JSON is not a dictionary, it becomes null and is treated exactly like a
		// first creation.
		string savedProgress = EconomyController.playerStringForKey(id);
		if (savedProgress != null)
			progressStore = GenericsJSONParser.JsonDecode(savedProgress) as Dictionary<string, object>;

		bool firstCreation = progressStore == null;
		
		//- Save data sanity
		progressStore = progressStore ?? new Dictionary<string, object>();
		// Makes sure every level has all three keys with correctly typed values, so the direct
		// casts in the accessors cannot miss.
		for (int i = 1; i <= levels.Count; ++i)
		{
			ParseOrInitializeSavedInt(progressKey + i);
			ParseOrInitializeSavedBool(unlockedKey + i);
			ParseOrInitializeSavedBool(gotTicketKey + i);
		}

		
		// An existing save without its own unique-ID store is flagged for migration from
		// AchievementController's shared set. A brand new save just starts with an empty string.
		if (!progressStore.ContainsKey(countedIDsKey))
		{
			if (countUniqueOnly)
			{
				MDebug.Log(id + " does not countain its own unique IDs store. prior progress? " + !firstCreation);
		        MDebug.Log(id + " loaded save string: " + savedProgress);
		    }

			progressStore[countedIDsKey] = string.Empty;

			if (!firstCreation)
			{
				switchToOwnCountedIDs = true;
			}
		}
		else if (progressStore[countedIDsKey] is string)
		{
			uniqueItemsCountedSet.Clear();
			// Rebuilds the in-memory set from the comma-joined string, skipping empty pieces, so
			// "a,,b" yields a and b.
			string[] countedIDArray = (progressStore[countedIDsKey] as string).Split(',');
			for (int i = 0; i < countedIDArray.Length; i++)
			{
				if (string.IsNullOrEmpty(countedIDArray[i]))
					continue;
					
				uniqueItemsCountedSet.Add(countedIDArray[i]);
			}
			MDebug.Log(id + " found " + uniqueItemsCountedSet.Count + " unique items saved");
		}
	}
	
	/// <summary>
	/// Real bools are kept as they are. A string such as "true" is parsed. A missing key gets
	/// initValue, and any other value becomes false.
	/// </summary>
	void ParseOrInitializeSavedBool(string key, bool initValue = false)
	{
		if (progressStore.ContainsKey(key))
		{
			if (progressStore[key] is bool)
				return;
			
			bool.TryParse(progressStore[key] as string, out initValue);
		}

		progressStore[key] = initValue;
	}
	
	void ParseOrInitializeSavedInt(string key, int initValue = 0)
	{
		if (progressStore.ContainsKey(key))
		{
			if (progressStore[key] is int)
				return;

			// Numbers decoded from JSON as double are rounded back to int; for example, 12.0
			// becomes 12. An unparseable string becomes 0.
			if (progressStore[key] is double)
			{
				progressStore[key] = (int) Math.Round((double) progressStore[key]);
				return;
			}
			
			int.TryParse(progressStore[key] as string, out initValue);
		}

		progressStore[key] = initValue;
	}
	
	void SaveProgress(bool cloudSave, bool localSave = true)
	{
		// Newlines are flattened to spaces before the JSON is stored as a player string.
		string jsonString = GenericsJSONParser.JsonEncode(progressStore).Replace('\n', ' ');
		
		EconomyController.setPlayerStringForKey(id, jsonString);
		
		if (cloudSave)
		{
			// A cloud save goes through EconomyController.save. Otherwise the local economic state
			// is written only when saveWithAllProgress is set.
			EconomyController.save();
		}
		else if (saveWithAllProgress)
		{
			EconomyController.instance.saveLocalEconomicState();
		}
	}
	
	//- Lifecycle

	public void Initialize()
	{
		// This must run after DefineLevel, because it reads each level's Google Play ID. All
		// observers are registered on AchievementController's gameObject.
		MDebug.LogCarnation("[ACHIEVEMENTS] '" + id + "' initializing...");

		if (!string.IsNullOrEmpty(scoreID))
			scoreID = scoreID.ToLower();
		LoadProgress();
		
		// Store platform achievements in our info objects
		for (int i = 1; i <= levels.Count; ++i)
		{
			string levelGooglePlayID = levels[i - 1].googlePlayAchievementID;
			if (!string.IsNullOrEmpty(levelGooglePlayID))
			{
				var googlePlayInstance = GooglePlayGames.PlayGamesPlatform.Instance;
				string storeID = StoreIDForLevel(i);
				googlePlayInstance.AddIdMapping(storeID, levelGooglePlayID);
			}
		}
		
		GameObject noteObject = AchievementController.instance.gameObject;
		if (singleGameScore)
			NotificationServer.instance.addObserver(noteObject, "FirstPlayerInputNotification", ResetCurrentLevelProgress);
		
		// A scoring type without a case here gets no progress observer at all.
		switch (scoringType)
		{
			case AchievementScoringType.BallBounces:
				NotificationServer.instance.addObserver(noteObject, "BallDidBounce", delegate () {IncrementProgress();});
				break;

			case AchievementScoringType.CoinsCollected:
				NotificationServer.instance.addObserver(noteObject, "CoinWasPickedUpNotification", delegate () {IncrementProgress();});
				break;

			case AchievementScoringType.CoinsSpentOnBoosts:
				NotificationServer.instance.addObserver(noteObject, "CoinsSpentOnBoostNotification", delegate (object obj) {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: CoinsSpentOnBoosts");
					IncrementProgress((int) obj);
				});
				break;
			
			case AchievementScoringType.ConsecutiveDaysPlayed:

				NotificationServer.instance.addObserver(noteObject, "ShowFitoutDidCompleteNotification", delegate () {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: ConsecutiveDaysPlayed");
					// Stores the absolute streak, so a broken streak never lowers the recorded
					// best.
					SetProgressIfHigher(EconomyController.instance.daysInARowCalendar.daysInARow);
				});

				currentStreakFunction = () => { 
					return EconomyController.instance.daysInARowCalendar.daysInARow;
				};
				break;

			case AchievementScoringType.DailyMissionMonthsCleared:
				InitializeSimpleAchievement(delegate {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: DailyMissionMonthsCleared");

					// Months cleared are recomputed before the static count is read.
					SingletonMono<DailyMissionController>.instance.CheckMonthsCleared();
					SetProgressIfHigher(DailyMissionController.clearedMonthCount);
				}, "DailyMissionWasCompleted", "ShowFitoutDidCompleteNotification", "BootstrapDidCompleteNotification");
				break;
			
			case AchievementScoringType.DailyMissionsCompleted:
				InitializeSimpleAchievement(delegate {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: DailyMissionsCompleted");
					SetProgressIfHigher(SingletonMono<DailyMissionController>.instance.completedDailyMissionCount);
				}, "DailyMissionWasCompleted", "ShowFitoutDidCompleteNotification", "BootstrapDidCompleteNotification");
				break;
			
			case AchievementScoringType.EnemiesDefeated:
				List<string> enemyIDs = EnemyInfoController.instance.allEnemyIDs;
				InitializeCollectionAchievement(noteObject, enemyIDs, "EnemyWithIDDiedNotification");
				break;
			
			case AchievementScoringType.GoldenTicketsCollected:
				NotificationServer.instance.addObserver(noteObject, "IncrementGoldenTicketAchievemnt", delegate(object obj) {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: GoldenTicketsCollected");
					// Null, non-int and non-positive amounts are ignored.
					if (obj == null)
						return;

					if (!(obj is int))
					{
						MDebug.LogError("Notification object for PlayerGoldenTicketsDidChange is not an int!");
						return;
					}

					int amountAdded = (int) obj;
					if (amountAdded <= 0)
						return;
					
					IncrementProgress(amountAdded);
				});
				break;

			case AchievementScoringType.ObjectiveGoalCollected:
				if (scoreID == "escortseconds")
				{
					// Each escort increment adds one, so progress accumulates in seconds.
					NotificationServer.instance.addObserver(noteObject, "EscortScoreDidIncrement", delegate () {
						if (debug)
							MDebug.Log("[ACHIEVEMENT] Updating: EscortScoreDidIncrement");
						IncrementProgress();
					});
				}
				else
				{
					NotificationServer.instance.addObserver(noteObject, "GotObjectiveCollectable", delegate () {
						if (debug)
							MDebug.Log("[ACHIEVEMENT] Updating: ObjectiveGoalCollected");
						// With an empty scoreID, every collectable counts. Otherwise, the current
						// objective's score object name must contain scoreID.
						if (string.IsNullOrEmpty(scoreID) || (ObjectiveController.instance.currentObjective && ObjectiveController.instance.currentObjective.scoreObject.name.ToLower().Contains(scoreID)))
							IncrementProgress();
					});
				}
				break;

			case AchievementScoringType.ObjectiveTypesCompleted:
				InitializeSimpleAchievement(delegate {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: ObjectivesCompleted");
					SetProgressIfHigher(ObjectiveController.instance.numObjectiveTypesCompleted);
				}, "ObjectiveWasCompleted", "ShowFitoutDidCompleteNotification", "BootstrapDidCompleteNotification");
				break;
			
			case AchievementScoringType.ObjectiveVariantsCompleted:
				InitializeSimpleAchievement(delegate {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: ObjectivesCompleted");
					SetProgressIfHigher(ObjectiveController.instance.numObjectiveVariantsCompleted);
				}, "ObjectiveWasCompleted", "ShowFitoutDidCompleteNotification", "BootstrapDidCompleteNotification");
				break;
			
			case AchievementScoringType.PilotsUnlocked:
				InitializeSimpleAchievement(CheckPilots, "ItemWasUnlockedNotification", "ShowFitoutDidCompleteNotification", "BootstrapDidCompleteNotification");
				break;
			
			case AchievementScoringType.Points:
				NotificationServer.instance.addObserver(noteObject, "PlayerScoreDidChange", delegate (object obj) {
					if (debug)
						MDebug.Log("[ACHIEVEMENT] Updating: Points - single-game score");
					// Adds each notification's point amount to the running total.
					if (obj != null)
						IncrementProgress((int)obj);
				});
				break;
			
			case AchievementScoringType.QuestsCompleted:
				NotificationServer.instance.addObserver(noteObject, "QuestCompleted", delegate () {IncrementProgress();});
				break;
				
			case AchievementScoringType.SidekicksUsed:
				// Sidekick IDs are every entry in the loot tables named by this environment key.
				string powerupLootTableName = EnvironmentController.stringForKey("powerup wingcats loot table");
				List<string> sideKickIDs = LootDropTableController.instance.allLootEntriesInChunkedTables(powerupLootTableName);
				InitializeCollectionAchievement(noteObject, sideKickIDs, "WingCatWithIDWasSpawned");
				break;
			
			case AchievementScoringType.UpgradeScreenBoostsBought:
				List<string> boostIDs = UnityEngine.Object.FindObjectOfType<SlotItemController>().allItemIDs;
				if (debug)
					MDebug.Log("All slot items:\n" + string.Join("\n", boostIDs.ToArray()));

				InitializeCollectionAchievement(noteObject, boostIDs, "UsedBoostWithIDFromUpgradeScreen");
				break;
		}
		
		// Cleared here so the migration happens at most once per load.
		switchToOwnCountedIDs = false;
	}

	/// <summary>
	/// The same action is subscribed to every listed notification.
	/// </summary>
	void InitializeSimpleAchievement(Action reportAction, params string[] notifications)
	{
		for (int i = 0; i < notifications.Length; i++)
		{
			NotificationServer.instance.addObserver(AchievementController.instance.gameObject, notifications[i], reportAction);
		}
	}

	void CheckPilots()
	{
		if (debug)
			MDebug.Log("[ACHIEVEMENT] Updating: PilotsUnlocked, group: " + id + "; scoreID: " + scoreID);
			
		// "gold" and "secret" count their character sets, and any other non-empty scoreID is an
		// item ID worth 1 once unlocked. An empty scoreID counts normal plus gold characters.
		if (scoreID == "gold")
		{
			SetProgressIfHigher(SpecialCharacterController.instance.totalGoldCharactersUnlocked());
		}
		else if (scoreID == "secret")
		{
			SetProgressIfHigher(SpecialCharacterController.instance.totalSecretCharactersUnlocked());
		}
		else if (!string.IsNullOrEmpty(scoreID))
		{
			bool unlocked = EconomyController.itemIsUnlocked(scoreID);
			if (unlocked)
				SetProgressIfHigher(1);
		}
		else
		{
			int progress = SpecialCharacterController.instance.totalNormalCharactersUnlocked();
			progress += SpecialCharacterController.instance.totalGoldCharactersUnlocked();
			SetProgressIfHigher(progress);
		}
	}
	
	/// <summary>
	/// In unique mode, each matching ID counts once toward progress; otherwise every matching
	/// notification increments progress.
	/// </summary>
	void InitializeCollectionAchievement(GameObject noteObject, List<string> itemIDs, string countIdNotification)
	{
		//- Initialize Achievements
		if (countUniqueOnly)
		{
			if (singleGameScore)
			{
				// For single-game scores, the set empties at first input and AddToUniqueCount
				// never persists it.
				NotificationServer.instance.addObserver(noteObject, "FirstPlayerInputNotification", uniqueItemsCountedSet.Clear);
			}
			else if (switchToOwnCountedIDs)
			{
				MDebug.Log("Switching achievement " + id + " over to own unique ID storage");
				string joinedPastUniqueIDs = string.Empty;

				// Copies this group's matching IDs out of the shared counted set. For example, if
				// a and b match, the stored string becomes "a,b".
				for (int i = 0; i < itemIDs.Count; ++i)
				{
					string itemID = itemIDs[i];
					if (IDMatches(itemID) && AchievementController.instance.uniqueItemsCounted.Contains(itemID))
					{
						MDebug.Log("Adding " + itemID + " to unique ID store for " + id);

						uniqueItemsCountedSet.Add(itemID);

						if (!string.IsNullOrEmpty(joinedPastUniqueIDs))
							itemID = "," + itemID;
						joinedPastUniqueIDs += itemID;
					}
				}

				progressStore[countedIDsKey] = joinedPastUniqueIDs;
				// ignoreDifficulty lets migrated counts land on any difficulty. If no progress
				// write happened, an explicit save still persists the new ID store.
				if (!SetProgressIfHigher(uniqueItemsCountedSet.Count, true))
					SaveProgress(false);
			}

			NotificationServer.instance.addObserver(noteObject, countIdNotification, delegate(object obj) {
				// Checked before the ID is recorded, so kills on the wrong difficulty do not use
				// up the unique entry.
				if (!OnCorrectDifficultySetting())
                    return;
				if (debug)
					MDebug.Log("[ACHIEVEMENT] " + id + " Updating: " + scoringType + " - unique only");
				string itemID = obj as string;
				if (!string.IsNullOrEmpty(itemID) && IDMatches(itemID) && !uniqueItemsCountedSet.Contains(itemID))
				{
					if (scoringType == AchievementScoringType.EnemiesDefeated)
					{
						// The kill is counted a frame later, and only if the player is still
						// alive, so a death in the same exchange cancels it.
						AnimationHelper.playOnNextFrame(AchievementController.instance, delegate {
							if (!player.isDead)
								AddToUniqueCount(itemID);
							else if (debug)
								MDebug.Log("[ACHIEVEMENT] No kamikaze allowed!");
						});
					}
					else
						AddToUniqueCount(itemID);
				}
			});
		}
		else
		{
			NotificationServer.instance.addObserver(noteObject, countIdNotification,  delegate(object obj) {
				if (debug)
					MDebug.Log("[ACHIEVEMENT] " + id + " Updating: " + scoringType + " - non-unique");
				// A null or non-string payload matches, because IDMatches treats an empty ID as a
				// match.
				if (IDMatches(obj as string))
				{
					if (scoringType == AchievementScoringType.EnemiesDefeated)
					{
						AnimationHelper.playOnNextFrame(AchievementController.instance, delegate {
							if (!player.isDead)
								IncrementProgress();
							else if (debug)
								MDebug.Log("[ACHIEVEMENT] No kamikaze allowed!");
						});
					}
					else
						IncrementProgress();
				}
			});
		}
	}

	void AddToUniqueCount(string itemID)
	{
		if (!singleGameScore)
		{
			// Appends the ID to the persisted comma string unless this is a single-game score.
			// Progress becomes the size of the set.
			string uniqueItemString = progressStore[countedIDsKey] as string;
			if (!string.IsNullOrEmpty(uniqueItemString)) uniqueItemString += ',';
			uniqueItemString += itemID;
			progressStore[countedIDsKey] = uniqueItemString;
		}

		uniqueItemsCountedSet.Add(itemID);
		SetProgressIfHigher(uniqueItemsCountedSet.Count);
	}
	
	bool IDMatches(string itemID)
	{
		if (debug)
		{
			if(scoringType == AchievementScoringType.EnemiesDefeated && !string.IsNullOrEmpty(scoreID))
			{
				MDebug.Log("Matching id for: " + itemID);
			}
		}
		if (itemID != null)
			itemID = itemID.ToLower();
		// An empty item ID or an empty scoreID always matches. Otherwise it checks for a
		// case-insensitive substring match of scoreID, which Initialize stores lowercased.
		if (string.IsNullOrEmpty(itemID) || string.IsNullOrEmpty(scoreID))
		{
			return true;
		}
		else if (itemID.ToLower().Contains(scoreID))
		{
			if(debug)
			{
				if (scoringType == AchievementScoringType.EnemiesDefeated && !string.IsNullOrEmpty(scoreID))
				{
					MDebug.LogOrange("" + id + " matched true on name");
				}
			}
			return true;
		}
		else
		{
			// For any scoring type, it falls back to the enemy info tags when the name does not
			// contain scoreID.
			EnemyInfo info = EnemyInfoController.instance.infoForEnemy(itemID);
			bool matches = info != null && info.matchesTag(scoreID);
			if(debug)
			{
				if (scoringType == AchievementScoringType.EnemiesDefeated && !string.IsNullOrEmpty(scoreID))
				{
					MDebug.LogOrange("" + id + " matched on info? " + matches);
				}
			}

			return matches;
		}
	}

	bool OnCorrectDifficultySetting()
	{
		// No listed difficulties means every difficulty qualifies.
		if(difficultyLevelsRequired.Count <= 0)
			return true;

		for (int i = 0; i < difficultyLevelsRequired.Count; i++)
		{
			if (DifficultyController.instance.currentDifficulty == difficultyLevelsRequired[i])
			{
				return true;
			}
		}

		return false;
	}
}
