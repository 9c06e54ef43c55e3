/*
 * Collects pilots and shop items from dispatched commands into lookup tables, then uses them for
 * prize-machine picks, unlock counts, cost lookups and character switching. bootstrap must run
 * first: it finds the TerrainMachine and PlaylistController, registers the enableCharacter,
 * enableItem and setCharacterBlock handlers, and subscribes to the head-change and terrain-cycle
 * notifications. Command order matters, because each enableCharacter stamps the pilot with the
 * block from the latest setCharacterBlock, and orderedCharacters keeps arrival order. Switching
 * pilots restarts the SpecialCharacter components on child objects and swaps terrain and ship
 * using the base ID with the gold suffix removed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Ellavex;
using UnityEngine.Purchasing;

public class SpecialCharacterController : MonoBehaviour
{
    private TerrainMachine terrain;
    private PlaylistController playlist;

    public bool alwaysUnlockTestID;
    /// <summary>
    /// Appended to a pilot ID to form its gold variant item ID, e.g. "pilot" becomes "pilot_gold";
    /// it is removed again before settings lookups.
    /// </summary>
    public const string goldVariantSuffix = "_gold";

	private static SpecialCharacterController sharedInstance;

    private CharacterSelectionController charSelector;

    /// <summary>
    /// Keyed by characterID exactly as given in the command, while lookups such as
    /// characterIsEnabled lower-case the query, so those lookups find a pilot only if its ID is
    /// lower-case.
    /// </summary>
    public Dictionary<string, CharacterMeta> characterSettings = new Dictionary<string, CharacterMeta>();

    public List<CharacterMeta> orderedCharacters = new List<CharacterMeta>();
    public List<string> orderedCharacterBlocks = new List<string>();
    /// <summary>
    /// Keyed by string.GetHashCode of characterID.
    /// </summary>
    public Dictionary<int, CharacterMeta> charactersByIdHash = new Dictionary<int, CharacterMeta>();

    //item
    public Dictionary<string, int> itemCosts = new Dictionary<string, int>();// tokens
    public Dictionary<string, int> itemTicketCosts = new Dictionary<string, int>();//tickets
    public Dictionary<string, int> itemOffsets = new Dictionary<string, int>();
    public Dictionary<string, bool> itemAds = new Dictionary<string, bool>();
    public List<string> enabledItems = new List<string>();

    /// <summary>
    /// Name of the chunked loot table that enableCharacter fills and the prize machine draws from.
    /// </summary>
    public string prizeMachineChunkedTable = "chunked_character_unlock_table";

	/// <summary>
	/// The block from the latest setCharacterBlock; it applies to every following enableCharacter
	/// until the next one.
	/// </summary>
	private string characterBlock = string.Empty;

    public string testUnlockID = string.Empty;

    /// <summary>
    /// Base IDs, without the gold suffix, of every enabled pilot except the three excluded in
    /// enableCharacter.
    /// </summary>
    private List<string> goldPrizeMachinePilots = new List<string>();

    /// <summary>
    /// addTerrainKey and addShipKey keep these free of duplicates in first-seen order;
    /// CharacterMeta's constructor calls both.
    /// </summary>
    public List<string> allTerrainKeys = new List<string>();
    public List<string> allShipKeys = new List<string>();

	private List<SpecialCharacter> specials = new List<SpecialCharacter>();

	public static SpecialCharacterController instance
	{
		get
		{
			// Found lazily on first access; if no instance exists, an error is logged and null is
			// returned, so the search repeats on the next access.
			if (sharedInstance == null)
			{
				sharedInstance = FindObjectOfType<SpecialCharacterController>();

				if (sharedInstance == null)
				{
					MDebug.LogError("No SpecialCharacterController. Add one to the scene.");
				}
			}

			return sharedInstance;
		}
		
	}

	public void bootstrap()
	{
        // characterDidChange, cycleTerrain and setTerrain all need the terrain reference found
        // here.
        if (terrain == null)
        {
            terrain = FindObjectOfType<TerrainMachine>();
        }
        if (playlist == null)
        {
            playlist = FindObjectOfType<PlaylistController>();
        }
        
		registerCommands();

        NotificationServer.instance.addObserver(gameObject, "PlayerHeadWillChangeNotification", headWillChangeNotification);
        NotificationServer.instance.addObserver(gameObject, "CycleTerrain", cycleTerrain);
	}

    public void registerCommands()
    {
        CommandDispatch.dispatcher.registerFunction("enableCharacter", enableCharacter);
        CommandDispatch.dispatcher.registerFunction("enableItem", enableItem);
        CommandDispatch.dispatcher.registerFunction("setCharacterBlock", setCharacterBlock);
    }

    private void setCharacterBlock(Command theCommand)
    {
        characterBlock = theCommand[1];

        // Blocks are recorded in the order declared; a repeated name is added again.
        orderedCharacterBlocks.Add(theCommand[1]);
    }

	private void enableCharacter(Command theCommand)
    {
        // The constructor reads the command's arguments and registers the default terrain and ship
        // keys.
        CharacterMeta theMeta = new CharacterMeta(theCommand);

        theMeta.characterBlock = characterBlock;

		orderedCharacters.Add(theMeta);

		// A later command with the same ID replaces the dictionary entry, but orderedCharacters
		// keeps both.
		characterSettings[theMeta.characterID] = theMeta;

        // Level comes from save data here, not in CharacterMeta.loadCustomisations.
        theMeta.level = EconomyController.playerIntForKey(theMeta.characterID + "_level", 0);

        charactersByIdHash[theMeta.characterID.GetHashCode()] = theMeta;

        if (theMeta.availableInPrizeMachine)
        {
			// Every prize-machine pilot goes into chunk 1000 of the table with its weight.
			LootDropTableController.instance.addChunkedLootEntry(prizeMachineChunkedTable, 1000, theMeta.characterID, theMeta.prizeMachineWeight);
		
			// terrainKey still holds the command's default here, so this tests the configured
			// terrain; matching pilots from the "originalpack" block also go into chunk 4.
			if (theMeta.terrainKey != "forest_terrain_table" && theMeta.characterBlock == "originalpack")
            {
				LootDropTableController.instance.addChunkedLootEntry(prizeMachineChunkedTable, 4, theMeta.characterID, theMeta.prizeMachineWeight);	
			}
        }

        if (theMeta.canBePurchased())
        {
            EconomyController.instance.addIAP(theMeta.IAPType, theMeta.characterID);

            // "goodguy_piggy_gold" is registered as an IAP but kept out of the all-pilots DLC
            // item.
            if (theMeta.characterID != "goodguy_piggy_gold")
            {
                EconomyController.instance.addAllPilotsDLCItem(theMeta.characterID);
            }
        }

		//build a list of all pilots that can win the gold prize
		if (theMeta.characterID != "goodguy_piggy" && theMeta.characterID != "goodguy_piggy_gold" && theMeta.characterID != "goodguy_random")
		{
			// Every pilot except these three IDs can be a gold prize, whatever its
			// availableInPrizeMachine value.
			goldPrizeMachinePilots.Add(theMeta.characterID);
		}
    }

    // returns a list of all the purchasable characters
    public List<string> allPurchaseableCharacters()
    {
        List<string> purchaseableCharacterList = new List<string>();
        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            if(orderedCharacters[i].canBePurchased())
                purchaseableCharacterList.Add(orderedCharacters[i].characterID);
        }
        return purchaseableCharacterList;
    }

	public string chooseGoldPrizeMachineCharacter(bool unique, int chunkCount)
	{
		MDebug.LogChatreuse("SpecialCharacterController.chooseGoldPrizeMachineCharacter( "+unique+", "+chunkCount+" )");

		//get the list of available pilots
		List<string> chosenChunk = new List<string>();
        List<string> tempGoldPrizeMachinePilots = goldPrizeMachinePilots;

        // With unique set, gold variants already unlocked are skipped, e.g. pilots [a, b] with
        // a_gold unlocked leave only b_gold.
        for (int i = 0; i < tempGoldPrizeMachinePilots.Count; i++)
		{
			if (!unique || !EconomyController.itemIsUnlocked(tempGoldPrizeMachinePilots[i] + goldVariantSuffix))
			{
				chosenChunk.Add(tempGoldPrizeMachinePilots[i] + goldVariantSuffix);
			}
		}

		//if there's nothing available
		if (chosenChunk.Count == 0)
		{
			// When nothing remains, any gold variant is returned at random, owned or not.
			return SystemHelper.randomElement(tempGoldPrizeMachinePilots) + goldVariantSuffix;
		}

		//choose one from that -- irrespective of the chunk system
		string selectedPilot = SystemHelper.randomElement(chosenChunk);
		
		MDebug.LogChatreuse( "returning: "+selectedPilot);

		return selectedPilot;
	}

    public string choosePrizeMachineCharacter(int chunkCount, bool unique)
    {
        if (unique)
        {
            // Unique draws bypass the repeat counter and the last-prize record entirely.
            return chooseNewPrizeCharacter(chunkCount);
        }

        // Counts consecutive draws of already-unlocked pilots and is kept in save data across
        // sessions.
        int repeatCounter = EconomyController.playerIntForKey("prize_machine_repeat_counter", 0);

		string oldChosenItemID = LootDropTableController.instance.dropChunkedLoot(prizeMachineChunkedTable, chunkCount); // generate a new pilot to win
        string holder = EconomyController.playerStringForKey("prize_machine_last_item", "none");

		//make sure it wasn't just won - get a new pilot if it was and has been won
		if(oldChosenItemID.ToLower() == holder.ToLower())
		{
			// The draw is repeated at most twice when it matches the previous prize, compared
			// case-insensitively, so the result can still equal it.
			oldChosenItemID = LootDropTableController.instance.dropChunkedLoot(prizeMachineChunkedTable, chunkCount);
		}

        if(oldChosenItemID.ToLower() == holder.ToLower()){
            oldChosenItemID = LootDropTableController.instance.dropChunkedLoot(prizeMachineChunkedTable, chunkCount);

        }

		// Each owned result raises the counter; once it passes the "max prize repeats" setting,
		// e.g. the third owned draw in a row with a setting of 2, the counter resets and an
		// unowned pilot is chosen instead.
		if(EconomyController.itemIsUnlocked(oldChosenItemID))
        {
            repeatCounter += 1;
            int maxRepeats = EnvironmentController.intForKey("max prize repeats");
            if (repeatCounter > maxRepeats)
            {
                repeatCounter = 0;
                EconomyController.setPlayerIntForKey("prize_machine_repeat_counter", repeatCounter);
                // This path returns without recording prize_machine_last_item.
                return chooseNewPrizeCharacter(chunkCount);
            }
        }
        else
        {
            // A locked result breaks the streak.
            repeatCounter = 0;
        }

        EconomyController.setPlayerIntForKey("prize_machine_repeat_counter", repeatCounter);
        EconomyController.setPlayerStringForKey("prize_machine_last_item", oldChosenItemID);

        return oldChosenItemID;
    }

    // doesn't support multiple prize chunks, but only does the first (which is all you should have anyway)
    public string chooseNewPrizeCharacter(int chunkCount)
    {
        List<string> tempList = new List<string>();

        // Only the chunk named by chunkCount is considered.
        List<string> itemsInChunk = LootDropTableController.instance.allLootInChunkedTable(prizeMachineChunkedTable, chunkCount);
        for (int i = 0; i < itemsInChunk.Count; i++)
        {
            if (!EconomyController.itemIsUnlocked(itemsInChunk[i]))
            {
                tempList.Add(itemsInChunk[i]);
            }
        }

        // When every pilot in the chunk is already unlocked, a random owned one is returned.
        if (tempList.Count == 0)
        {
            return SystemHelper.randomElement(itemsInChunk);
        }
        return SystemHelper.randomElement(tempList);
    }

	public int costForItem(string itemID)
	{
        if (itemCosts.ContainsKey(itemID.ToLower()))
		{
			return itemCosts[itemID.ToLower()];
		}

		// -1 marks an item with no token cost; below, offsets default to 0 and ad display defaults
		// to true.
		return -1;
	}

    public int ticketCostForItem(string itemId)
    {
        if (itemTicketCosts.ContainsKey(itemId.ToLower()))
        {
            return itemTicketCosts[itemId.ToLower()];
        }

        return -1;
    }

	public int offsetForItem(string itemID)
	{
		if (itemOffsets.ContainsKey(itemID.ToLower()))
		{
			return itemOffsets[itemID.ToLower()];
		}

		return 0;
	}

	public bool itemShowsAd(string itemID)
	{
		if (itemAds.ContainsKey(itemID.ToLower()))
		{
			return itemAds[itemID.ToLower()];
		}

		return true;
	}

	private void enableItem(Command theCommand)
    {
        // Stored under the ID exactly as given, while the lookups above lower-case the query, so
        // only lower-case IDs are found there. Arguments are 2 token cost, 3 ad flag, 4 offset and
        // 5 ticket cost.
        string itemID = theCommand[1];

        enabledItems.Add(itemID);

        itemCosts[itemID] = theCommand.intForArg(2);

        itemAds[itemID] = theCommand[3].parseBool();

        itemOffsets[itemID] = theCommand.intForArg(4);

        itemTicketCosts[itemID] = theCommand.intForArg(5);
    }

    private void findSpecials()
	{
		specials.Clear();
		
		// Only direct children are scanned, not deeper descendants.
		for(int i=0; i < transform.childCount; i++)
		{
			SpecialCharacter special = transform.GetChild(i).gameObject.GetComponent<SpecialCharacter>();
			
			if(special != null)
			{
				specials.Add(special);
			}
		}
	}

	public void endSpecial()
	{
		// The scan runs lazily on first use; if no child has the component, the list stays empty
		// and the scan repeats on every call.
		if(specials.Count == 0)
		{
			findSpecials();
		}
		
		for(int i=0; i < specials.Count; i++)
		{
			specials[i].endSpecial();
		}
	}

	public void startSpecial(string lowerID)
	{
		if(specials.Count == 0)
		{
			findSpecials();
		}

		for(int i=0; i < specials.Count; i++)
		{
			// Every special receives the full lower-cased ID, gold suffix included.
			specials[i].startSpecial(lowerID);
		}
	}

	public bool characterIsEnabled(string characterID)
	{
		string charID = characterID.ToLower();
		
		if (characterSettings.ContainsKey(charID))
		{
			return true;
		}

		return false;
	}

	public string randomCharacterID()
	{
		List<string> possibleIDs = new List<string>();

        // In PaxMode the pick comes from the CharacterSelectionController's items, found on first
        // need; otherwise it comes from all unlocked pilots.
        if (ConfigurationController.PaxMode)
        {
            if(!charSelector)
            {
                charSelector = FindObjectOfType<CharacterSelectionController>();
            }
            return charSelector.randomItem().itemIdKey;
        }
        else
        {
            for (int i = 0; i < orderedCharacters.Count; i++)
            {
                if (EconomyController.itemIsUnlocked(orderedCharacters[i].characterID))
                {
                    possibleIDs.Add(orderedCharacters[i].characterID);
                }
            }

            return SystemHelper.randomElement(possibleIDs);
        }
	}

	public string randomGoldCharacterID()
	{
		List<string> possibleIDs = new List<string>();

		for (int i = 0; i < orderedCharacters.Count; i++)
		{
			string thisID = orderedCharacters[i].characterID + goldVariantSuffix;

			if (EconomyController.itemIsUnlocked(thisID))
			{
				possibleIDs.Add(thisID);
			}
		}
		
		return SystemHelper.randomElement(possibleIDs);
	}

	public string backdropForCharacter(string characterID)
	{
		MDebug.LogPink("characterID: " + characterID );
		// Null IDs and item packs share a fixed backdrop, and unknown IDs return null; unlike
		// heightForHead, the gold suffix is not removed here.
		if (characterID == null) return "backdropTileBlueMoney";

		if (characterID.StartsWith("itempack_")) return "backdropTileBlueMoney";

		string charID = characterID.ToLower();

		if (characterSettings.ContainsKey(charID))
		{
			return characterSettings[charID].backdropKey;
		}

		return null;
	}

	public int heightForHead(string characterID)
	{
		if (characterID == null) return 1;

		// Replace runs before lower-casing and is case-sensitive, so only a lower-case "_gold" is
		// removed; unknown IDs default to height 1.
		characterID = characterID.Replace(goldVariantSuffix, string.Empty);

		string charID = characterID.ToLower();
		
		if (characterSettings.ContainsKey(charID))
		{
			return characterSettings[charID].height;
		}
		
		return 1;
	}

	public void headWillChangeNotification(object note)
	{
		endSpecial();
	}

    public void characterDidChange(string characterID)
	{
		string charID = characterID.ToLower();
		
		//subtract the gold for anything that handles that - no changes on the plane
		string baseCharID = charID.Replace(goldVariantSuffix, string.Empty);
		
		// Specials restart before the unchanged-ID check, so they restart even when the pilot
		// stays the same.
		startSpecial(charID);

		// This method stores currentCharacterID lower-cased, which the comparison relies on.
		if (GameController.instance.player.currentCharacterID == charID)
		{
			MDebug.Log("characterDidChange + CHARACTER DID NOT CHANGE");

			return;
		}

		//update the character ID
		GameController.instance.player.currentCharacterID = charID;
		GameController.instance.player.currentCharacterBaseID = charID.Replace(goldVariantSuffix, string.Empty);

		// Observers of the will-change notification run before terrain and ship are swapped; the
		// did-change notification carries the full ID, gold suffix included.
		NotificationServer.instance.postNotification("CharacterWillChangeNotification");

		// Gold variants use their base pilot's terrain and ship; an ID with no settings changes
		// neither but still posts both notifications.
		if (characterSettings.ContainsKey(baseCharID))
		{
			terrain.replaceTerrainFromTable(characterSettings[baseCharID].terrainKey);
			
			GameController.instance.player.changeShipWithKey(characterSettings[baseCharID].shipKey);
        }
		
		NotificationServer.instance.postNotification("CharacterDidChangeNotification", charID);
	}

	public void cycleTerrain()
    {
        // pick a random terrain for the current player
		string charID = GameController.instance.currentCharacterKey;
		
		// Reached through the "CycleTerrain" notification; the key is lower-cased and loses its
		// gold suffix before the lookup.
		string lowerID = charID.ToLower();

		//subtract the gold for anything that handles that - no changes on the plane
		string baseCharID = lowerID.Replace(goldVariantSuffix, string.Empty); // if we're playing as a gold pilot, we want to load the base character for backdrops etc.
		

		if (characterSettings.ContainsKey(baseCharID))
		{
			// When the pilot has no switching terrains, terrainKey is unchanged and the same table
			// is reloaded.
			characterSettings[baseCharID].cycleTerrain();

			terrain.replaceTerrainFromTable(characterSettings[baseCharID].terrainKey);
        }
	}

    public int totalCharacters()
    {
        return orderedCharacters.Count;
    }

    public int totalSecretCharactersUnlocked()
    {
        int count = 0;

        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            // Secret means startingState "secret", as CharacterMeta.isSecret checks.
            if (orderedCharacters[i].isSecret() && EconomyController.itemIsUnlocked(orderedCharacters[i].characterID))
            {
                count++;
            }
        }

        return count;
    }

    public int totalSecretCharactersCount()
    {
        int count = 0;

        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            if (orderedCharacters[i].isSecret())
            {
                count++;
            }
        }

        return count;
    }

    public int totalNormalCharactersUnlocked()
    {
        int count = 0;

        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            // Counts every unlocked pilot, secret ones included.
            if (EconomyController.itemIsUnlocked(orderedCharacters[i].characterID))
            {
                count++;
            }
        }

        return count;
    }

    public int totalNormalCharactersUnlockedForProgressCount()
    {
        int count = 0;

        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            // Also counts pilots that start unlocked, even if the economy has no unlock recorded
            // for them.
            if (EconomyController.itemIsUnlocked(orderedCharacters[i].characterID) || orderedCharacters[i].startingState == "unlocked")
            {
                count++;
            }
        }

        return count;
    }

	public int totalGoldCharactersUnlocked()
	{
		int count = 0;
		
		for (int i = 0; i < orderedCharacters.Count; i++)
		{
			if (EconomyController.itemIsUnlocked(orderedCharacters[i].characterID + goldVariantSuffix))
			{
				count++;
			}
		}
		
		return count;
	}

    public bool unlockedAllPrizeMachineCharacters()
	{
        // Returns true when no prize-machine pilot is locked, including when there are none.
        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            if (orderedCharacters[i].availableInPrizeMachine && !EconomyController.itemIsUnlocked(orderedCharacters[i].characterID))
            {
                return false;
            }
        }

        return true;
    }

    public bool unlockedAllGoldPrizeMachineCharacters()
	{
		// Uses goldPrizeMachinePilots, so the excluded pilots' gold variants do not affect the
		// result.
		for (int i = 0; i < goldPrizeMachinePilots.Count; i++)
		{
			// doesn't contain the key, return false
			if (!EconomyController.itemIsUnlocked(goldPrizeMachinePilots[i] + goldVariantSuffix))
			{
				return false;
			}
		}

		return true;
	}

    public CharacterMeta getCharacterInfo(string itemId)
    {
        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            // Exact, case-sensitive comparison, unlike the lower-casing lookups; returns null when
            // nothing matches.
            if (orderedCharacters[i].characterID == itemId)
            {
                return orderedCharacters[i];
            }
        }

        return null;
    }

    public void setTerrain(string terrainKey)
    {
        MDebug.Log("SpecialCharacterController.setTerrain(): " + terrainKey);
        // Ignores every pilot's settings, and needs bootstrap to have found the TerrainMachine.
        this.terrain.replaceTerrainFromTable(terrainKey);
    }

    public List<CharacterMeta> getCharactersFromCharacterBlock(string characterBlock)
    {
        List<CharacterMeta> metaList = new List<CharacterMeta>();
        // Keeps registration order within the block.
        for (int i = 0; i < orderedCharacters.Count; i++)
        {
            if (orderedCharacters[i].characterBlock == characterBlock)
            {
                metaList.Add(orderedCharacters[i]);
            }
        }
        return metaList;
    }

    public void addTerrainKey(string key)
    {
        // The linear check keeps the list free of duplicates in first-seen order; the ship list
        // below works the same way.
        for (int i = 0; i < allTerrainKeys.Count; i++) // check to see if we already have it
        {
            if (key == allTerrainKeys[i])
            {
                return;
            }

        }
        allTerrainKeys.Add(key);
    }

    public void addShipKey(string key)
    {
        for (int i = 0; i < allShipKeys.Count; i++) // check to see if we already have it
        {
            if (key == allShipKeys[i])
            {
                return;

            }

        }
        allShipKeys.Add(key);
    }
}
