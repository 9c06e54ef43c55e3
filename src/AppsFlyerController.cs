/*
 * Static flags decide whether purchases are reported to AppsFlyer, and whether receipts are
 * validated first. Values come from two paths. bootstrapDidComplete uses local config, but only
 * when remote settings have not arrived yet. updateAppsFlyerRemoteSettings, subscribed to
 * RemoteSettings.Updated by bootstrap, applies remote values and falls back to local ones. Both
 * paths end in setupAppsFlyer, which can therefore run more than once. trackIAP checks that the
 * purchase data is complete, then either validates the receipt or sends the purchase event
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerController : MonoBehaviour
{
    /// <summary>
    /// Set only by the remote-settings handler, and read only there.
    /// </summary>
    static private bool enableAppsFlyer = false;
    static private bool trackIAPs = false;
    static private bool validateIAPs = false;
    
    /// <summary>
    /// Once remote settings arrive, the later local bootstrap path is skipped, so local values
    /// never overwrite remote ones.
    /// </summary>
    static private bool remoteSettingsLoaded = false;
    
    //internal bootstrap call
    void bootstrap(){

        // Subscribes the remote-settings handler; every later Updated event reruns it.
        RemoteSettings.Updated += updateAppsFlyerRemoteSettings;
    }
    //called when the configuration has finished setup
    public void bootstrapDidComplete()
    {
        MDebug.LogBlue("[AppsFlyerController] Booting AppsFlyer...");

        if (!EnvironmentController.boolForKey ("enableAppsFlyer"))
            return;

        // The remote handler has already configured and started the SDK.
        if (remoteSettingsLoaded == true)
            return;

        // get values from EnvironmentController because we don't have any remote settings yet
        trackIAPs = EnvironmentController.boolForKey ("enableAppsFlyerIAPtracking");
        validateIAPs = EnvironmentController.boolForKey ("enableAppsFlyerIAPvalidation");

        setupAppsFlyer();
    }

    void setupAppsFlyer()
    {
        // Mandatory - set your AppsFlyer’s Developer key.
        AppsFlyer.setAppsFlyerKey(EnvironmentController.stringForKey ("AppsFlyerKey"));
        AppsFlyer.setIsDebug(false);

        AppsFlyer.setAppID(Application.identifier);
        // The second argument matches the AppsFlyerTrackerCallbacks component, whose methods
        // receive the SDK callbacks.
        AppsFlyer.init(EnvironmentController.stringForKey ("AppsFlyerKey"), "AppsFlyerTrackerCallbacks");
        
        if(validateIAPs)
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
    }

    //when we detect an iap occur
    public static void trackIAP(Dictionary<string, object> analyticsDictCache)
    {
        // All six keys are required; if any is missing, an error is logged and the purchase is
        // dropped.
        if(!trackIAPs)
            return;

        if(!analyticsDictCache.ContainsKey ("itemID")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: itemID");
            return;
        }

        if(!analyticsDictCache.ContainsKey ("localizedPrice")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: localizedPrice");
            return;
        }

        if(!analyticsDictCache.ContainsKey ("isoCurrencyCode")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: isoCurrencyCode");
            return;
        }

        if(!analyticsDictCache.ContainsKey ("transactionID")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: transactionID");
            return;
        }

        if(!analyticsDictCache.ContainsKey ("receipt")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: receipt");
            return;
        }

        if(!analyticsDictCache.ContainsKey ("signature")){
            MDebug.LogError ("[AppsFlyerController] analyticsDictCache doesn't contain key: signature");
            return;
        }

        // The casts require a boxed decimal price and string receipt fields; other types throw
        // InvalidCastException. "0.00" formats 4.5 as "4.50", using the current culture's decimal
        // separator. This branch does not call sendEventIAP.
        if(validateIAPs)
        {
            AppsFlyer.validateReceipt(
                EnvironmentController.stringForKey ("googlePlayPublicKey"), 
                (string)analyticsDictCache["receipt"], 
                (string)analyticsDictCache["signature"], 
                ((decimal)analyticsDictCache["localizedPrice"]).ToString("0.00"),
                (string)analyticsDictCache["isoCurrencyCode"], 
                new Dictionary<string,string>());
        }
        else
        {
            sendEventIAP(analyticsDictCache, false);
        }
    }

    /// <summary>
    /// Revenue and price carry the same two-decimal value; quantity is always "1", and
    /// bool.ToString gives "True" or "False".
    /// </summary>
    static void sendEventIAP(Dictionary<string, object> analyticsDictCache, bool validated)
    {
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_content_id", (string)analyticsDictCache["itemID"]);
        eventValues.Add("af_revenue", ((decimal)analyticsDictCache["localizedPrice"]).ToString("0.00"));
        eventValues.Add("af_price", ((decimal)analyticsDictCache["localizedPrice"]).ToString("0.00"));
        eventValues.Add("af_currency", (string)analyticsDictCache["isoCurrencyCode"]);
        eventValues.Add("af_quantity", "1");
        eventValues.Add("af_validated", validated.ToString());
            
        AppsFlyer.trackRichEvent ("af_purchase", eventValues);
    }

    public static void iapValidationCallback(bool wasValid)
    {
    }


    /// <summary>
    /// Disabling only clears the flags; it does not undo an earlier setupAppsFlyer. Each update
    /// that leaves AppsFlyer enabled calls setupAppsFlyer again.
    /// </summary>
    void updateAppsFlyerRemoteSettings()
    {
        remoteSettingsLoaded = true;
        enableAppsFlyer = RemoteSettings.GetBool ("enableAppsFlyer", EnvironmentController.boolForKey("enableAppsFlyer"));

        if(!enableAppsFlyer)
        {
            trackIAPs = false;
            validateIAPs = false;

            return; 
        }

        trackIAPs = RemoteSettings.GetBool ("enableAppsFlyerIAPtracking", EnvironmentController.boolForKey("enableAppsFlyerIAPtracking"));
        validateIAPs = RemoteSettings.GetBool ("enableAppsFlyerIAPvalidation", EnvironmentController.boolForKey("enableAppsFlyerIAPvalidation"));

        setupAppsFlyer();
    }
}// ends class
