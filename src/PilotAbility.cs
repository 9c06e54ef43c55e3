using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "Scriptable Objects/Pilot Ability", fileName = "New Ability", order = 5)]
public class PilotAbility : ScriptableObject
{
    public AbilityType type;
    public string wingcatPowerupId;

    public Sprite icon;
    public Slot slot;
    /// <summary>
    /// Upper limit on how many of this ability can stack.
    /// </summary>
    public int stackableLimit = 3;
    public string abilityToStackWith;
    public int magnitude;

    public bool pilotSpecific;

    public List<PilotUpgradePair> pilotAndUpgrades = new List<PilotUpgradePair>();

    // static modifiers are permanent when using the ability (i.e. BFF increasing max sidekicks by one)
    // while non-static ones may be ephemeral or dependent on conditions (i.e. Firepower Node, increasing weapon damage with situational cooldowns)
    public List<ScriptableObject> modifiers;

    // Temporary Controller Fix:  displacing injured sidekicks (i.e. Firefly)
    // should only be true for one, preferably Bear
    public bool displacedByOtherSidekicks;

    /// <summary>
    /// Exact, case-sensitive match on characterId only.
    /// </summary>
    public bool usesThisPilot(string characterId)
    {
        for (var i = 0; i < pilotAndUpgrades.Count; i++)
        {
            if (characterId == pilotAndUpgrades[i].characterId)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Case-insensitive match on both fields; throws if any of the ids is null.
    /// </summary>
    public bool usesThisPilotAndWeapon(string characterId, string weaponId)
    {
        for (var i = 0; i < pilotAndUpgrades.Count; i++)
        {
            if (characterId.ToLower() == pilotAndUpgrades[i].characterId.ToLower() 
                && weaponId.ToLower() == pilotAndUpgrades[i].upgradeKey.ToLower())
                return true;
        }
        return false;
    }
}
