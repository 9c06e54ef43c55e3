/*
 * Looks for a customer-support code passed to the app, first in PlayerPrefs and then on the
 * command line, and hands it to CodeRedeemController. bootstrap runs a first check and registers
 * an observer that sets fitoutHasLoaded. OnApplicationPause repeats the check each time the app
 * resumes. The PlayerPrefs keys are deleted once a code is extracted, and the command line is read
 * at most once per instance, so a resume does not resubmit the same code.
 */
using System;
using System.Text;
using Ellavex;
using UnityEngine;

public class DeepLinkController : MonoBehaviour {


    bool hasCheckedCommandLineArgs = false;
    internal static bool fitoutHasLoaded = false;

    void OnApplicationPause(bool paused) {
        MDebug.Log("[DEEPLINK] Application Paused: " + paused);

        if (paused == false) {
            getURI();
        }
    }

    public void bootstrap() {
        MDebug.Log("[DEEPLINK] Booting");

        NotificationServer.instance.addObserver(this.gameObject, "ShowFitoutDidCompleteNotification", () => {

            fitoutHasLoaded = true;

        });
        
        getURI();
    }

    /// <summary>
    /// Returns true only when a code was found and a CodeRedeemController exists in the scene to
    /// take it.
    /// </summary>
    bool getURI() {
        //GET PlayerPrefs
        string uri = getFromPlayerPrefs();
        if (string.IsNullOrEmpty(uri)) uri = getFromCommandLineArgs();

        if (!string.IsNullOrEmpty(uri)) {
            CodeRedeemController theController = FindObjectOfType<CodeRedeemController>();
            
            if (theController != null) {
                theController.redeemCustomerSupportCode(uri);
                return true;
            } else {
                MDebug.Log("[DEEPLINK] ERROR: Cannot find CodeRedeemController");
                return false;
            }
        } else {
            MDebug.Log("[DEEPLINK] No URL present.");
            return false;
        }
    }

    string getFromPlayerPrefs() {
        
        MDebug.Log("[DEEPLINK] check for URL: " + PlayerPrefs.HasKey("url"));
        MDebug.Log("[DEEPLINK] check for Mighty URL: " + PlayerPrefs.HasKey("mightyurl"));

        if (PlayerPrefs.HasKey("url") || PlayerPrefs.HasKey("mightyurl")) {
            string theUrl = PlayerPrefs.GetString("url");
            // When both keys exist, the mightyurl value wins.
            if (PlayerPrefs.HasKey("mightyurl")) {
                theUrl = PlayerPrefs.GetString("mightyurl");
            }
            MDebug.Log("[DEEPLINK] Passed data: " + theUrl);

            // The code is the text between the first and second '='. For example, "x?id=ab12"
            // gives "ab12".
            var guid = theUrl.Split("="[0]);
            // Without an '=' the keys are kept and null is returned.
            if (guid.Length < 2) {
                MDebug.Log("[DEEPLINK] Failed to string split, you should have an = in your url before your guid.");
                return null;
            } else {
                var actualGuid = guid[1];
                MDebug.Log("[DEEPLINK] GUID extracted: " + actualGuid);
                PlayerPrefs.DeleteKey("url");
                PlayerPrefs.DeleteKey("mightyurl");
                PlayerPrefs.Save();
                return actualGuid;
            }
        } else {
            return null;
        }

    }

    string getFromCommandLineArgs() {
        if (hasCheckedCommandLineArgs) {
            return null;
        } else {
            hasCheckedCommandLineArgs = true;
        }
        MDebug.Log("[DEEPLINK] Looking for command line arg");
        string[] commandLineArgs = Environment.GetCommandLineArgs();
        for (int i = 0; i < commandLineArgs.Length; i++)
        {
            // Arguments are lower-cased before matching, so the extracted code is lower-case too.
            string arg = commandLineArgs[i].ToLower();
            if (arg.StartsWith("-customersupport"))
            {
                var guid = arg.Split("="[0]);
                // An argument with no '=' yields null.
                var actualGuid = guid.Length >= 2 ? guid[1].Trim() : null;

                MDebug.Log("[DEEPLINK] GUID extracted: " + actualGuid);

                return actualGuid;
            }
        }
        return null;
    }
}
