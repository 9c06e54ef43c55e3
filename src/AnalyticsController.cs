/*
 * Assigns each player a randomly drawn group that is saved in player data, and forwards events and
 * user IDs to a list of analytics providers. bootstrap must run first: it reads the sendAnalytics
 * flag, registers a UnityAnalyticsProvider and boots each provider. Until then, logEvent and
 * setUserID log an error and drop the call. initialiseAnalyticsDict rebuilds a shared cache
 * holding the group and a value derived from the boot counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnalyticsController : MonoBehaviour {

	public enum Group {
		UNDEFINED = 0,
		A = 10,
		B = 20,
		C = 30,
		D = 40,
		E = 50,
		F = 60
	}

	public Group forceEditorGroup;
	public Dictionary<string, object> analyticsDictCache = new  Dictionary<string, object>();
    public bool bootstrapCompleted = false;
    private const string AB_GROUP_SAVE_STRING = "aabg";
	public bool sendAnalytics = false;
	private Group abGroup = Group.UNDEFINED;
	List<AnalyticsProvider> providers = new List<AnalyticsProvider>();

	/// <summary>
	/// Reads the saved group once per instance and keeps it in abGroup. A random group is drawn as
	/// the default argument, but a value already stored under the key wins; writing it back makes a
	/// first-time draw persist.
	/// </summary>
	public Group getGroupID() {
		if (abGroup == Group.UNDEFINED) {
            abGroup = (Group) EconomyController.playerIntForKey(AB_GROUP_SAVE_STRING, (int) GenerateGroup());
            EconomyController.setPlayerIntForKey(AB_GROUP_SAVE_STRING, (int) abGroup);
        }
        return abGroup;
	}

    /// <summary>
    /// GetValues returns the members in ascending value order, so UNDEFINED sits at index 0. The
    /// int Range excludes its upper bound, giving indices 1 to 6, so the result is one of A to F
    /// with equal chance.
    /// </summary>
    private Group GenerateGroup() {
        Array enumValues = System.Enum.GetValues(typeof(Group));
        return (Group)enumValues.GetValue(UnityEngine.Random.Range(1, enumValues.Length));
    }

    /// <summary>
    /// Square root rounded down: 10 gives 3, 16 gives 4, 0 gives 0.
    /// </summary>
    public int groupIntToIncrement(float seconds) {
		return Mathf.FloorToInt(Mathf.Sqrt(seconds));
	}

	public void initialiseAnalyticsDict() {
		analyticsDictCache.Clear();
		analyticsDictCache["group"] = getGroupID();
		// The int boot counter is passed in as seconds; a counter of 10 stores 3.
		analyticsDictCache["bootCounterIncrement"] = (int) (groupIntToIncrement(PlayerPrefs.GetInt("bootCounter",0)));
	}

	public class Event {
	};
		
	public virtual void bootstrap(){
		sendAnalytics = EnvironmentController.boolForKey("sendAnalytics");
		MDebug.Log("sendAnalytics " + sendAnalytics);
		// Every call adds another provider, so a second bootstrap would send each event through
		// two of them.
		providers.Add(new UnityAnalyticsProvider());
		if(providers.Count > 0) {
			foreach (AnalyticsProvider provider in providers){
				// A provider that throws is logged and skipped, and bootstrapCompleted is still
				// set afterwards.
				try{
					provider.bootstrap();
				}
				catch(Exception e){
					MDebug.LogError("[AnalyticsController] Error booting " + provider.GetType() + ": " + e);
				}
			}
		}
        bootstrapCompleted = true;
    }

	protected bool ready() {
		// All three must hold: the environment flag, a finished bootstrap and at least one
		// provider.
		return sendAnalytics && bootstrapCompleted && providers.Count > 0;
	}
	public void logEvent(string eventName, Dictionary<string, object> eventData)
	{
		if (ready()) {
			foreach (AnalyticsProvider provider in providers){
				try{
					MDebug.Log("[AnalyticsController] " + provider.GetType() + " Logging " + eventName);
					provider.logEvent(eventName, eventData);
				}
				catch(Exception e){
					MDebug.LogError("[AnalyticsController] Error logging " + eventName + " " + provider.GetType() + ": " + e);
				}
			}
		} else {
			// Events sent before ready are not queued and are lost after this message.
			MDebug.LogError("[AnalyticsController] Unable to log event '" + eventName + "' - The analytics controller is not ready yet");
		}
	}
	public void setUserID(string newUserID)
	{
		if (ready()) {
			foreach (AnalyticsProvider provider in providers){
				// Unlike logEvent there is no try here, so a provider that throws ends the loop
				// and the exception reaches the caller.
				provider.setUserID(newUserID);
			}
		} else {
			MDebug.LogError("[AnalyticsController] Unable to set user ID '" + newUserID + "' - The analytics controller is not ready yet");
		}
	}
}
