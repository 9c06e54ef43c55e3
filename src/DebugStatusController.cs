/*
 * Gives global access to one scene instance, found by scene search on first use and cached. Its
 * static console and status entry points take lines, enemy lists and per-system status strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DebugStatusController : MonoBehaviour {

	#region Instance
	
	private static DebugStatusController sharedInstance;
	
	public static DebugStatusController instance
	{
		get
		{
			// The search reruns on every access until an instance exists, so a missing object logs
			// an error each time and yields null.
			if(sharedInstance == null)
			{
				sharedInstance = FindObjectOfType<DebugStatusController>();
				if(sharedInstance == null)
				{
					MDebug.LogError("Could not locate a DebugStatusController object. You have to have exactly one DebugStatusController in the scene.");
					return null;
				}
			}
			
			return sharedInstance;
		}
	}
	#endregion
	
	public int maxLines = 20;
		
	#region Static Methods
	
	public static void pushConsoleLine(string status)
	{
	}
	
	public static void pushConsoleHead(string status)
	{
	}
	
	public static void pushConsoleMisc(string status)
	{
	}

	public static void setConsoleEnemies(List<string> enemies)
	{
	}

	public static void setStatusForSystem(string system, string status)
	{
	}
	#endregion
		
	public void bootstrapDidComplete()
	{
	}
}
