/*
 * Posts a support code to a redeem endpoint, adding the exported economy save when one is loaded,
 * and grants what the server returns. redeemCustomerSupportCode stores the code and resets retry
 * state. tryRedeemCode posts the form and hands the WWW to the waitForResponse coroutine, which
 * calls handleServerResponse or handleServerError. A success reply grants characters, coins,
 * tickets and the ad-free flag from every returned entry. An errorMessage reply gets one delayed
 * retry using lastCode.
 */
using System.Collections;
using System.Collections.Generic;
using Ellavex;
using UnityEngine;

public class CodeRedeemController : MonoBehaviour {
    public string customerSupportURL = "https://redeem.example/prod/redeem";

    private string lastCode = string.Empty;
    private bool firstTry = true;



    /// <summary>
    /// Resetting firstTry here gives each new code its own single retry.
    /// </summary>
    public void redeemCustomerSupportCode(string theCode) {

firstTry = true;

GameController.instance.showPanelWithName("darkDrop", 0f);

        lastCode = theCode;
        tryRedeemCode(theCode);
    }

    private void tryRedeemCode(string theCode) {

        // An empty code never reaches the server and goes straight to the error panel.
        if (theCode == string.Empty) {

            GameController.instance.menuController.showRedeemErrorPanel();
            return;
        }        
        
        WWWForm form = new WWWForm();
                form.AddField("supportid", theCode);

        // The game state is optional; without a loaded economy state the form carries only the
        // code.
        if (EconomyController.instance != null && EconomyController.instance.stateHolder != null) {
                string state = EconomyController.instance.stateHolder.exportSaveToDiskVersion2();

                            form.AddField("gamestate", state);
        }

        Debug.Log("[REDEEM]: Sending request to: " + customerSupportURL);
        WWW codeWWW = new WWW(customerSupportURL, form);
        StartCoroutine(waitForResponse(codeWWW, handleServerResponse, handleServerError));
    }

    private void handleServerResponse(WWW theWWW) {
        MDebug.Log("[REDEEM]: Got respons from the server: " + theWWW.text);
        Dictionary<string, object> x = GenericsJSONParser.JsonDecode(theWWW.text) as Dictionary<string, object>;

        // A reply that is not a JSON object is treated as an error.
        if (x == null) {
            GameController.instance.menuController.showRedeemErrorPanel();
            return;
        }

        if (x.ContainsKey("message")) {

            if (SystemHelper.stringsMatch(x["message"] as string, "success")) {

            MDebug.LogPink("DUMP: " + GenericsJSONParser.JsonEncode(x));

                if (!x.ContainsKey("data")) {
                    //show error
            GameController.instance.menuController.showRedeemErrorPanel();
            return;
                }

                List<object> theList = x["data"] as List<object>;

                MDebug.LogYellow("LIST: " + theList.Count);

                List<string> items = new List<string>();
                int coins = 0;
                int tickets = 0;

                // Coins and tickets are summed across all entries so each wallet is incremented
                // once. For example, entries with 50 and 25 coins give a single increment of 75.
                for (int i = 0; i < theList.Count; i++) {
                    Dictionary<string, object> aCode = theList[i] as Dictionary<string, object>;

                if (aCode.ContainsKey("characters")) {
                    List<object> thoseChars = aCode["characters"] as List<object>;
                    for (int j = 0; j < thoseChars.Count; j++) {
                        items.Add(thoseChars[j] as string);
                    }
                }

                if (aCode.ContainsKey("coins")) {
                    coins += MathfExtensions.parseInt(aCode["coins"].ToString());
                }
                
                if (aCode.ContainsKey("tickets")) {
                    tickets += MathfExtensions.parseInt(aCode["tickets"].ToString());
                }

                // The ad-free flag is set only when the value parses to exactly 1.
                if (aCode.ContainsKey("adfree") && MathfExtensions.parseInt(aCode["adfree"].ToString()) == 1) {
                    EconomyController.setPlayerStringForKey("legacyadremoval", "YES");
                }
                

                }

                redeemItems(items);
                redeemCoins(coins);
                redeemTickets(tickets);

            GameController.instance.menuController.showRedeemSuccessPanel();
            return;
            }
                        
            // A "claimed" message shows its own panel. Any other message value falls through to
            // the errorMessage check below.
            if (SystemHelper.stringsMatch(x["message"] as string, "claimed")) {
                        GameController.instance.menuController.showRedeemAlreadyClaimedPanel();
                        return;
            }
    
        }

if (x.ContainsKey("errorMessage")) {
    
    // Only the first errorMessage reply retries, after 1 second, with the stored code. A later one
    // falls through to the error panel.
    if (firstTry) {
        firstTry = false;

        AnimationHelper.playAfterDelay(this, 1f, () => {

            tryRedeemCode(lastCode);

        });

        return;
    }
    

}

        // Reached when the reply has neither a handled message nor a retryable errorMessage.
        GameController.instance.menuController.showRedeemErrorPanel();
    }


    private void redeemItems(List<string> items) {

        for (int i = 0; i < items.Count; i++) {

            MDebug.LogBlue("REDEEM: " + items[i]);

            EconomyController.unlockItem(items[i]);

        }

    }

    private void redeemCoins(int coins) {

         MDebug.LogBlue("REDEEM COINS: " + coins);

        EconomyController.incrementWallet(coins);

    }

    private void redeemTickets(int tickets) {

         MDebug.LogBlue("REDEEM TICKETS: " + tickets);

        EconomyController.incrementGoldenTickets(tickets, "restored", true);

    }

    private void handleServerError(WWW theWWW) {
        Debug.Log("[REDEEM]: Got error from the server: " + theWWW.error);
        GameController.instance.menuController.showRedeemErrorPanel();
    }


    /// <summary>
    /// Polls every 0.5 seconds for up to 30 seconds, which is at most 60 polls.
    /// </summary>
    private IEnumerator waitForResponse(WWW www, System.Action<WWW> onSuccess, System.Action<WWW> onFailure) {
        Debug.Log("[REDEEM]: Sending request...");

        float timeout = 30f;

        while (timeout > 0 && !www.isDone) {

            yield return new WaitForSeconds(0.5f);
            timeout -= 0.5f;

            MDebug.Log("TIMEOUT: " + timeout);

        }

        
        // A request still running at the timeout counts as a failure, as does any non-empty error
        // string.
        if (!www.isDone || !string.IsNullOrEmpty(www.error)) {
            onFailure.Invoke(www);
        } else {
            onSuccess.Invoke(www);
        }
    }

}
