/*
 * Asset describing one daily-mission modifier: difficulty counts, a quest blacklist, incompatible
 * modifiers, tags and chance through ITagged, loot-point multipliers and a powerup drop-rate
 * multiple. DailyMission.Start calls ApplyLootPointsMultipliers and multiplies the powerup auto
 * dropper's rate by powerupDropRateMultiple. DailyMission.End calls ResetLootPointsMultipliers.
 * Localization keys come from the asset name, or the override key, passed through
 * TagUtils.StripNumbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Game Modifier", fileName = "New Game Modifier", order = 1)]
public class GameModifier : ScriptableObject, IHasLocalizedNameDesc, ITagged {

	public int difficultyInitialQuestCount;
	public int difficultyInitialMissionCount;
	public int difficultyInitialWaveCount;
	public List<QuestDefinitionHolder> questBlacklist;
	public List<GameModifier> dontIncludeWithModifiers = new List<GameModifier>();
	[System.Serializable]
	public class LootPointsMultiplier{
		public string lootTable, lootKey;
		public float multiplier;
	}
	public List<LootPointsMultiplier> lootPointsMultipliers = new List<LootPointsMultiplier>();

	/// <summary>
	/// Multiplied into the PowerupAutoDropper rate when a mission starts; 1 leaves the rate
	/// unchanged.
	/// </summary>
	public float powerupDropRateMultiple = 1f;

	public List<string> tags = new List<string>();

	public float chance = 1f;

	//To be used when mod makes no sense for player to see
	public string overrideLocNameKey;

	#region tags
	public List<string> Tags { get { return tags; } }
	public float Chance { get { return chance; } }
	#endregion

	#region Loc keys
	/// <summary>
	/// When overrideLocNameKey is set it replaces the asset name as the base of both localization
	/// keys.
	/// </summary>
	string number_stripped_name { get { 
			if(!string.IsNullOrEmpty(overrideLocNameKey)){
				return TagUtils.StripNumbers(overrideLocNameKey);
			}
			return TagUtils.StripNumbers(name); 
		} }
	public string localizedNameKey { get { return "mod_name_" + number_stripped_name; } }
	public string localizedDescriptionKey { get { return "mod_desc_" + number_stripped_name; } }
	#endregion

	#region Game methods
	
	/// <summary>
	/// Each entry adjusts one key in one loot table by its multiplier.
	/// </summary>
	public void ApplyLootPointsMultipliers(){
		foreach (var mult in lootPointsMultipliers){
			LootDropTableController.instance.AdjustLootMultiplier(mult.lootTable, mult.lootKey, mult.multiplier);
		}
	}

	/// <summary>
	/// Only the table name is passed, so the reset is done per table, not per key.
	/// </summary>
	public void ResetLootPointsMultipliers(){
		foreach (var mult in lootPointsMultipliers){
			LootDropTableController.instance.ResetTableMultipliers(mult.lootTable);
		}
	}
	#endregion

	#region Modifier constants
	public const string GUN_NONE = "GunNone";
	public const string GUN_NONE_TO_START = "GunNoneToStart";
	public const string GUN_SUPER_SHOOTY = "GunSuperShooty";
	public const string BOOST_NONE = "BoostNone";
	public const string BOOST_SIDEKICKS_ONLY = "BoostSidekicksOnly";
	public const string BOOST_STINGY = "BoostStingy";
	public const string BOOST_GENEROUS = "BoostGenerous";
	public const string BOOST_BOSOM_BUDDIES = "BoostBosomBuddies";
	public const string BOOST_START_WITH_ANY = "BoostStartWithAny";
	public const string BOOST_START_WITH_SIDEKICK_ANY = "BoostStartWithSidekickAny";
	public const string BOOST_START_WITH_CHAINSAW = "BoostStartWithChainsaw";
	public const string SHIELD_START_WITH = "ShieldStartWith";
	public const string MISSILES_DOUBLE_DAMAGE = "MissilesDoubleDamage";
	public const string MISSILES_FAST_CHARGE = "MissilesFastCharge";
	public const string DIFFICULTY_ACCELERATION = "DifficultyAcceleration";
	#endregion
}
