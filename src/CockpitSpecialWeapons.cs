/*
 * Lights cockpit indicators for the guns in a firing sequence. Indicators are keyed by the names
 * of itemsParent's children, each of which holds an "indicator" child. bootstrap must be called so
 * that every indicator is switched off when the player dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class CockpitSpecialWeapons : SingletonMono<CockpitSpecialWeapons>
{
	public Transform itemsParent;
	
	Dictionary<string, GameObject> indicatorsByName = new Dictionary<string, GameObject>();

	#region Setup
	
	void Awake()
	{
		for(int i = 0; i < itemsParent.childCount; i++)
		{
			// Children with the same name share one key, and the later child overwrites the
			// earlier one.
			indicatorsByName[itemsParent.GetChild(i).name] = itemsParent.GetChild(i).Find("indicator").gameObject;
		}
	}

	public void bootstrap()
	{
		NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", Reset);
	}

	void Reset()
	{
		if(!Cockpit.visible) return;
		foreach(var indicator in indicatorsByName.Values)
		{
			indicator.SetActive(false);
		}
	}
	#endregion

	public void SetFiringSequence(List<FiringSequenceItem> firingSequence)
	{
		if(!Cockpit.visible) return;
		// Clears all indicators first so that only guns in the new sequence stay lit.
		Reset();
		
		for(int i = 0; i < firingSequence.Count; i++)
		{
			var gun = firingSequence[i].mainGun;
			// Instantiated objects carry a "(Clone)" suffix, so "Laser(Clone)" is looked up as
			// "Laser".
			var key = gun.name.Replace("(Clone)", string.Empty);
			if(indicatorsByName.ContainsKey(key))
			{
				indicatorsByName[key].SetActive(true);
			}
			else
			{
				// Falls back to the item's individual guns only when the main gun has no indicator
				// of its own.
				for(int ind = 0; ind < firingSequence[i].guns.Count; ind++)
				{
					var g = firingSequence[i].guns[ind];
					var k = g.name.Replace("(Clone)", string.Empty);
					if(indicatorsByName.ContainsKey(k))
					{
						indicatorsByName[k].SetActive(true);
					}
				}
			}
		}
	}
}
