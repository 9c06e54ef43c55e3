/*
 * Asset grouping modifiers under one name. When a daily mission's modifier list holds that name
 * alone, DailyMission copies these modifiers into the mission. Tags and chance serve ITagged, and
 * localization keys use the "modpack_" prefix on the asset name passed through
 * TagUtils.StripNumbers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Modifier Pack", fileName = "New Modifier Pack", order = 1)]
public class GameModifierPack : ScriptableObject, IHasLocalizedNameDesc, ITagged {
	public List<QuestDefinitionHolder> questBlacklist;

	public List<GameModifier> modifiers = new List<GameModifier>();

	public List<string> tags = new List<string>();

	public float chance = 1f;

	#region Properties
	/// <summary>
	/// Builds a new array on each read, holding the modifier asset names in list order.
	/// </summary>
	public string[] modifierIDs {
		get {
			string[] idArray = new string[modifiers.Count];
			for(int i = 0; i < modifiers.Count; i++) {
				idArray[i] = modifiers[i].name;
			}
			return idArray;
		}
	}
	#endregion

	#region tags
	public List<string> Tags { get { return tags; } }
	public float Chance { get { return chance; } }
	#endregion

	#region Loc keys
	string number_stripped_name { get { return TagUtils.StripNumbers(name); } }
	public string localizedNameKey { get { return "modpack_name_" + number_stripped_name; } }
	public string localizedDescriptionKey { get { return "modpack_desc_" + number_stripped_name; } }
	#endregion
}
