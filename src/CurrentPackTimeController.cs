/*
 * Picks a pack once at start and caches it. The pick is the index of the nearest table date still
 * ahead of the local clock, cast to PackName, and GetCurrentPack returns it unchanged.
 */
using UnityEngine;

public class CurrentPackTimeController : MonoBehaviour {

	System.DateTime now;

	PackName currentPack;
	System.DateTime[] packDates = {	new System.DateTime(2015, 10, 10),
	new System.DateTime(2015, 11, 1),
	new System.DateTime(2015, 12, 1),
	new System.DateTime(2016, 1, 1)
	};

	// Use this for initialization
	void Start () {
		now = System.DateTime.Now;
		currentPack = SetCurrentPack (now);
	}

	public PackName GetCurrentPack()
	{
		return currentPack;
	}

	private PackName SetCurrentPack(System.DateTime now)
	{
		int val = 0;
		// Marks that no upcoming date has been found yet. If every date has passed, nothing
		// replaces val and index 0 is returned.
		int timeFromPack = int.MaxValue;
		for (int i = 0; i < packDates.Length; i++) {
			System.TimeSpan tsTime = packDates [i] - now;
			int secondsUntilPack = (int)tsTime.TotalSeconds;

			//then this pack is already here
			if(secondsUntilPack < 0)
			{
				continue;
			}

			if( secondsUntilPack < timeFromPack )
			{
				val = i;
				timeFromPack = (int)tsTime.TotalSeconds;
			}
		}

		return (PackName)val;
	}
}
