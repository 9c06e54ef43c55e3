/*
 * Holds one pilot's configuration and player customisations. The constructor fills the required
 * fields from a dispatched Command's positional arguments, and optional comma-separated key lists
 * follow those. It also registers the default terrain and ship keys with
 * SpecialCharacterController and starts the pilot on them. The change and newAlternate methods
 * update a field and save it under a key prefixed with characterID, and loadCustomisations reads
 * those same keys back. XP for the round is counted at once, but it is added to the saved total
 * only after a delay, when shouldLevelUp compares it against the controller's level thresholds.
 */
using System.Collections.Generic;
using UnityEngine;
using Ellavex;

// **** The Backbone of the Pilot system ****
[System.Serializable]
public class CharacterMeta
{
	//required
	public string characterID;
	public string shipKey;
	public string terrainKey;
	public string backdropKey;
	public int fakeScore;
	public string startingState;//lockedDLC, lockedSecret, unlocked
	public bool availableInPrizeMachine;
	public int prizeMachineWeight;
	public string IAPType;//active, inactive
	//optional
	public string characterBlock = string.Empty;
	public int height = 1;
	/// <summary>
	/// Filled from argument 11 with the default terrain inserted first, e.g. "a,b" with default "d"
	/// gives ["d","a","b"]; cycleTerrain picks from this list.
	/// </summary>
	public List<string> switchingTerrainKeys = new List<string>();
	public List<string> selectableTerrainKeys = new List<string>();
	public List<string> selectableShipKeys = new List<string>();

    /// <summary>
    /// Set only when argument 11 supplies keys; cycleTerrain does nothing while it is false.
    /// </summary>
    private bool canCycleTerrain; // used to determine if they switch during a career round

	//cosmetic abilities
	public List<string> selectableAbilityKeys = new List<string>();
	public List<string> tags = new List<string>();
	public string abilitySlotOne = string.Empty;
	public string abilitySlotTwo = string.Empty;
	public string abilitySlotThree = string.Empty;

    // xp and levels
	public int xp;
	/// <summary>
	/// Grows at once in addXP, before the delayed addition to xp, and is reset by clearRoundXP,
	/// including on a level up.
	/// </summary>
	public int xpThisRoundLevel;
	/// <summary>
	/// Neither the constructor nor loadCustomisations reads this;
	/// SpecialCharacterController.enableCharacter loads it from the saved
	/// "&lt;characterID&gt;_level" value.
	/// </summary>
	public int level;
    /// <summary>
    /// Set by shouldLevelUp and cleared when recentlyLevelledUp reads it.
    /// </summary>
    private bool levelledUpThisRound;

	//internal
	private string defaultTerrainKey;
	private string defaultShipKey;

	//required
	public CharacterMeta(Command theCommand)
	{
		characterID = theCommand[1];
		defaultShipKey = theCommand[2];
		defaultTerrainKey = theCommand[3];
		backdropKey = theCommand[4];
		fakeScore = theCommand.intForArg(5);
		startingState = theCommand[6];
		availableInPrizeMachine = theCommand[7].parseBool();
		prizeMachineWeight = theCommand.intForArg(8);
		IAPType = theCommand[9];
		height = theCommand.intForArg(10);

        SpecialCharacterController.instance.addTerrainKey(defaultTerrainKey);
        SpecialCharacterController.instance.addShipKey(defaultShipKey);

		//default to the normal terrain and ship
		terrainKey = defaultTerrainKey;
		shipKey = defaultShipKey;

		// A null argument ends parsing here and leaves the remaining optional lists at their empty
		// defaults; each later optional argument has the same check.
		if (theCommand[11] == null) return;
		// "--" or a value starting with "//" means there are no switching terrains, so
		// canCycleTerrain stays false.
		if (theCommand[11] != "--" && !theCommand[11].StartsWith("//"))
		{
			string[] c = theCommand[11].Split(',');
			switchingTerrainKeys = new List<string>(c);
			switchingTerrainKeys.Insert(0, defaultTerrainKey);
            canCycleTerrain = true;
		}

		if (theCommand[12] == null) return;
		if (theCommand[12] != "--") // cosmetic ability tags
		{
			tags = new List<string>(theCommand[12].Split(','));
		}

		if (theCommand[13] == null) return;
		// Unlike arguments 11 and 12, arguments 13 to 15 are split without a "--" check, so any
		// value present becomes list entries.
		string[] a = theCommand[13].Split(',');
		selectableTerrainKeys = new List<string>(a);
		// The default terrain always heads the list, so it stays selectable whatever the extra
		// keys are.
		selectableTerrainKeys.Insert(0, defaultTerrainKey);

		if (theCommand[14] == null) return;
		string[] b = theCommand[14].Split(',');
		selectableShipKeys = new List<string>(b);
		selectableShipKeys.Insert(0, defaultShipKey);

        if (theCommand[15] == null) return;
        string[] d = theCommand[15].Split(',');
        // No default entry is inserted for ability keys.
        selectableAbilityKeys = new List<string>(d);
	}

    public bool isSecret()
    {
        // True only for the exact value "secret"; any other startingState reads as not secret.
        if (startingState == "secret")
        {
            return true;
        }
        return false;
    }

    public bool canBePurchased()
    {
        // is there a IAP linked to the pilot -> I.E. can the pilot be purchased
        if (IAPType == "non-consumable")
        {
            return true;
        }
        return false;
    }

	public void cycleTerrain()
	{
        // choose a random terrain from the list to display
		if(!canCycleTerrain) return;
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can be chosen, including the default at 0.
        int randomIndex = Random.Range(0, switchingTerrainKeys.Count);
		terrainKey = switchingTerrainKeys[randomIndex];
	}

	public void changeTerrain(string key)
	{
		terrainKey = key;
		// Saved under "<characterID>_terrainKey", which loadCustomisations reads back; the ship
		// and ability slot setters below follow the same pattern with their own suffixes.
		EconomyController.setPlayerStringForKey(characterID + "_terrainKey", key);
	}

	public void changeShip(string key)
	{
		shipKey = key;
		EconomyController.setPlayerStringForKey(characterID + "_shipKey", key);
	}

    public void changeAbilitySlotOne(string key)
    {
        abilitySlotOne = key;
        EconomyController.setPlayerStringForKey(characterID + "_abilitySlotOne", key);
    }

    public void changeAbilitySlotTwo(string key)
    {
        abilitySlotTwo = key;
        EconomyController.setPlayerStringForKey(characterID + "_abilitySlotTwo", key);
    }

    public void changeAbilitySlotThree(string key)
    {
        abilitySlotThree = key;
        EconomyController.setPlayerStringForKey(characterID + "_abilitySlotThree", key);
    }

    public void newAlternateTerrainKeys(List<string> newTerrainKeys)
    {
        if (newTerrainKeys == null)
        {
            return;
        }
        // The passed list itself becomes the field and gets the default inserted at index 0, so
        // the caller's list changes too.
        selectableTerrainKeys = newTerrainKeys;
        selectableTerrainKeys.Insert(0, defaultTerrainKey);

        string keyString = string.Empty;

        // Joins the list with commas, e.g. ["d","x","y"] becomes "d,x,y"; the stored string
        // already holds the default, so loadCustomisations splits it without inserting the default
        // again.
        for (int i = 0; i < selectableTerrainKeys.Count; i++)
        {
            keyString += selectableTerrainKeys[i];

            if (i != selectableTerrainKeys.Count - 1)
            {
                keyString += ",";
            }
        }

        EconomyController.setPlayerStringForKey(characterID + "_alternateTerrainKeys", keyString);
    }

    public void newAlternateShipKeys(List<string> newShipKeys)
    {
        if (newShipKeys == null)
        {
            return;
        }
        selectableShipKeys = newShipKeys;
        selectableShipKeys.Insert(0, defaultShipKey);

        string keyString = string.Empty;

        for (int i = 0; i < selectableShipKeys.Count; i++)
        {
            keyString += selectableShipKeys[i];

            if (i != selectableShipKeys.Count - 1)
            {
                keyString += ",";
            }

        }

        EconomyController.setPlayerStringForKey(characterID + "_alternateShipKeys", keyString);
    }

	public void newAlternateAbilities(List<string> newAbilityKeys)
	{
		if (newAbilityKeys == null)
		{
			return;
		}
        // No default is inserted for abilities, matching the constructor.
        selectableAbilityKeys = newAbilityKeys;

        string keyString = string.Empty;

        for (int i = 0; i < selectableAbilityKeys.Count; i++)
        {
            keyString += selectableAbilityKeys[i];

            if (i != selectableAbilityKeys.Count - 1)
            {
                keyString += ",";
            }

        }

        EconomyController.setPlayerStringForKey(characterID + "_abilityKeys", keyString);
	}

    public void addXP(int xpToAdd, bool applyDifficultyMultiplier = true)
    {
        // The int cast truncates the multiplied value toward zero, e.g. 10 xp with a 1.25
        // multiplier adds 12.
        xpToAdd = (applyDifficultyMultiplier) ? (int)((float)xpToAdd * DifficultyController.instance.experienceMultiplier()) : xpToAdd;

        xpThisRoundLevel += xpToAdd;

        // The total, the level check and saving run in a callback after 0.75 seconds, so xp lags
        // xpThisRoundLevel until then.
        AnimationHelper.playAfterDelay(GameController.instance, 0.75f, () =>
        {
            xp += xpToAdd;

            MDebug.LogSeaFoam("[SpecCharCntrl] Added " + xpToAdd + "xp to " + characterID + ".Total is " + xp + ". Round xp: " + xpThisRoundLevel);

            // check for level up
            if (shouldLevelUp())
            {
                level++;

                MDebug.LogLtBlue("[SpecialCharacterController] Successful level up. New level: " + level);

                // The total restarts from zero after each level, so later thresholds are compared
                // against xp earned since the last level up.
                xp = 0;

                VerticalProgressionController.instance.showLevelUp();

                clearRoundXP();
            }

            // save xp and level
            EconomyController.setPlayerIntForKey(characterID + "_xp", xp);
            EconomyController.setPlayerIntForKey(characterID + "_level", level);
        });
    }

    public void clearRoundXP()
    {
        xpThisRoundLevel = 0;
    }

    public bool shouldLevelUp()
    {
        List<int> levelConfig = VerticalProgressionController.instance.levelConfig;

        // Scans thresholds above the current level and returns true at the first one xp meets,
        // e.g. level 1, thresholds [0,100,250,500] and xp 260 stop at index 2. addXP adds only one
        // level per call.
        if (level < levelConfig.Count)
        {
            for (int i = level + 1; i < levelConfig.Count; i++)
            {
                if (xp >= levelConfig[i])
                {
                    levelledUpThisRound = true;
                    // highest level gets priority
                    return true;
                }
            }
        }

        // Also the result when level is at or past the last threshold index, because the loop then
        // has nothing to check.
        return false;
    }

    public bool recentlyLevelledUp()
    {
        // Read-and-reset: a second call returns false until shouldLevelUp sets the flag again.
        bool tmpVal = levelledUpThisRound;

        levelledUpThisRound = false;// reset

        return tmpVal;
    }

	//internal
	public void loadCustomisations()
	{
        // Saved values override what the constructor chose; missing ones fall back to the default
        // keys, and ability slots fall back to null rather than an empty string.
        terrainKey = EconomyController.playerStringForKey(characterID + "_terrainKey", defaultTerrainKey);
		shipKey = EconomyController.playerStringForKey(characterID + "_shipKey", defaultShipKey);
		abilitySlotOne = EconomyController.playerStringForKey(characterID + "_abilitySlotOne", null);
		abilitySlotTwo = EconomyController.playerStringForKey(characterID + "_abilitySlotTwo", null);
		abilitySlotThree = EconomyController.playerStringForKey(characterID + "_abilitySlotThree", null);
		string terrainKeysString = EconomyController.playerStringForKey(characterID + "_alternateTerrainKeys", null);
		// An absent or empty saved list leaves the constructor's list in place.
		if (!string.IsNullOrEmpty(terrainKeysString))
		{
			string[] g = terrainKeysString.Split(',');
			selectableTerrainKeys = new List<string>(g);
		}
		string shipKeysString = EconomyController.playerStringForKey(characterID + "_alternateShipKeys", null);
		if (!string.IsNullOrEmpty(shipKeysString))
		{
			string[] b = shipKeysString.Split(',');
			selectableShipKeys = new List<string>(b);
		}
		string abilityKeysString = EconomyController.playerStringForKey(characterID + "_abilityKeys", null);
		if (!string.IsNullOrEmpty(abilityKeysString))
		{
			string[] x = abilityKeysString.Split(',');
			selectableAbilityKeys = new List<string>(x);
		}

        // Level is not loaded here; it is read when the controller enables the character.
        xp = EconomyController.playerIntForKey(characterID + "_xp", 0);
	}
}
// **** The Backbone of the Pilot system ****
