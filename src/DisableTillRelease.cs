/*
 * Gates one object, with an optional fallback, on the major release version reaching a threshold
 * from config via featureToReleaseInKey or from releaseToCheckFor. On move-in, setupDisable parses
 * both versions into fields, then shouldBeActivated compares them to pick which object is active;
 * objectThatStaysActive makes the same comparison on its own.
 */
using System.Globalization;
using UnityEngine;

public class DisableTillRelease : MonoBehaviour
{
	[Header("The feature we want to activate it for, set in config")]
	public string featureToReleaseInKey = string.Empty;
	
	[Header("Fallback for when there isn't a release set above")]
	public string releaseToCheckFor = "2.0";
	
	public GameObject objectToDisable;
	public GameObject fallbackObject;
	
	public bool keepActiveInEditor = true;

	/// <summary>
	/// Both fields stay 0 until setupDisable runs, so shouldBeActivated returns true before the
	/// first move-in (0 &gt;= 0).
	/// </summary>
	private float currentVersion;

	private float releaseToCheck;

	void panelWillMoveIn()
	{
		setupDisable();
		
		if(shouldBeActivated())
		{
			objectToDisable.SetActive(true);
			
			if(fallbackObject != null)
			{
				fallbackObject.SetActive(false);
			}
		}
		else
		{
			objectToDisable.SetActive(false);
			
			if (fallbackObject != null)
			{
				fallbackObject.SetActive(true);
			}
		}
	}

	public bool shouldBeActivated()
	{
		return currentVersion >= releaseToCheck;
	}

	void setupDisable()
	{
		var currentVersion = ConfigurationController.majorReleaseVersion();
		
		if (!string.IsNullOrEmpty(featureToReleaseInKey))
		{
			releaseToCheckFor = EnvironmentController.stringForKey(featureToReleaseInKey);
		}
		
		this.currentVersion = float.Parse(currentVersion, CultureInfo.InvariantCulture);
		releaseToCheck = float.Parse(releaseToCheckFor, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Reparses the versions on each call instead of reading the fields; releaseToCheckFor holds
	/// the config value only after setupDisable has run once.
	/// </summary>
	public GameObject objectThatStaysActive()
	{
		var currentVersion = ConfigurationController.majorReleaseVersion();
		var currentVersionInt = float.Parse(currentVersion, CultureInfo.InvariantCulture);
		var releaseToCheckForInt = float.Parse(releaseToCheckFor, CultureInfo.InvariantCulture);
		
		if(currentVersionInt >= releaseToCheckForInt)
		{
			return objectToDisable;
		}
		else
		{
			return fallbackObject;
		}
	}
}
