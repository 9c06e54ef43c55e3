/*
 * The instance getter finds the controller or creates one on a persistent GameObject. sendEvent
 * copies analyticsDictCache, filled by initialiseAnalyticsDict, and overlays the alternating
 * key/value arguments before logEvent. Events are dropped while ready() is false. The public
 * methods only name the event and its fields.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's analytics events on top of AnalyticsController (A/B group and boot bucket are added to every event).
public class ShootySkiesAnalyticsController : AnalyticsController {
    static ShootySkiesAnalyticsController sharedInstance = null;
    public static ShootySkiesAnalyticsController instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType<ShootySkiesAnalyticsController>();
                if (sharedInstance == null) {
                    MDebug.LogWarning("No ShootySkiesAnalyticsController in the scene; creating one.");
                    GameObject holder = new GameObject("ShootySkiesAnalyticsController");
                    // Kept alive across scene loads.
                    DontDestroyOnLoad(holder);
                    sharedInstance = holder.AddComponent<ShootySkiesAnalyticsController>();
                }
            }
            return sharedInstance;
        }
    }

    void sendEvent (string eventName, params object[] keysAndValues) {
        if (!ready()) {
            MDebug.Log("[ANALYTICS] not ready, dropping " + eventName);
            return;
        }
        initialiseAnalyticsDict();
        // Copied so the per-event fields never change the shared cache.
        Dictionary<string, object> eventData = new Dictionary<string, object>(analyticsDictCache);
        // Arguments are read in pairs, and a trailing odd argument is ignored. Keys must be
        // strings or the cast throws, and they replace cache entries of the same name. ("quest",
        // q, "date", d) adds two entries.
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2) {
            eventData[(string)keysAndValues[i]] = keysAndValues[i + 1];
        }
        logEvent(eventName, eventData);
    }

    public void logEventAppOpened () {
        sendEvent("appOpened");
    }

    public void logEventGameStarted () {
        sendEvent("gameStarted");
    }

    public void logEventMissionStarted (string quest, string date) {
        sendEvent("missionStarted", "quest", quest, "date", date);
    }

    public void logEventMissionCompleted (string quest, string date, bool success) {
        sendEvent("missionCompleted", "quest", quest, "date", date, "success", success);
    }

    public void logEventMissionContinueOffered (string quest, string date) {
        sendEvent("missionContinueOffered", "quest", quest, "date", date);
    }

    public void logEventMissionContinueAccepted (string quest, string date, string method) {
        sendEvent("missionContinueAccepted", "quest", quest, "date", date, "method", method);
    }

    public void logEventTicketAcquired (int amount, string source) {
        sendEvent("ticketAcquired", "amount", amount, "source", source);
    }

    public void logEventTicketSpent (int amount, string source) {
        sendEvent("ticketSpent", "amount", amount, "source", source);
    }

    public void logEventUnlockedMission (int cost) {
        sendEvent("unlockedMission", "cost", cost);
    }
}
