/*
 * Each frame writes the cloud time to a label, converted to local time when cloud time is ready,
 * otherwise the UTC value with "offline" appended.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugDisplayCloudTime : MonoBehaviour 
{
    public Text cloudTimeDisplay;

    void Update () 
	{
		if (CloudTime.IsReady())
		{
			var cloudTime = CloudTime.UtcTime().ToLocalTime();
	        cloudTimeDisplay.text = cloudTime.ToLongDateString() + " " + cloudTime.ToShortTimeString();
		}
		else
		{
			var nowTime = CloudTime.UtcTime();
	        cloudTimeDisplay.text = nowTime.ToLongDateString() + " " + nowTime.ToShortTimeString() + "offline";
		}
    }
}
