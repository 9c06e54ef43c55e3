/*
 * Collects the active nubbins under the spacer and hides those whose pack version is newer than
 * the app. It then moves the rest into the order given by SpecialCharacterController before the
 * spacer lays them out.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainNubbinController : MonoBehaviour 
{
	public ObjectSpacer nubbinSpacer;
	List<TerrainNubbin> nubbinList = new List<TerrainNubbin>();

	List<TerrainNubbin> allNubbins()
	{
		Transform parent = nubbinSpacer.transform;
		// The list is built only while empty, so later calls return the cached list.
		if(nubbinList.Count <= 0)
		{
			for(int i=0; i<parent.childCount; i++)
			{
				if(!parent.GetChild(i).gameObject.activeSelf)
				{
					continue;
				}
				TerrainNubbin nub = parent.GetChild(i).GetComponent<TerrainNubbin>();
				int parsed;
				if(nub != null && nub.characterPackID.StartsWith("v") && int.TryParse(nub.characterPackID.Substring(1,2),out parsed))
				{
					// An ID like "v12..." reads as version 1.2; with an app version of 1.1 the
					// limit is 1.15, so that nubbin is hidden.
					if(((decimal)parsed / (decimal)10)  > ConfigurationController.decimalVersion() + (decimal)0.05)
					{
						nub.gameObject.SetActive(false);
						continue;
					}
				}
				if(nub != null)
				{
					nubbinList.Add(nub);
				}
			}
		}
		return nubbinList;
	}

	public void reorderNubbins()
	{
		nubbinList.Clear(); // they may have changed from toggles
		nubbinList.AddRange(allNubbins());
		List<string> orderedIDs = SpecialCharacterController.instance.orderedCharacterBlocks;
		for(int i = 0; i < orderedIDs.Count; i++)
		{
			TerrainNubbin odd = nubbinWithID(orderedIDs[i]);
			if(odd != null)
			{
				// Moving each match to the end in turn leaves them in orderedIDs order, after any
				// unmatched nubbins.
				odd.transform.SetAsLastSibling();
			}
		}
		nubbinSpacer.spaceObjects();
	}

	TerrainNubbin nubbinWithID(string theID)
	{
		string formatted = theID.ToLower();
		for(int i = 0; i < nubbinList.Count; i++)
		{
			if(nubbinList[i].characterPackID.ToLower() == formatted) // the donation character has a different case
			{
				return nubbinList[i];
			}
		}
		return null;
	}
}
