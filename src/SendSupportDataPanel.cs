/*
 * Collects the player's purchase list and economy state, posts them as JSON to a support endpoint
 * and shows a sent panel or an error panel depending on the reply. restorePurchases first restores
 * purchases and calls sendSupportData only on success. sendSupportData builds the payload, shows
 * the darkDrop overlay and starts the SubmitData coroutine with success and failure callbacks.
 * Success needs both a non-error HTTP result and a body whose Code is 200; the GUID generated for
 * the submission is then shown to the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class SendSupportDataPanel : MonoBehaviour
{
    public GameObject restoreFirstText;
    public GameObject restoreButton;
    public GameObject sendButton;

    static string submitURL = "https://supportrequest.example/submit";
    static string gameID = "shootyskies";

    void panelWillMoveIn()
    {
        sendButton.SetActive(true);
    }

    public void restorePurchases()
    {
        // Data is sent only after a successful restore, so the report reflects the restored
        // purchases.
        var onSuccess = new Action(() => {
            // send data
            sendSupportData();
        });
        var onFail = new Action(() => {
            // go to fail panel
            GameController.instance.showPanelWithName("SupportDataErrorPanel");
        });

        GameController.instance.showPanelWithName("darkDrop");
        EconomyController.instance.restorePurchases(onSuccess, onFail);
        EconomyController.save();

    }

    public void sendSupportData()
    {
        // A fresh identifier for each submission; it goes in the payload and is displayed on
        // success so the player can quote it.
        Guid newGUID = Guid.NewGuid();

        // build our JSON string

        var purchaseStore = new ArrayList();
        purchaseStore.AddRange(EconomyController.instance.purchasesList());
        var dataInfo = new Hashtable();
        dataInfo["purchases"] = purchaseStore;
        dataInfo["state"] = EconomyController.instance.stateHolder.stateToString();

        // The purchases and state are encoded to a JSON string first and stored as the data field,
        // so the outer payload carries them as an escaped string rather than a nested object.
        string purchasesData = BBJSONParser.JsonEncode(dataInfo);

        var payloadInfo = new Hashtable();
        payloadInfo["uuid"] = newGUID.ToString();
        payloadInfo["gameid"] = gameID;
        payloadInfo["data"] = purchasesData;

        string payload = BBJSONParser.JsonEncode(payloadInfo);

        // send support data
        GameController.instance.showPanelWithName("darkDrop");
        var onSuceess = new Action(() => {
            // This panel is hidden before the confirmation panel is shown and the GUID is written
            // into its text.
            GetComponent<ErrorPanelHider>().hidePanel();
            GameController.instance.showPanelWithName("SupportDataSentPanel", 0.1f);
            var panel = GameController.instance.interfacePanels.panelWithName("SupportDataSentPanel");
            var sentPanel = panel.GetComponent<SupportDataSentPanel>();
            sentPanel.guidText.text = newGUID.ToString();
        });
        var onFail = new Action(() => {
            GameController.instance.showPanelWithName("SupportDataErrorPanel", 0.1f);
        });
        
        StartCoroutine(SubmitData(payload, onSuceess, onFail));

    }


    IEnumerator SubmitData(string payload, Action onSuccess, Action onFail)
    {
        UnityWebRequest www = new UnityWebRequest();
        // The body is the raw JSON bytes sent with a JSON content type; the buffer handler keeps
        // the reply text for parsing.
        UploadHandler uploader = new UploadHandlerRaw(System.Text.Encoding.ASCII.GetBytes(payload));
        DownloadHandler downloader = new DownloadHandlerBuffer();
        uploader.contentType = "application/json";

        www.method = "POST";
        www.url = submitURL;
        www.uploadHandler = uploader;
        www.downloadHandler = downloader;

        MDebug.Log("[SendSupportDataPanel] Sending request: " + www.url);
        // Resumes when the request finishes or fails.
        yield return www.SendWebRequest();
        MDebug.Log("[SendSupportDataPanel] Completed request: " + www.url);

        if (www.isNetworkError || www.isHttpError)
        {
            MDebug.LogError("[SendSupportDataPanel] " + www.responseCode + " " + www.error + " isNetworkError: " + www.isNetworkError + " isHttpError: " + www.isHttpError);
            if (onFail != null)
            {
                onFail();                
            } else {
                MDebug.Log("[SendSupportDataPanel] SubmitData request failed but onFail callback was null");
            }
        } else {
            // {"Code":200,"requestId":"<guid>"}
            SupportDataResponse response = JsonUtility.FromJson<SupportDataResponse>(www.downloadHandler.text);
            
            if (response == null)
            {
                MDebug.LogError("[SendSupportDataPanel] Failed to parse response: " + www.downloadHandler.text);
                if (onFail != null)
                {
                    onFail();                
                } else {
                    MDebug.Log("[SendSupportDataPanel] SubmitData request failed but onFail callback was null");
                }
            }
            else if (response.Code == 200)
            {
                if (onSuccess != null)
                {
                    onSuccess();                
                } else {
                    MDebug.Log("[SendSupportDataPanel] SubmitData request was successful but onSuccess callback was null");
                }
            } else {
                MDebug.LogError("[SendSupportDataPanel] Unsuccessful response code: " + www.downloadHandler.text);
                if (onFail != null)
                {
                    onFail();                
                } else {
                    MDebug.Log("[SendSupportDataPanel] SubmitData request failed but onFail callback was null");
                }
            }
        }

    }

}

/// <summary>
/// Shape of the service reply; Code is compared with 200, and requestId is parsed but not read
/// here.
/// </summary>
[Serializable]
public class SupportDataResponse
{
    public int Code;
    public string requestId;
}
