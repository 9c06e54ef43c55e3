// Stand-in for the Unity engine's UnityEngine.Analytics.Analytics: logs each custom event and keeps it in a list.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var copy = new Dictionary<string, object>(eventData ?? new Dictionary<string, object>());
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, copy));
            Debug.Log("[Analytics stand-in] " + customEventName + " " + string.Join(", ", copy));
        }
    }
}
