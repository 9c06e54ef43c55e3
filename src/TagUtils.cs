/*
 * Draws random subsets of ITagged items by their tags and weighted Chance. One
 * RandomTaggedForCriteria overload keeps every item that carries all the required tags. The other
 * walks the constraints in shuffled order and draws a counted, weighted pick for each one through
 * WeightedRandomElement. Both overloads then keep at most one item per exclusive tag and shuffle
 * the result. Randomness comes from the PRNG passed in, or from UnityEngine.Random when it is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TagUtils
{
	public static bool debug = false;
	
	/// <summary>
	/// Removes every ASCII digit, so "Wave12" becomes "Wave".
	/// </summary>
	public static string StripNumbers(string original)
	{
		return Regex.Replace(original, "[0-9]", string.Empty);
	}
	/// <summary>
	/// Returns an index chosen with probability proportional to its weight; for {1,3}, total 4 and
	/// val 2 run past index 0 (sum 1) and stop at sum 4, returning 1; an empty array returns -1.
	/// </summary>
	public static int IntForGivenProbabilities(float[] intChances, PRNG random = null)
	{
		float total = 0;
		for (int i = 0; i < intChances.Length; i++)
		{
			total += intChances[i];
		}
		float val = random != null ? random.Range(0, total) : UnityEngine.Random.Range(0, total);
		int count = 0;
		total = 0;
		while (count < intChances.Length && total <= val)
		{
			total += intChances[count];
			count++;
		}
		return count - 1;
	}
	/// <summary>
	/// Swaps each position with a random index anywhere in the list, changing the list in place.
	/// </summary>
	static void Shuffle<T>(this IList<T> list, PRNG random)
	{
		for (int i = 0; i < list.Count; i++)
		{
			T value = list[i];
			int j = random != null ? random.Range(0, list.Count) : UnityEngine.Random.Range(0, list.Count);
			list[i] = list[j];
			list[j] = value;
		}
	}
	/// <summary>
	/// With an empty tags list, tagFlag stays true, so every item is kept.
	/// </summary>
	public static List<T> RandomTaggedForCriteria<T>(IList<T> collection, IList<string> tags, IList<string> exclusiveTags, PRNG random) where T : ITagged
	{
		var list = new List<T>();
		foreach (var thing in collection)
		{
			var tagFlag = true;
			foreach (var tag in tags)
			{
				tagFlag &= thing.Tags.Contains(tag);
			}

			// has every required tag
			if (tagFlag)
			{
				list.Add(thing);
			}
		}
		list.Shuffle(random);
		if (exclusiveTags != null)
		{
			// This shuffles the caller's own exclusiveTags list in place.
			exclusiveTags.Shuffle(random);
			foreach (string currImmediateTag in exclusiveTags)
			{
				var localIllegalEnemies = new List<T>();
				foreach (var localEnemyPrefab in list)
				{
					if (localEnemyPrefab.Tags.Contains(currImmediateTag))
					{
						localIllegalEnemies.Add(localEnemyPrefab);
					}
				}
				//skip 0 element if exist
				for (int i = 1; i < localIllegalEnemies.Count; i++)
				{
					list.Remove(localIllegalEnemies[i]);
				}
			}
		}
		list.Shuffle(random);
		return list;
	}
	/// <summary>
	/// A prerequisite counts as met if the item has the tag or its name equals it; empty
	/// prerequisites match any item.
	/// </summary>
	static bool MatchesTags(ITagged item, TagConstraints constraints)
	{
		foreach (string tag in constraints.prerequisiteTags)
		{
			if (!item.Tags.Contains(tag) && item.name != tag)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Uses the same cumulative walk as IntForGivenProbabilities, but over Chance; it needs a
	/// non-empty list.
	/// </summary>
	public static T WeightedRandomElement<T>(List<T> items, PRNG random = null) where T : ITagged
	{
		float total = 0;
		for (int i = 0; i < items.Count; i++)
		{
			total += items[i].Chance;
		}
		float val = random != null ? random.Range(0, total) : UnityEngine.Random.Range(0, total);
		int count = 0;
		total = 0;
		while (count < items.Count && total <= val)
		{
			total += items[count].Chance;
			count++;
		}
		return items[count - 1];
	}
	public static List<T> RandomTaggedForCriteria<T>(IList<T> collection, IList<TagConstraints> tagConstraints, IList<string> exclusiveTags, PRNG random) where T : ITagged
	{
		var list = new List<T>();
		// Copied so that shuffling does not reorder the caller's list.
		tagConstraints = new List<TagConstraints>(tagConstraints);
		tagConstraints.Shuffle(random);
		foreach (var constraint in tagConstraints)
		{
			var found = new List<T>();
			// The PRNG's Range is called directly here, so this overload needs a non-null random.
			var limit = random.Range(constraint.min, constraint.max + 1);
			for (int i = 0; i < collection.Count; i++)
			{
				var thing = collection[i];
				if (MatchesTags(thing, constraint))
				{
					// found thing, but if we've already added it, don't double count it!
					if (list.Contains(thing))
					{
						// Items already picked for an earlier constraint use up this constraint's
						// quota; for a limit of 2 with one such item, only one new item is drawn.
						limit--;
					}
					else
					{
						found.Add(thing);
					}
				}
			}
			// Each pick is removed from found, so no item is drawn twice for one constraint.
			for (int i = 0; i < limit && i < found.Count; i++)
			{
				var weighted = WeightedRandomElement(found, random);
				list.Add(weighted);
				found.Remove(weighted);
			}
		}
		list.Shuffle(random);
		if (exclusiveTags != null)
		{
			// Copied before shuffling, so the caller's list keeps its order.
			exclusiveTags = new List<string>(exclusiveTags);
			exclusiveTags.Shuffle(random);
			for (int i = 0; i < exclusiveTags.Count; i++)
			{
				var localIllegalEnemies = new List<T>();
				foreach (var localEnemyPrefab in list)
				{
					if (localEnemyPrefab.Tags.Contains(exclusiveTags[i]))
					{
						localIllegalEnemies.Add(localEnemyPrefab);
					}
				}
				//skip 0 element if exist
				for (int j = 1; j < localIllegalEnemies.Count; j++)
				{
					list.Remove(localIllegalEnemies[j]);
				}
			}
		}
		list.Shuffle(random);
		return list;
	}
}
