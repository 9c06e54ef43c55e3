// Stand-in for the Unity engine's UnityEngine.Analytics.Analytics: logs each custom event.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[Analytics stand-in] " + customEventName + " " + string.Join(", ", eventData ?? new Dictionary<string, object>()));
        }
    }
}
