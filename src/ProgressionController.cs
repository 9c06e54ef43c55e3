/*
 * Tracks each character's XP, saved under "xp" plus the character id, and turns it into levels.
 * Each defineProgressionLevel command, registered in bootstrap, appends the XP one level takes, so
 * command order sets level order. The static helpers compare XP against running totals of these
 * amounts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressionController : MonoBehaviour
{
	private List<int> levelXP = new List<int>();
	private static ProgressionController sharedInstance = null;
	
	public static ProgressionController instance
	{
		get 
		{
			if (sharedInstance == null)
			{
				sharedInstance = GameObject.FindObjectOfType<ProgressionController>();
				
				if (sharedInstance == null)
				{
					MDebug.LogError("Could not locate a ProgressionController. Add one to the scene.");
				}
			}		
			return sharedInstance;
		}
	}

	public void bootstrap()
	{
		CommandDispatch.dispatcher.registerFunction("defineProgressionLevel", defineProgressionLevel);		
	}
	
	public static void awardXP(string characterID, int amount)
	{
		EconomyController.incrementPlayerIntForKey("xp"+characterID, amount);
	}
	
	public static int getXP(string characterID)
	{
		return EconomyController.playerIntForKey("xp"+characterID);
	}
	
	public static int getXPToNextLevel(string characterID)
	{
		// XP still needed to reach the end of the current level.
		int currentXP = getXP(characterID);
		// With levels [100, 200, 300] and 150 XP, level 2 ends at 300, so 150 remains. Beyond the
		// last total the result is negative: 700 XP gives -100.
		return instance.xpAtLevel(instance.levelForXP(currentXP)) - currentXP;
	}
	
	public static float getProgressToNextLevel(string characterID)
	{
		int currentXP = getXP(characterID);
		int currentLevel = instance.levelForXP(currentXP);
		int currentLevelStartXP = instance.xpAtLevel(currentLevel-1);
		int nextLevelXP = instance.xpAtLevel(currentLevel);
		int xpBeyondCurrentLevel = currentXP - currentLevelStartXP;
		int xpRequiredForNextLevel = nextLevelXP - currentLevelStartXP;
		// In the same example level 2 spans 100 to 300, so 150 XP gives 50/200 = 0.25. With no
		// levels defined this is 0/0, which is NaN for floats.
		float progress = (float)xpBeyondCurrentLevel/(float)xpRequiredForNextLevel;
		return progress;
	}
	
	private void defineProgressionLevel(Command theCommand)
	{
		int xpAmount = theCommand.intForArg(1);
		levelXP.Add(xpAmount);
	}
	
	public int levelForXP(int characterXP)
	{
		for (int i = 0; i < levelXP.Count; i ++)
		{
			// The first cumulative total not below the XP decides the level; XP past every total
			// caps at the level count.
			if (characterXP <= xpAtLevel(i+1))
			{
				return i+1;
			}
		}		
		return levelXP.Count;		
	}
	
	/// <summary>
	/// Sums the first level amounts: with [100, 200, 300], xpAtLevel(2) is 300. A level at or past
	/// the count, or below zero, gives the full total.
	/// </summary>
	public int xpAtLevel(int level)
	{
		int xp = 0;
		for (int i = 0; i < levelXP.Count; i ++)
		{		
			if (i == level)
			{
				return xp;
			}
			xp += levelXP[i];
		}		
		return xp;
	}
	
}
