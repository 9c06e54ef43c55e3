/*
 * On panel move-in, compares the major release version with a threshold, then activates one list
 * of objects and deactivates the other. The threshold comes from the config entry named by
 * featureToReleaseInKey when that is set, else from releaseToCheckFor.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DisableObjectsTillRelease : MonoBehaviour
{
	[Header("The feature we want to activate it for, set in config")]
	public string featureToReleaseInKey = string.Empty;
	
	[Header("Fallback for when there isn't a release set above")]
	public string releaseToCheckFor = "2.0";

	/// <summary>
	/// Activated once the current version reaches the threshold and deactivated below it;
	/// fallbackObject gets the opposite state.
	/// </summary>
	public List<UnityEngine.GameObject> objectToDisable = new List<GameObject>();

	public List<UnityEngine.GameObject> fallbackObject = new List<GameObject>();
	
	public bool keepActiveInEditor = true;

	void panelWillMoveIn()
	{
		var currentVersion = ConfigurationController.majorReleaseVersion();
		
		if (!string.IsNullOrEmpty(featureToReleaseInKey))
		{
			// Overwrites the serialized fallback, so the config value stays in the field for later
			// move-ins.
			releaseToCheckFor = EnvironmentController.stringForKey(featureToReleaseInKey);
		}
		
		// Both versions are parsed as floats, so "2.10" compares lower than "2.9"; the invariant
		// culture reads the decimal point the same on any locale.
		var currentVersionValue = float.Parse(currentVersion, CultureInfo.InvariantCulture);
		var releaseToCheckForValue = float.Parse(releaseToCheckFor, CultureInfo.InvariantCulture);
		
		if (currentVersionValue >= releaseToCheckForValue)
		{
			setNewObjects(true);
			setOldObjects(false);
		}
		else
		{
			setNewObjects(false);
			setOldObjects(true);
		}
	}

	void setNewObjects(bool active)
	{
		for(int i = 0; i < objectToDisable.Count; i++)
		{
			objectToDisable[i].SetActive(active);
		}
	}

	void setOldObjects(bool active)
	{
		for(int i = 0; i < fallbackObject.Count; i++)
		{
			fallbackObject[i].SetActive(active);
		}
	}
}
