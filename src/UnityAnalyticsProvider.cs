/*
 * Forwards the game's analytics calls to Unity Analytics as custom events, adding the most
 * recently set user ID to every logged event.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

// Sends the game's analytics to the engine's analytics service.
public class UnityAnalyticsProvider : AnalyticsProvider {
    string userID = null;

    public UnityAnalyticsProvider () {
    }

    public override void bootstrap () {
        MDebug.Log("[UnityAnalyticsProvider] ready");
    }

    public override void setUserID (string newUserID) {
        // The ID is also sent once as its own 'userID' event.
        userID = newUserID;
        Analytics.CustomEvent("userID", new Dictionary<string, object> { { "userID", newUserID } });
    }

    public override void logEvent (string eventType, Dictionary<string, object> eventData) {
        // Copies eventData before adding userID, so the caller's dictionary is left unchanged;
        // null event data becomes an empty payload.
        Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
        if (userID != null) {
            data["userID"] = userID;
        }
        Analytics.CustomEvent(eventType, data);
    }

    public override void setUserProperty (string propertyName, string propertyValue) {
        // Each property becomes its own 'userProperty' event holding one name/value pair, without
        // the user ID.
        Analytics.CustomEvent("userProperty", new Dictionary<string, object> { { propertyName, propertyValue } });
    }
}
