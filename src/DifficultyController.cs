/*
 * Keeps the selected difficulty level and a table of per-level tuning values, and answers gameplay
 * queries from the table entry whose level matches the current one. If no entry matches, each
 * query returns its own hard-coded fallback instead. The table fills only as dispatched
 * "loadDifficultySettings" commands run, and bootstrap registers that handler after restoring the
 * saved level. changeDifficulty saves the new level to player storage and may push that level's
 * explosion detail to the LOD controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Ellavex;

public class DifficultyController : MonoBehaviour
{
	public DifficultyLevel currentDifficulty;

	public List<DifficultySettings> difficultySettings = new List<DifficultySettings>();
	static DifficultyController sharedInstance = null;
	/// <summary>
	/// Lazily finds the scene's DifficultyController and caches it; when none exists it logs an
	/// error and returns null, and the search runs again on the next access.
	/// </summary>
	public static DifficultyController instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = (DifficultyController)FindObjectOfType (typeof(DifficultyController));
				if (sharedInstance == null) {
					MDebug.LogError ("Could not locate a DifficultyController object. You have to have exactly one DifficultyController in the scene.");
					return null;
				}
			}
			return sharedInstance;
		}
	}

	/// <summary>
	/// Restores the stored level before registering the command handler, so lookups already have a
	/// level when settings entries start arriving.
	/// </summary>
	void bootstrap ()
	{
		loadCurrentDifficulty ();
		CommandDispatch.dispatcher.registerFunction ("loadDifficultySettings", loadDifficultySettings);
	}

	/// <summary>
	/// Reads command fields 1 to 9 in a fixed order: level name, display name, speed, shot delay,
	/// start quest, experience, wave increment, explosion detail name and bonus tickets. Entries
	/// are appended and never replaced, so a second entry for the same level is shadowed because
	/// lookups return the first match.
	/// </summary>
	public void loadDifficultySettings (Command theCommand)
	{
		DifficultySettings setting = new DifficultySettings ();

		// An unrecognised level name becomes Hard, so a misspelt row silently adds or shadows a
		// Hard entry.
		setting.difficultyLevel = getDifficultyFromString (theCommand [1]);
		setting.difficultyName = theCommand [2];
		// Floats are parsed with the invariant culture, so "1.3" reads the same on any locale; a
		// malformed number throws and no entry is added.
		setting.gameplaySpeed = float.Parse (theCommand [3], CultureInfo.InvariantCulture);
		setting.shotDelay = float.Parse (theCommand [4], CultureInfo.InvariantCulture);
		setting.startQuest = int.Parse (theCommand [5]);
		setting.experienceEarned = float.Parse (theCommand [6], CultureInfo.InvariantCulture);
		setting.waveIncrement = float.Parse (theCommand [7], CultureInfo.InvariantCulture);
		setting.explosionDetail = LODController.instance.getLODFromString (theCommand [8]);
		setting.bonusTickets = int.Parse (theCommand [9]);
		difficultySettings.Add (setting);
	}

	public void changeDifficulty (DifficultyLevel difficulty)
	{
		currentDifficulty = difficulty;

		// Stored as the enum's integer under the same key that loadCurrentDifficulty reads back.
		EconomyController.setPlayerIntForKey ("DifficultyLevel", (int)currentDifficulty);
		// Must follow the assignment above because explosionDetail() looks up the entry for
		// currentDifficulty.
		adjustExplosionSettings ();
	}

	void loadCurrentDifficulty ()
	{
		// With no saved value the default 2 is cast straight to the enum; a stored integer with no
		// matching settings entry makes every getter return its fallback.
		int theDifficulity = EconomyController.playerIntForKey ("DifficultyLevel", 2);
		currentDifficulty = (DifficultyLevel)theDifficulity;
	}

	/// <summary>
	/// Each getter scans the table twice, once for the null check and once for the value; with an
	/// empty table this one returns 1.3.
	/// </summary>
	public float gameplaySpeed ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().gameplaySpeed;
		}
		return 1.3f;
	}

	public float waveIncrement ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().waveIncrement;
		}
		return 1;
	}

	public int startQuest ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().startQuest;
		}
		return 1;
	}

	public float shotDelayMultiplier ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().shotDelay;
		}
		return 1;
	}

	public LODController.DeviceQualityLevel explosionDetail ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().explosionDetail;
		}
		return LODController.DeviceQualityLevel.High;
	}

	public float experienceMultiplier ()
	{
		if (currentDifficultySettings () != null) {
			return currentDifficultySettings ().experienceEarned;
		}

		return 1;
	}

	/// <summary>
	/// Linear scan where the first entry whose level equals currentDifficulty wins; returns null
	/// for an empty table or an unmatched level.
	/// </summary>
	DifficultySettings currentDifficultySettings ()
	{
		for (int i = 0; i < difficultySettings.Count; i++) {
			if (difficultySettings [i].difficultyLevel == currentDifficulty) {
				return difficultySettings [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matching goes through getDifficultyFromString, so any unknown name such as "nightmare"
	/// returns the Hard entry when one exists.
	/// </summary>
	public DifficultySettings getDifficultySettings (string setting)
	{
		for (int i = 0; i < difficultySettings.Count; i++) {
			if (difficultySettings [i].difficultyLevel == getDifficultyFromString (setting.ToLower ())) {
				return difficultySettings [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Case-insensitive, so "EXTREME" maps to Extreme; an empty or unrecognised string maps to
	/// Hard, and a null key throws on ToLower.
	/// </summary>
	public DifficultyLevel getDifficultyFromString (string key)
	{
		if (key.ToLower () == "easy") {
			return DifficultyLevel.Easy;
		}
		if (key.ToLower () == "medium") {
			return DifficultyLevel.Medium;
		}
		if (key.ToLower () == "hard") {
			return DifficultyLevel.Hard;
		}
		if (key.ToLower () == "extreme") {
			return DifficultyLevel.Extreme;
		}

		return DifficultyLevel.Hard;
	}

	/// <summary>
	/// Steps down one level, for example Hard to Medium; from Easy it logs an error and returns
	/// Easy.
	/// </summary>
	public DifficultyLevel getLowerDifficulty ()
	{
		if (currentDifficulty == DifficultyLevel.Medium) {
			return DifficultyLevel.Easy;
		}
		if (currentDifficulty == DifficultyLevel.Hard) {
			return DifficultyLevel.Medium;
		}
		if (currentDifficulty == DifficultyLevel.Extreme) {
			return DifficultyLevel.Hard;
		}
		MDebug.LogError ("[DifficultyController] Tried to get a lower difficulty that doesn't exist");
		return DifficultyLevel.Easy;
	}

	/// <summary>
	/// Steps up one level, for example Easy to Medium; from Extreme it logs an error and returns
	/// Medium.
	/// </summary>
	public DifficultyLevel getHigherDifficulty ()
	{
		if (currentDifficulty == DifficultyLevel.Easy) {
			return DifficultyLevel.Medium;
		}
		if (currentDifficulty == DifficultyLevel.Medium) {
			return DifficultyLevel.Hard;
		}
		if (currentDifficulty == DifficultyLevel.Hard) {
			return DifficultyLevel.Extreme;
		}
		MDebug.LogError ("[DifficultyController] Tried to get a higher difficulty that doesn't exist");
		return DifficultyLevel.Medium;
	}

	/// <summary>
	/// The checks run in this order: quality Off leaves it alone; a player-set flag leaves it
	/// alone; an earlier difficulty-driven change is reapplied for the new level; otherwise only
	/// High is replaced, and Medium is left alone.
	/// </summary>
	void adjustExplosionSettings ()
	{
		LODController.DeviceQualityLevel setting = LODController.instance.ExplosionQuality;
		// if device is off...don't change it
		if (setting == LODController.DeviceQualityLevel.Off) {
			return;
		}
		string changedByPlayer = EconomyController.playerStringForKey ("HasChangedExplosionDifficultyByPlayer");
		bool hasChangedByPlayer = Ellavex.MathfExtensions.parseBool (changedByPlayer);
		if (hasChangedByPlayer) {
			return;
		}
		string changedByDifficulty = EconomyController.playerStringForKey ("HasChangedExplosionDetailByDifficulty");
		bool hasChangedByDifficulty = Ellavex.MathfExtensions.parseBool (changedByDifficulty);
		// if we changed this by difficulty...change it again
		if (hasChangedByDifficulty) {
			LODController.instance.ExplosionQuality = explosionDetail ();
			return;
		}
		// if explosion detail is off or regular...dont change it
		if (setting == LODController.DeviceQualityLevel.Off || setting == LODController.DeviceQualityLevel.Medium) {
			return;
		}
		if (setting == LODController.DeviceQualityLevel.High) {
			LODController.instance.ExplosionQuality = explosionDetail ();
			// Setting this flag sends later difficulty changes through the reapply branch above,
			// so the explosion quality keeps following the level until the player changes it.
			EconomyController.setPlayerStringForKey ("HasChangedExplosionDetailByDifficulty", "YES");
		}
	}
}
