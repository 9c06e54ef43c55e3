/*
 * Singleton that keeps every daily mission by date, the lookup lists missions are parsed against,
 * and the deterministic random streams a mission uses. bootstrap registers the "AddDailyMission"
 * command, so each command becomes a DailyMission stored under its date, with its month tracked
 * for CheckMonthsCleared. InitialisePRNGsForDate seeds named PRNGs from the mission date.
 * SetPRNGsForNextMission and SetPRNGsForNextWave then reseed the wave, powerup-choice and enemy
 * streams with mission and wave counters, so play repeats per date. ResetPRNGsToUnknownKeys
 * returns the streams to unknown seeds when no mission runs.
 */
using System;
using System.Collections.Generic;
using Ellavex;
using System.Text;
using System.Linq;
using System.IO;
using UnityEngine;

public class DailyMissionController : SingletonMono<DailyMissionController> {
	public Dictionary<DateTime, DailyMission> dailyMissionsByDate = new Dictionary<DateTime, DailyMission>();
	public List<Objective> allObjectives;
	public List<GameModifier> allModifiers;
	public List<GameModifierPack> allModifierPacks;
	public List<string> exclusiveModifierTags;

	[NonSerialized]
	public DailyMission currentDailyMission;
	[NonSerialized]
	public DailyMission lastDailyMission;
	public string outputFile;
	public string startDate, endDate;
	[Tooltip("Note: the actual proportion of modifier packs generated will be less than this, due to modifier tag restrictions on the objectives limiting the valid modifiers")]
	public float modifierPackChance;
	public List<QuestDefinitionHolder> allQuests;

	/// <summary>
	/// Used as a fallback when unspecified terrains are to be generated for given dates. Generally avoids empty or one-off terrains (eg. hangar)
	/// </summary>
	public List<string> allTerrainIDs;
	/// <summary>
	/// Used as a fallback when unspecified pilots are to be generated for given dates.
	/// </summary>
	public List<SpecialCharacter> allPilots;

	public DailyMission testMission;

	public bool logPRNGdata;
	public string missionGenerationRandomSeed;

	/// <summary>
	/// Seeded from the date when a mission starts and set back to unknown seeds afterwards;
	/// WaveSelection, PowerupChoice and EnemySpawns are also reseeded per mission or wave.
	/// </summary>
	readonly string[] randomKeysToInitialize = new string[] {"ObjectiveGoalSpawns", "PowerupSpawns", "PowerupChoice", "PowerupEnemyDrop", "CollectableSpawns", "PowerupAutoDrops", "MissionSelection", "WaveSelection", "EnemySpawns" };

	public const string MONTH_CLEARED_NOTIFICATION = "DailyMissionMonthClearedNotification";

	public static int clearedMonthCount {
		get {
			return EconomyController.playerIntForKey("dailymissionmonthscleared");
		}

		// Posts the month-cleared notification only when the count rises, then saves the new
		// value.
		private set {
			if(value > clearedMonthCount) {
				NotificationServer.instance.postNotification(DailyMissionController.MONTH_CLEARED_NOTIFICATION);
			}
			EconomyController.setPlayerIntForKey("dailymissionmonthscleared", value);
		}
	}

	#region Bootstrap
	public void bootstrap() {
		MDebug.Log("DailyMissionController starting up...");
		CommandDispatch.dispatcher.registerFunction("AddDailyMission", AddDailyMission);
		NotificationServer.instance.addObserver(gameObject, "ObjectiveWasCompleted", CompleteObjective);
		NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", OnFitoutScreen);
		NotificationServer.instance.addObserver(gameObject, "GameShouldLoadNotification", OnFitoutScreen);
		// Starts on unknown seeds so play outside a daily mission isn't tied to any date.
		ResetPRNGsToUnknownKeys();	
	}

	/// <summary>
	/// Makes the golden ticket machine available once enough characters are unlocked, and does
	/// nothing once golden tickets are already unlocked.
	/// </summary>
	public void OnFitoutScreen() {
		if(EconomyController.goldenTicketsUnlocked){
			return;
		}

        //We want to ignore the default character, so it's one less
		var allCharsUnlocked = SpecialCharacterController.instance.totalNormalCharactersUnlocked() - 1;

		var countForDailyMissions = EnvironmentController.intForKey("unlockDailyMissionsAfterCharacterCount");

		// With a threshold of 3, four unlocked normal characters count as 3, so the machine is
		// enabled and saved after 0.5 s.
		if(allCharsUnlocked >= countForDailyMissions){
			AnimationHelper.playAfterDelay(this, 0.5f, () => {
				EconomyController.setPlayerStringForKey("goldenTicketMachineIsAvailable", "true"); 
				NotificationServer.instance.postNotification("UpdateTicketsVisibilityNotification");
				EconomyController.save();
			});
		}
	}
	
	#endregion

	/// <summary>
	/// A month counts as cleared if its saved flag is set, or if every day that has a mission is
	/// completed; days with no mission don't block it. New clears are flagged, so a cleared month
	/// stays counted.
	/// </summary>
	public void CheckMonthsCleared() {
		float startTime = UnityEngine.Time.realtimeSinceStartup;
        int monthCount = 0;
		for(int i = 0; i < allMonths.Count; i++) { //iterate over all month flags we're tracking (dailymissionmonthclearedYEAR-MONTH)
            int year = allMonths[i].Year, month = allMonths[i].Month;
            string key = "dailymissionmonthcleared" + year + "-" + month;
            if(EconomyController.itemIsUnlocked(key)) {
                monthCount++;
                continue;
            }

            bool monthFinished = true;
            for(int day = 1; day <= DateTime.DaysInMonth(year, month); day++) { //count per day
                DateTime dt = new DateTime(year, month, day);
                if(dailyMissionsByDate.ContainsKey(dt)) { //check daily missions exist
                    if(dailyMissionsByDate[dt].isCompleted == false) { //check whether daily missions are complete
                        monthFinished = false;
                        break;
                    }
                }
            }

            if(monthFinished) {
                monthCount++;
                EconomyController.unlockItem(key);
            }
		}
		clearedMonthCount = monthCount;
		MDebug.Log("Time taken to check daily mission months cleared: " + (UnityEngine.Time.realtimeSinceStartup - startTime));
	}

	#region Completion
	/// <summary>
	/// Any saved key with either prefix counts, whatever its value.
	/// </summary>
	public bool hasPlayedDailyMission() {
		var allKeys = EconomyController.instance.stateHolder.allKeys();
		for(int i = 0; i < allKeys.Count; i++) {
			if(allKeys[i].StartsWith("dailymissioncompleted") || allKeys[i].StartsWith("dailymissionunlocked"))
				return true;
		}
		return false;
	}
	#endregion

	public void CompleteObjective() {
		MDebug.Log("Completed objective!");
		SegmentController.completedDailyMission();
	}

	public void EndCurrentDailyMission() {
		if(currentDailyMission != null) {
			currentDailyMission.End();
		}
	}

	/// <summary>
	/// Uses an exact, case-sensitive name match, unlike the case-insensitive parsing in
	/// DailyMission.
	/// </summary>
	public bool ModifierIsActive(string modifier) {
		if(currentDailyMission == null) {
			return false;
		}

		for(int i = 0; i < currentDailyMission.modifiers.Count; i++) {
			if(currentDailyMission.modifiers[i].name == modifier) {
				return true;
			}
		}
		return false;
	}

	#region Adding
	/// <summary>
	/// Dictionary.Add throws on a second mission for the same date; the error is caught and logged
	/// with the mission's row, and the first mission is kept. Saved completions raise the completed
	/// count as missions load.
	/// </summary>
	public void AddDailyMission(Command command) {
		DailyMission newMission = new DailyMission(command, this);
		try {
			dailyMissionsByDate.Add(newMission.date, newMission);
			if (newMission.isCompleted) {
                completedDailyMissionCount++;
			}

			DateTime monthWeAreIn = new DateTime(newMission.date.Year, newMission.date.Month, 1); //we want the first day of the month
			if(!allMonths.Contains(monthWeAreIn)) {
				allMonths.Add(monthWeAreIn); //make sure we track all months in the list
			}
		} catch(Exception ex) {
            MDebug.LogError("Could not add daily mission; exception: " + ex.GetType().Name + ": " + ex.Message + "\n" + newMission.tsvString);
		}
	}

	/// <summary>
	/// Bonus is the current difficulty's award minus the easy award: easy 50 and hard 80 give 30 on
	/// hard. A result below zero becomes 0.
	/// </summary>
	public int ticketBonusForDifficultyLevel() {
		int numTickets = 0;
		int easyTickets = EnvironmentController.intForKey("goldenTicketsToAward_Easy");
		string difficulty = DifficultyController.instance.currentDifficulty.ToString();
		string key = "goldenTicketsToAward_" + difficulty.ToString();
		numTickets = EnvironmentController.intForKey(key);

		//We always want tickets tracked to value on easy, so reduce the tickets by what would have been the amount on easy
		numTickets -= easyTickets;

		if(numTickets < 0) {
			numTickets = 0;
		}

		return numTickets;
	}
	#endregion

	#region Preview
	public void ExitPreview() {
	}
	#endregion

	#region Randomness
	/// <summary>
	/// Records the start time used for the log file name and seeds the default stream and every
	/// listed key from the date. It then sets mission to -1 so SetPRNGsForNextMission raises it to
	/// 0 and seeds the first mission's streams.
	/// </summary>
	public void InitialisePRNGsForDate(DateTime date) {
		missionStartTime = DateTime.Now;
		DeterministicController.instance.InitializeDefaultRandomWithDate(date);
		foreach(var key in this.randomKeysToInitialize) {
			DeterministicController.instance.InitializeRandomForKeyWithDate(key, date);
		}
		mission = -1;
		SetPRNGsForNextMission();
	}

	public void ResetPRNGsToUnknownKeys() {
		MDebug.LogRed("Resetting to unknown.....");
		DeterministicController.instance.InitializeDefaultRandomWithUnknownSeed();
		foreach(var key in this.randomKeysToInitialize) {
			DeterministicController.instance.InitializeRandomForKeyWithUnknownSeed(key);
		}
	}

	public void LogNewMissionName(string name) {
	}

	/// <summary>
	/// Each call advances mission and resets wave to -1, so the next SetPRNGsForNextWave uses wave
	/// 0. WaveSelection and PowerupChoice are seeded from the date plus the mission index, so the
	/// third mission passes "2".
	/// </summary>
	public void SetPRNGsForNextMission() {
		if(currentDailyMission == null) {
			return;
		}
		mission++;
		wave = -1;
		DeterministicController.instance.InitializeRandomForKeyWithDate("WaveSelection", currentDailyMission.date, true, mission.ToString());
		DeterministicController.instance.InitializeRandomForKeyWithDate("PowerupChoice", currentDailyMission.date, true, mission.ToString());
	}

	public void LogNewWaveName(string name) {
	}

	/// <summary>
	/// EnemySpawns is seeded from the date, the mission index and the wave index, so mission 1 wave
	/// 0 passes "1" and "0".
	/// </summary>
	public void SetPRNGsForNextWave() {
		if(currentDailyMission == null) {
			return;
		}
		wave++;
		DeterministicController.instance.InitializeRandomForKeyWithDate("EnemySpawns", currentDailyMission.date, true, mission.ToString(), wave.ToString());
	}

	public void LogNewEnemyName(string name) {
	}

	public void LogPRNGHashString(string hashString) {
	}

	/// <summary>
	/// Lines are only buffered here; SaveLogLines writes them out.
	/// </summary>
	public void LogPRNGUse(PRNG prng, UInt64 seed, UInt64 result) {
		logLines.Add("            " + prng.name + ": " + seed + "->" + result);
	}

	/// <summary>
	/// Every name is followed by ", ", so two modifiers give "GunNone, BoostStingy, "; with no
	/// mission it is empty.
	/// </summary>
	public string activeModifiersString {
		get {
			if(currentDailyMission == null) {
				return string.Empty;
			}
			
			var sb = new System.Text.StringBuilder();
			for(int i = 0; i < currentDailyMission.modifiers.Count; i++) {
				sb.Append(currentDailyMission.modifiers[i].name + ", ");
			}
			return sb.ToString();
		}
	}

	#endregion

	#region Logging
	readonly List<string> logLines = new List<string>();
    internal int completedDailyMissionCount;
    private int mission;
    private int wave;
    private DateTime missionStartTime;

	/// <summary>
	/// Writes only when logPRNGdata is set, to a mission-logs folder next to the data path, with
	/// the file named from missionStartTime's long time string.
	/// </summary>
	public void SaveLogLines() {
		if(!logPRNGdata) {
			return;
		}
		var path = Application.dataPath + "/../mission-logs/";
		if(!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}

		File.WriteAllLines(path + missionStartTime.ToLongTimeString() + ".dmlog", logLines.ToArray());
	}
	#endregion

    /// <summary>
    /// First-of-month dates of every added mission, without duplicates; CheckMonthsCleared walks
    /// this list.
    /// </summary>
    private List<DateTime> allMonths = new List<DateTime>();
}
