/*
 * Copies each build-time flag with a non-empty argument from the BuildTimeConfig prefab into
 * EnvironmentController, under the flag name minus its first character. A "verboselogging" flag
 * also sets MDebug's log level.
 */
using System;
using UnityEngine;

public class BuildTimePrefabulator : MonoBehaviour
{

	public BuildTimeConfig buildTimeConfigPrefab;

	public void bootstrap()
	{
		foreach(string flagKey in buildTimeConfigPrefab.allFlags())
		{
			string argString = buildTimeConfigPrefab.argStringForFlag(flagKey);
			if(argString != null && argString.Length > 0)
			{
				// Drops the first character, so a flag "-verboselogging" is stored under
				// "verboselogging".
				string cleanedKey = flagKey.Substring(1);

				if(cleanedKey.ToLower() == "verboselogging")
				{
					// Any value other than "yes" (case-insensitive) turns logging off entirely.
					if(argString.ToLower() == "yes")
					{
						MDebug.SetLogLevel(MDebug.LogLevel.All);
					}else
					{
						MDebug.SetLogLevel(MDebug.LogLevel.None);
					}
				}

				EnvironmentController.addEnvironmentValueForKey(argString,cleanedKey);
				MDebug.Log("Arg: "+argString + " key: "+ cleanedKey);
			}
		}
		MDebug.Log("bundleVersion " + EnvironmentController.stringForKey("bundleVersion"));
	}
}
