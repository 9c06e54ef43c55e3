/*
 * Holds one dated daily mission: pilot, terrain, quest, objective and modifiers, parsed from a
 * command whose arguments give each part. The constructor resolves names against
 * DailyMissionController's lists and replaces unknown pilots or terrains using a PRNG seeded from
 * the mission date, so every player gets the same replacement for that date. Start makes the
 * mission the controller's current one, seeds the controller's PRNGs for its date and applies its
 * modifiers. End undoes the modifier effects and clears it. Complete records completion in saved
 * player data and awards golden tickets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ellavex;
using System.Linq;
using Boomlagoon.JSON;

[Serializable]
public class DailyMission {
	public const string DAILY_MISSION_COMPLETE_NOTIFICATION = "DailyMissionWasCompleted";
	public const string DAILY_MISSION_STARTED_NOTIFICATION = "DailyMissionWasStarted";

	public DateTime date;
	public string quest;
	public Objective objective;
	public GameModifierPack modifierPack;
	public List<GameModifier> modifiers = new List<GameModifier>();
	public string pilot;
	public string terrain;

	/// <summary>
	/// Built once for all instances, from SpecialCharacterController's ordered characters, when the
	/// first mission is parsed.
	/// </summary>
	static List<string> allPilotIDs;
	public DailyMission() {
	}

	/// <summary>
	/// Argument layout is 1 date, 2 pilot, 3 terrain, 4 quest, 5 objective name, 6 optional
	/// modifier list. If the date or objective can't be resolved it logs and returns early, leaving
	/// the later fields unset.
	/// </summary>
	public DailyMission(Command command, DailyMissionController controller) {
		if(!DateTime.TryParse(command[1], out date)) {
			MDebug.LogError("Could not parse daily mission date: " + command[1]);
			return;
		}
		// Matching ignores case; if several objectives share a name the last one wins.
		for(int i = 0; i < controller.allObjectives.Count; i++) {
			if(controller.allObjectives[i].name.ToLower() == command[5].ToLower()) {
				objective = controller.allObjectives[i];
			}
		}
		if(objective == null) {
			MDebug.LogError("Could not parse daily mission objective: " + command[5]);
			return;
		}
		if(command.argCount > 6) {
			// Splits on commas and spaces, so "GunNone, BoostStingy" gives two names. A lone name
			// is first tried as a pack and its modifiers are copied in. Every name is then also
			// matched against single modifiers, so one name can add both a pack's modifiers and a
			// modifier of the same name.
			var parts = command[6].Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 1) {
				for (int x = 0; x < controller.allModifierPacks.Count; x++) {
					if (controller.allModifierPacks[x].name.ToLower() == parts[0].ToLower()) {
						modifierPack = controller.allModifierPacks[x];
						for (int y = 0; y < modifierPack.modifiers.Count; y++) {
							modifiers.Add(modifierPack.modifiers[y]);
						}
					}
				}
			}
			for (int modifierStringIndex = 0; modifierStringIndex < parts.Length; modifierStringIndex++) {
				for (int i = 0; i < controller.allModifiers.Count; i++) {
					if (controller.allModifiers[i].name.ToLower() == parts[modifierStringIndex].ToLower()) {
						modifiers.Add(controller.allModifiers[i]);
					}
				}
			}
		}
		pilot = command[2];
		terrain = command[3];
		quest = command[4];

		if (allPilotIDs == null) {
			var pilots = SpecialCharacterController.instance.orderedCharacters;
			allPilotIDs = new List<string>();
			for (int i = 0; i < pilots.Count; i++) {
				allPilotIDs.Add(pilots[i].characterID);
			}
		}

		var pilotFallbackSafetySet = ConfigurationController.instance.allPilotsAllVersions;
		// An unknown pilot is replaced by drawing from allPilotsAllVersions with the
		// "pilotFallback" stream for this date, repeating until the draw is one of the ordered
		// characters.
		if (!allPilotIDs.Contains(pilot)) {
			var fallbackSafetyRandom = DeterministicController.instance.InitializeRandomForKeyWithDate("pilotFallback", date);
			while (!allPilotIDs.Contains(pilot)) {
				pilot = pilotFallbackSafetySet[fallbackSafetyRandom.Range(0, pilotFallbackSafetySet.Count)];
			}
		}

		// The terrain fallback draws from allTerrainIDs until a loot table exists for the terrain;
		// after 10 failed draws it gives up and keeps the last draw.
		int fallbackCheck = 0;
		if (!LootDropTableController.instance.tableExists(terrain)){
			var randomFallBack = DeterministicController.instance.InitializeRandomForKeyWithDate("terrainFallback", date);
			while (!LootDropTableController.instance.tableExists(terrain)) {
				terrain = controller.allTerrainIDs[randomFallBack.Range(0, controller.allTerrainIDs.Count)];
				fallbackCheck++;
				if (fallbackCheck == 10) {
					MDebug.Log("Dana you messed up");
					break;
				}
			}
		}
	}

	/// <summary>
	/// One tab-separated row: date as yyyy-MM-dd, pilot, terrain, quest, objective name, then the
	/// modifier names joined with ", ".
	/// </summary>
	public string tsvString {
		get {
			string[] modifierNames = new string[modifiers.Count];
			for (int i = 0; i < modifiers.Count; i++) {
				modifierNames[i] = modifiers[i].name;
			}
			var sb = new StringBuilder();
			sb.Append(date.ToString("yyyy-MM-dd"));
			sb.Append("\t" + pilot);
			sb.Append("\t" + terrain);
			sb.Append("\t" + quest);
			sb.Append("\t" + objective.name);
			sb.Append("\t" + string.Join(", ", modifierNames));
			return sb.ToString();
		}
	}

	#region Preview
	/// <summary>
	/// Shows the terrain and pilot on the character selection screen without starting the mission;
	/// it needs a CharacterSelectionController in the scene.
	/// </summary>
	public void Preview() {
		TerrainMachine.instance.replaceTerrainFromTable(terrain);
		var css = UnityEngine.Object.FindObjectOfType<CharacterSelectionController>();
		GameController.instance.currentCharacterKey = pilot;
		SpecialCharacterController.instance.characterDidChange(pilot);
		css.setHeadWithKey(pilot);
	}
	#endregion

	/// <summary>
	/// Order matters. Another running mission is ended first so its modifiers are reset. This
	/// mission then becomes current before InitialisePRNGsForDate, because SetPRNGsForNextMission
	/// returns early when no mission is current.
	/// </summary>
	public void Start() {
		MDebug.Log("[DAILY MISSION] Start: " + date.ToShortDateString() + " - " + objective.name);
		MDebug.Log("[DAILY MISSION] Am I in game mode? " + GameController.instance.isInGameMode());
		if (DailyMissionController.instance.currentDailyMission != null &&  DailyMissionController.instance.currentDailyMission != this) {
			MDebug.Log("[DAILY MISSION] Ending existing");
			DailyMissionController.instance.EndCurrentDailyMission();
		}
		DailyMissionController.instance.currentDailyMission = this;

		LootDropTableController.instance.ResetAllLastPicks();

		DailyMissionController.instance.InitialisePRNGsForDate(date);

		// Banners appear only in game mode; the hint follows 2.5 s later, after the objective
		// name, and is skipped when empty.
		if(GameController.instance.isInGameMode()) {
			UpgradeController.instance.resetUpgrade();
			GameController.instance.showPanelWithName("BouncingBallController", 2.0f);
			GameController.instance.showPanelWithName("BallModeScorePanel", 2.0f);
			GameController.instance.showPanelWithName("BallModeHighScorePanel", 2.0f);
			NotificationServer.instance.postNotification("ShowStatusBannerNotification", objective.localizedName);
			AnimationHelper.playAfterDelay(DailyMissionController.instance, 2.5f, () => {
				if(objective.localizedHint == string.Empty || objective.localizedHint == null){
					return;
				}
				NotificationServer.instance.postNotification("ShowStatusBannerNotification", objective.localizedHint);
			});
		}

		var coinAutoDropper = PlaylistController.instance.GetComponent<PowerupAutoDropper>();

		// Drop-rate multiples compound: starting from 1, modifiers of 2 and 0.5 leave the rate at
		// 1. End sets it back to 1 rather than dividing.
		foreach(var modifier in this.modifiers){
			modifier.ApplyLootPointsMultipliers();
			coinAutoDropper.rateMultiplier *= modifier.powerupDropRateMultiple;
		}

		ObjectiveController.instance.StartNewObjective(objective);
		PlaylistController.instance.startNewQuestByName(quest);

		// The flag is set by setupMission; the deferred playlist is started here once and the flag
		// cleared.
		if(GameController.delayStartingPlaylist){
			GameController.delayStartingPlaylist = false;
			var plc = UnityEngine.Object.FindObjectOfType<PlaylistController>();
			plc.startMainPlaylist(null);
			NotificationServer.instance.postNotification("PlaylistShouldRestartNotification");

		}
		NotificationServer.instance.postNotification(DAILY_MISSION_STARTED_NOTIFICATION, this);

	}

	/// <summary>
	/// The saved flag makes this run once per date. The flag is written before CheckMonthsCleared,
	/// so the month check already sees this day as complete.
	/// </summary>
	public void Complete() {
		if (isCompleted) return;

		NotificationServer.instance.postNotification("DailyMissionsProgressControllerGrabInfo");
		EconomyController.setPlayerStringForKey(completedStateKey, "true");
		DailyMissionController.instance.completedDailyMissionCount++;
		DailyMissionController.instance.CheckMonthsCleared();
		NotificationServer.instance.postNotification(DAILY_MISSION_COMPLETE_NOTIFICATION);

		// The base award is the easy amount, or 200 when the gold coin doubler is unlocked, plus
		// the difficulty bonus. With easy 50 and hard 80 on hard, the player gets 50 + 30 = 80.
		int ticketsToAward = EnvironmentController.intForKey("goldenTicketsToAward_Easy");
		string coinDoublerKey = PowerupController.instance.coinDoublerItemID + "_gold";
		if(EconomyController.itemIsUnlocked(coinDoublerKey)) {
			ticketsToAward = 200;
		}
		ticketsToAward += DailyMissionController.instance.ticketBonusForDifficultyLevel();

		EconomyController.incrementGoldenTickets(ticketsToAward, "dailyMissionWin");
		NotificationServer.instance.postNotification("IncrementGoldenTicketAchievemnt", ticketsToAward);

		ObjectiveController.instance.TicketExplosion(ticketsToAward, 1.2f);
	}

	/// <summary>
	/// Does nothing unless this is the current mission; otherwise resets its modifiers and PRNGs
	/// and moves it to lastDailyMission.
	/// </summary>
	public void End() {
		if(DailyMissionController.instance.currentDailyMission != this) {
			return;
		}

		NotificationServer.instance.postNotification("DailyMissionsProgressControllerGrabInfo");

		foreach(var modifier in this.modifiers){
			modifier.ResetLootPointsMultipliers();
		}

		PlaylistController.instance.GetComponent<PowerupAutoDropper>().rateMultiplier = 1f;

		ObjectiveController.instance.EndObjective();
		DailyMissionController.instance.ResetPRNGsToUnknownKeys();
		DailyMissionController.instance.lastDailyMission = DailyMissionController.instance.currentDailyMission;
		DailyMissionController.instance.currentDailyMission = null;
	}

	#region Save Data
	/// <summary>
	/// Score progress is keyed by date and objective name, while the completion and unlock keys use
	/// only the date. Month and day are not zero-padded, so month 3 day 7 yields "-3-7".
	/// </summary>
	string cumulativeScoreKey {
		get {
			return "DailyMissionCumulativeScoreProgress" + date.Year + "-" + date.Month + "-" + date.Day + "-" + objective.name;
		}
	}

	public int cumulativeScore {
		get {
			return EconomyController.playerIntForKey(cumulativeScoreKey, 0);
		}
		set {
			EconomyController.setPlayerIntForKey(cumulativeScoreKey, value);
		}
	}

	public string completedStateKey {
		get {
			return "dailymissioncompleted-" + date.Year + "-" + date.Month + "-" + date.Day;
		}
	}

	public string unlockedStateKey {
		get {
			return "dailymissionunlocked-" + date.Year + "-" + date.Month + "-" + date.Day;
		}
	}

	/// <summary>
	/// Reads the saved string through parseBool; Complete stores "true" here.
	/// </summary>
	public bool isCompleted {
		get {
			return EconomyController.playerStringForKey(completedStateKey).parseBool();
		}
	}

	public bool isUnlocked {
		get {
			return EconomyController.playerStringForKey(unlockedStateKey).parseBool();
		}
	}
	#endregion

	#region Loadout Preview
	/// <summary>
	/// Loadout preview: applies pilot and terrain and sets static flags that suppress upgrade
	/// status and defer the playlist until Start runs.
	/// </summary>
	public void setupMission() {
		setPilot();
		setTerrain();
		UpgradeController.suppressUpgradeStatus = true;
		GameController.delayStartingPlaylist = true;
	}

	void setPilot() {
		GameController.instance.currentCharacterKey = pilot;
		NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");
		GameController.instance.player.swapper.startAnimation();
		SpecialCharacterController.instance.characterDidChange(pilot);
	}

	void setTerrain() {
		SpecialCharacterController.instance.setTerrain(terrain);
		NotificationServer.instance.postNotification("TerrainLightsNeedUpdateNotification");
	}
	#endregion
}
