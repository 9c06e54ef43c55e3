/*
 * Keeps three stores keyed by lower-cased name: weighted tables, numbered chunks of tables, and
 * bags. Config commands registered with the command dispatcher fill them. The drop methods pick
 * from tables by a weighted roll, optionally drawn from a per-key generator, and from bags by
 * random draw without replacement. Each table carries its own pick memory (last pick and seen set)
 * and runtime multipliers, which the reset methods clear.
 */
using System.Collections.Generic;
using UnityEngine;

// Named weighted loot tables, filled by config script commands:
//   lootTable <table> [norepeat|unique]              declares a table (norepeat: never the last pick twice in a row;
//                                                    unique: each entry once until resetBossesSeen or all are seen)
//   lootEntry <table> <id> <weight>                  adds (or re-weights) an entry; the table is declared if needed
//   chunkedLootEntry <table> <chunk> <id> <weight>   adds an entry to a chunk: a drop for count n uses the chunk with
//                                                    the smallest number above n (the largest chunk past the end)
//   lootBag <bag> <id> <count>                       puts count copies of id into a bag drawn without replacement
public class LootDropTableController : MonoBehaviour
{
	/// <summary>
	/// One weighted table. ids and weights are parallel lists in insertion order, which is also the
	/// order rolls walk through.
	/// </summary>
	class LootTable
	{
		public List<string> ids = new List<string>();
		public List<int> weights = new List<int>();
		public Dictionary<string, float> multipliers = new Dictionary<string, float>();
		public bool noRepeat;
		public bool unique;
		public string lastPick;
		public HashSet<string> seen = new HashSet<string>();

		/// <summary>
		/// Setting an existing id replaces its weight in place and keeps its position.
		/// </summary>
		public void set(string id, int weight)
		{
			int i = ids.IndexOf(id);
			if (i < 0)
			{
				ids.Add(id);
				weights.Add(weight);
			}
			else
			{
				weights[i] = weight;
			}
		}

		/// <summary>
		/// Effective weight is the base weight times a multiplier keyed by the lower-cased id,
		/// clamped at 0. For example, weight 10 with multiplier 0.5 gives 5, and a negative product
		/// gives 0.
		/// </summary>
		public float weightOf(int i)
		{
			float mult;
			float w = weights[i];
			if (multipliers.TryGetValue(ids[i].ToLower(), out mult))
				w *= mult;
			return Mathf.Max(0f, w);
		}
	}

	static LootDropTableController sharedInstance;
	public static LootDropTableController instance
	{
		get
		{
			if (sharedInstance == null)
			{
				sharedInstance = FindObjectOfType<LootDropTableController>();
				if (sharedInstance == null)
				{
					GameObject holder = new GameObject("LootDropTableController");
					sharedInstance = holder.AddComponent<LootDropTableController>();
				}
			}
			// Registers the commands on the first access that finds them unregistered, so using
			// instance is enough to make the config commands available.
			if (!sharedInstance.commandsRegistered)
				sharedInstance.registerCommands();
			return sharedInstance;
		}
	}

	Dictionary<string, LootTable> tables = new Dictionary<string, LootTable>();
	Dictionary<string, SortedDictionary<int, LootTable>> chunkedTables = new Dictionary<string, SortedDictionary<int, LootTable>>();
	Dictionary<string, List<string>> bagContents = new Dictionary<string, List<string>>();
	Dictionary<string, List<string>> bagsLeft = new Dictionary<string, List<string>>();

	void Awake()
	{
		if (sharedInstance == null)
			sharedInstance = this;
	}

	void bootstrap()
	{
		registerCommands();
	}

	bool commandsRegistered;

	/// <summary>
	/// Also run by bootstrap, since GameController clears the command registry before bootstrapping.
	/// </summary>
	public void registerCommands()
	{
		commandsRegistered = true;
		CommandDispatch.dispatcher.registerFunction("lootTable", (Command c) =>
		{
			LootTable table = tableNamed(c[1], true);
			// Any mode other than norepeat or unique clears both flags, so re-declaring a table
			// without a mode turns them off.
			string mode = c[2] == null ? string.Empty : c[2].ToLower();
			table.noRepeat = mode == "norepeat";
			table.unique = mode == "unique";
		});
		CommandDispatch.dispatcher.registerFunction("lootEntry", (Command c) =>
		{
			tableNamed(c[1], true).set(c[2], c.intForArg(3));
		});
		CommandDispatch.dispatcher.registerFunction("chunkedLootEntry", (Command c) =>
		{
			addChunkedLootEntry(c[1], c.intForArg(2), c[3], c.intForArg(4));
		});
		CommandDispatch.dispatcher.registerFunction("lootBag", (Command c) =>
		{
			string bag = c[1].ToLower();
			if (!bagContents.ContainsKey(bag))
				bagContents[bag] = new List<string>();
			// Count defaults to 1 when missing. The bag's current draw list is dropped, so the
			// next draw refills from the updated contents.
			int count = c.argCount > 3 ? c.intForArg(3) : 1;
			for (int i = 0; i < count; i++)
				bagContents[bag].Add(c[2]);
			bagsLeft.Remove(bag);
		});
	}

	LootTable tableNamed(string name, bool create)
	{
		if (name == null)
			return null;
		string key = name.ToLower();
		LootTable table;
		if (!tables.TryGetValue(key, out table) && create)
		{
			table = new LootTable();
			tables[key] = table;
		}
		return table;
	}

	LootTable chunkFor(string name, int count)
	{
		SortedDictionary<int, LootTable> chunks;
		// Chunk keys are walked in ascending order. With chunks 5 and 10, count 3 picks 5 and
		// count 7 picks 10. Count 10 or 20 finds no larger key and falls through to the last
		// chunk, 10.
		if (name == null || !chunkedTables.TryGetValue(name.ToLower(), out chunks) || chunks.Count == 0)
			return null;
		LootTable last = null;
		foreach (KeyValuePair<int, LootTable> chunk in chunks)
		{
			last = chunk.Value;
			if (chunk.Key > count)
				return chunk.Value;
		}
		return last;
	}

	float randomValue(string prngKey)
	{
		// With a key and a DeterministicController present, the roll comes from the generator that
		// controller returns for that key; otherwise Unity's global random is used.
		if (!string.IsNullOrEmpty(prngKey) && DeterministicController.instance != null)
			return DeterministicController.instance.RandomForKey(prngKey).value;
		return Random.value;
	}

	string pick(LootTable table, string tableName, string prngKey)
	{
		if (table == null || table.ids.Count == 0)
		{
			MDebug.LogWarning("[LOOT] no entries in table " + tableName);
			return string.Empty;
		}
		// A unique table whose entries have all been seen starts a new round.
		if (table.unique && table.seen.Count >= table.ids.Count)
			table.seen.Clear();

		float total = 0f;
		for (int i = 0; i < table.ids.Count; i++)
		{
			if (excluded(table, i))
				continue;
			total += table.weightOf(i);
		}
		// When every remaining weight is 0, the first id is returned without updating lastPick or
		// seen.
		if (total <= 0f)
			return table.ids[0];

		// The roll lands in [0, total), and each entry subtracts its weight until the roll fits.
		// With weights 1 and 3 and a roll of 2.5, the first entry leaves 1.5, and 1.5 < 3 picks
		// the second. chosen also holds the last positive entry, so a roll that runs past the end
		// still picks one.
		float roll = randomValue(prngKey) * total;
		int chosen = -1;
		for (int i = 0; i < table.ids.Count; i++)
		{
			if (excluded(table, i))
				continue;
			float w = table.weightOf(i);
			if (w <= 0f)
				continue;
			chosen = i;
			if (roll < w)
				break;
			roll -= w;
		}
		string result = table.ids[chosen];
		table.lastPick = result;
		if (table.unique)
			table.seen.Add(result);
		return result;
	}

	bool excluded(LootTable table, int i)
	{
		// noRepeat never excludes anything in a one-entry table, so that table can still return
		// its only id.
		if (table.noRepeat && table.ids.Count > 1 && table.ids[i] == table.lastPick)
			return true;
		return table.unique && table.seen.Contains(table.ids[i]);
	}

	public string dropLoot(string table, string prngKey = null)
	{
		return pick(tableNamed(table, false), table, prngKey);
	}

	public string dropChunkedLoot(string table, int chunk)
	{
		return pick(chunkFor(table, chunk), table, null);
	}

	public string dropLootFromBag(string bag)
	{
		string key = bag == null ? string.Empty : bag.ToLower();
		List<string> contents;
		if (!bagContents.TryGetValue(key, out contents) || contents.Count == 0)
		{
			MDebug.LogWarning("[LOOT] no bag named " + bag);
			return string.Empty;
		}
		List<string> left;
		// A missing or empty draw list is refilled from a copy of the contents, so each copy comes
		// out once per round. A bag with two "a" and one "b" gives those three before repeating.
		if (!bagsLeft.TryGetValue(key, out left) || left.Count == 0)
		{
			left = new List<string>(contents);
			bagsLeft[key] = left;
		}
		int index = Random.Range(0, left.Count);
		string result = left[index];
		left.RemoveAt(index);
		return result;
	}

	public List<string> allLootInTable(string table)
	{
		LootTable found = tableNamed(table, false);
		// Returns null for an unknown plain table, while the chunked version below returns an
		// empty list.
		return found == null ? null : new List<string>(found.ids);
	}

	public List<string> allLootInChunkedTable(string table, int chunk)
	{
		LootTable found = chunkFor(table, chunk);
		return found == null ? new List<string>() : new List<string>(found.ids);
	}

	public List<string> allLootEntriesInChunkedTables(string table)
	{
		List<string> all = new List<string>();
		SortedDictionary<int, LootTable> chunks;
		if (table == null || !chunkedTables.TryGetValue(table.ToLower(), out chunks))
			return all;
		foreach (LootTable chunk in chunks.Values)
		{
			for (int i = 0; i < chunk.ids.Count; i++)
			{
				// Each id appears once, in chunk order and then entry order.
				if (!all.Contains(chunk.ids[i]))
					all.Add(chunk.ids[i]);
			}
		}
		return all;
	}

	public void addChunkedLootEntry(string table, int chunk, string id, int weight)
	{
		// Creates the chunk set and the chunk on demand. Chunked tables are stored apart from
		// plain tables, so dropLoot never sees these entries.
		string key = table.ToLower();
		SortedDictionary<int, LootTable> chunks;
		if (!chunkedTables.TryGetValue(key, out chunks))
		{
			chunks = new SortedDictionary<int, LootTable>();
			chunkedTables[key] = chunks;
		}
		LootTable target;
		if (!chunks.TryGetValue(chunk, out target))
		{
			target = new LootTable();
			chunks[chunk] = target;
		}
		target.set(id, weight);
	}

	public bool tableExists(string table)
	{
		return table != null && (tables.ContainsKey(table.ToLower()) || chunkedTables.ContainsKey(table.ToLower()));
	}

	public void AdjustLootMultiplier(string table, string key, float mult)
	{
		LootTable found = tableNamed(table, false);
		if (found == null || key == null)
		{
			MDebug.LogWarning("[LOOT] cannot adjust " + key + " in unknown table " + table);
			return;
		}
		float current;
		string lowKey = key.ToLower();
		// Multipliers compound: adjusting twice by 2 gives 4 until ResetTableMultipliers runs.
		// Only plain tables can be adjusted.
		found.multipliers[lowKey] = (found.multipliers.TryGetValue(lowKey, out current) ? current : 1f) * mult;
	}

	public void ResetTableMultipliers(string table)
	{
		LootTable found = tableNamed(table, false);
		if (found != null)
			found.multipliers.Clear();
	}

	public void ResetAllLastPicks()
	{
		foreach (LootTable table in tables.Values)
			table.lastPick = null;
		foreach (SortedDictionary<int, LootTable> chunks in chunkedTables.Values)
			foreach (LootTable chunk in chunks.Values)
				chunk.lastPick = null;
		// Also empties every bag's draw list, so each bag refills on its next draw.
		bagsLeft.Clear();
	}

	/// <summary>
	/// Clears the unique seen sets of plain tables only; chunked tables keep theirs.
	/// </summary>
	public void resetBossesSeen()
	{
		foreach (LootTable table in tables.Values)
			table.seen.Clear();
	}
}
