/*
 * Reads the current session's character, weapon, kill count and playlist progress from
 * EconomyController, EnemyInfoController and PlaylistController. It packages them as a dictionary
 * or as a readable string. Every playlist and enemy read goes through the singleton instances, so
 * these must exist before those methods are called.
 */
using System.Collections.Generic;

public static class GameState 
{
	/// <summary>
	/// Returns null when no character has been saved, and ToDict then stores that null as the
	/// value.
	/// </summary>
	public static string characterSelected() { return EconomyController.playerStringForKey("character selected", null); }
	public static int enemiesKilled() { return EnemyInfoController.instance.totalEnemyKilledCount; }
    public static string missionName() { return PlaylistController.instance.MissionName; }
	public static int missionCount() { return PlaylistController.instance.missionCount;}
	public static int questCount() { return PlaylistController.instance.questCount;}
	/// <summary>
	/// The timer is truncated toward zero, so 12.9 seconds reports 12.
	/// </summary>
	public static int roundTimer() { return (int) PlaylistController.instance.timer; }
	public static string waveName() { return PlaylistController.instance.name; }
	public static int waveCount() { return PlaylistController.instance.waveCount;}
	public static string weaponSelected() { return EconomyController.playerStringForKey("slot item selected", null); }

	public static string questName() {
		if (PlaylistController.instance.currentQuest != null) {
			return PlaylistController.instance.currentQuest.name;
		} else {
			// Before any quest is current, this reports the fixed name startup.
			return "startup";
		}
	}

	/// <summary>
	/// Each call builds a new dictionary with ten upper-case keys, one Add per key.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string,object> ToDict() {
		Dictionary<string,object> dict = new Dictionary<string,object>();
		dict.Add("CHARACTER", characterSelected());
		dict.Add("ENEMIES", enemiesKilled());
		dict.Add("MISSION_NAME", missionName());
		dict.Add("MISSIONS", missionCount());
		dict.Add("QUEST_NAME", questName());
		dict.Add("QUESTS", questCount());
		dict.Add("TIME", roundTimer());
		dict.Add("WAVE_NAME", waveName());
		dict.Add("WAVES", waveCount());
		dict.Add("WEAPON", weaponSelected());
		return dict;
	}

	public new static string ToString() {
		// Gives the same ten values as ToDict on one line, in a different order.
		return " Character:" + characterSelected() + " Weapon:" + weaponSelected() + " Enemies:" + enemiesKilled() + " Quest name:" + questName() + " Quests:" + questCount() + " Mission name:" + missionName() + " Missions:" + missionCount() + " Time (s):" + roundTimer() + " Wave name" + waveName() + " Waves:" + waveCount();
	}
}
