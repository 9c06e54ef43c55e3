// Stand-in for the AppsFlyer attribution SDK: logs the calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike the AppsFlyer SDK, nothing is sent to AppsFlyer and callbackObject never receives
/// validation callbacks.
/// </summary>
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Debug.Log("[AppsFlyer stand-in] key set"); }
    public static void setIsDebug(bool shouldEnable) { }
    public static void setAppID(string appID) { Debug.Log("[AppsFlyer stand-in] app id " + appID); }
    public static void init(string devKey, string callbackObject) { Debug.Log("[AppsFlyer stand-in] init, callbacks to " + callbackObject); }
    public static void createValidateInAppListener(string callbackObject, string validationCallbackMethod, string validationFailedMethod) { Debug.Log("[AppsFlyer stand-in] validation listener on " + callbackObject); }

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
    {
        Debug.Log("[AppsFlyer stand-in] validateReceipt " + price + " " + currency);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("[AppsFlyer stand-in] event " + eventName + " " + string.Join(", ", eventValues ?? new Dictionary<string, string>()));
    }
}
