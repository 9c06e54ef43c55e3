/*
 * Runs the share flow. It shows the darkdrop overlay, builds a share message and image, and hands
 * them to a platform-specific routine; when sharing ends, it restores whichever panels were
 * showing. The Diffusion completed and cancelled events, and the app resuming after the native
 * share sheet, all lead to FinishSharing. sharingPanelIsShowing marks a share in progress, so the
 * resume handler acts only after one. On Android the image is saved as a JPEG in persistent
 * storage and sent through a chooser intent; on macOS the share is only logged after a
 * three-second wait.
 */
using System;
using Kino;
using UnityEngine;

public class ShareController : MonoBehaviour {

    public Diffusion diffusionManager;
    /// <summary>
    /// True from the start of a share until one of the finishing paths runs.
    /// </summary>
    private bool sharingPanelIsShowing = false;
    public bool shareFromHighScore = true;

    /// <summary>
    /// Logged on macOS; on Android it is replaced from the environment, or blanked when the URL is
    /// excluded.
    /// </summary>
    private string DefaultShareURL = "http://game.example";
    public bool RecordScreen {
        get; set;
    }

    // Use this for initialization
    public void bootstrap ()
    {
        diffusionManager.StartDiffusion();
        // bootstrap must run before sharing so these events reach FinishSharing; OnDestroy removes
        // the same handlers.
        diffusionManager.onCompleted += OnCompleted;
        diffusionManager.onCancelled += OnCancelled;
    }

    void OnDestroy()
    {
        diffusionManager.onCompleted -= OnCompleted;
        diffusionManager.onCancelled -= OnCancelled;
    }

    void OnApplicationPause(bool pauseStatus) {
        // we only want to show the native elements after the native sharing process is done
        // this method runs when coming back from the native sharing process
        if(sharingPanelIsShowing && !pauseStatus){
            // The flag is cleared first so a later resume does not finish the share again.
            sharingPanelIsShowing = false;
            StartCoroutine(FinishSharing(false));
            diffusionManager.Close();
        }
    }

    private void OnCompleted(DiffusionPlatform platform)
    {
        sharingPanelIsShowing = false;
        StartCoroutine(FinishSharing(false));
    }

    private void OnCancelled()
    {
        sharingPanelIsShowing = false;
        StartCoroutine(FinishSharing(false));
    }

    public void shareThisImage(SharePolariod polaroid) {
        StartCoroutine(DoScreenshot(polaroid));
    }

    public void shareThisMessageWithImage(string shareMessage, Texture2D shareImage)
    {
        StartCoroutine(DoShareMessage(shareMessage, shareImage));
    }

    System.Collections.IEnumerator DoScreenshot(SharePolariod polaroid)
    {
        // turn off all the ui and other stuff
        sharingPanelIsShowing = true;
        GameController.instance.menuController.showPanelWithName("darkdrop", 0.0f);

        int score = EconomyController.playerScoreMax();
        int highscore = EconomyController.playerHighScore();
        // A score equal to the high score counts as a new top score, whose message uses only the
        // high score.
        bool isHighScore = (score >= highscore);

        string shareMessage;
        if (isHighScore){
            shareMessage = LocalizationController.stringForKey("SHARE_NEW_TOP");
            // The placeholders <1> and <2> in the localized text are replaced with the numbers.
            shareMessage = shareMessage.Replace("<1>", highscore.ToString());
        } else {
            shareMessage = LocalizationController.stringForKey("SHARE_SCORE");
            shareMessage = shareMessage.Replace("<1>", score.ToString());
            shareMessage = shareMessage.Replace("<2>", highscore.ToString());
        }

        RenderTexture rend = polaroid.GetShareTexture();
        Texture2D tex = new Texture2D(rend.width, rend.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, so it is set for the read and reset
        // afterwards; Apply uploads the copied pixels.
        RenderTexture.active = rend;
        tex.ReadPixels(new Rect(0, 0, rend.width, rend.height), 0, 0, false);
        tex.Apply();
        RenderTexture.active = null;

        // On macOS the message and URL are logged, and the standalone handler is called after a
        // three-second wait.
        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            MDebug.Log("Imitating how long it takes to share. NOT ACTUALLY SHARING");
            MDebug.Log(shareMessage);
            MDebug.Log(DefaultShareURL);
            yield return new WaitForSeconds(3.0f);
            standaloneScreenShot(shareMessage, tex);
        } 

        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            iPhoneScreenShot(shareMessage, tex);
        }

        if(Application.platform == RuntimePlatform.Android) {
            androidScreenShot(shareMessage, tex);
        }

        yield return null; // the return is here to make co-routine work ok, might be a better way to handle.

    }

    System.Collections.IEnumerator DoShareMessage(string shareMessage, Texture2D shareImage)
    {
        // turn off all the ui and other stuff
        sharingPanelIsShowing = true;
        GameController.instance.menuController.showPanelWithName("darkdrop", 0.0f);

        if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
            MDebug.Log("Imitating how long it takes to share. NOT ACTUALLY SHARING");
            MDebug.Log(shareMessage);
            MDebug.Log(DefaultShareURL);
            yield return new WaitForSeconds(3.0f);
            standaloneScreenShot(shareMessage, shareImage);
        }
        
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            // no URL for polaroid panel sharing
            iPhoneScreenShot(shareMessage, shareImage, true, true);
        }
        
        if(Application.platform == RuntimePlatform.Android) {
            // keepTex is true because the texture was passed in by the caller and must outlive the
            // share.
            androidScreenShot(shareMessage, shareImage, true, true);
        }
        
        yield return null; // the return is here to make co-routine work ok, might be a better way to handle.
        
    }
    
    private void iPhoneScreenShot(string message, Texture2D tex, bool excludeURL = false, bool keepTex = false)
    {
    }
    
    private void standaloneScreenShot(string message, Texture2D tex)
    {
    }
    
    private void androidScreenShot(string message, Texture2D tex, bool excludeURL = false, bool keepTex = false)
    {
        // Get any free space for sharing
        if (!EnvironmentController.FreeSpaceAvailable())
        {
            // Without free space, sharing ends at once with the no-space panel and no file is
            // written.
            StartCoroutine(FinishSharing(false, true));
            return;
        }

        // Saving the screen shot to the filesystem

        string SavedTexturename = "shooty-skies-screenshot.jpg";
        string pathToSavedImage = System.IO.Path.Combine(Application.persistentDataPath, SavedTexturename);

        // Any earlier screenshot is deleted so the new bytes replace it.
        if (System.IO.File.Exists(pathToSavedImage))
        {
            System.IO.File.Delete(pathToSavedImage);
        }

        // Encoded at quality 100 before the texture may be destroyed; only these bytes are needed
        // afterwards.
        byte[] pngShot = tex.EncodeToJPG(100);

        if (!keepTex)
        {
            Destroy(tex);
        }

        System.IO.File.WriteAllBytes(pathToSavedImage, pngShot);

        DefaultShareURL = EnvironmentController.stringForKey("DefaultShareURL");
        if (excludeURL)
        {
            DefaultShareURL = string.Empty;
        }

        // Open the Image in a Native Android View

        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (currentActivity == null)
            {
                Debug.LogError("[ShareController] androidScreenShot - Error: Unable to get the current activity");
                return;
            }

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            // The text extra always carries the message, followed by a space and the URL, which is
            // empty when excluded.
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message + " " + DefaultShareURL);

            AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", pathToSavedImage);
            bool fileExists = fileObject.Call<bool>("exists");
            // The image is attached as a content URI from a FileProvider whose authority is the
            // app identifier plus .fileprovider; a failure in that lookup lands in the catch
            // below.
            if (fileExists)
            {
                AndroidJavaClass fileProviderClass = new AndroidJavaClass("android.support.v4.content.FileProvider");
                AndroidJavaObject uriObject = fileProviderClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, Application.identifier + ".fileprovider", fileObject);

                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
                intentObject.Call<AndroidJavaObject>("addFlags",  1);
            }
            else //if we don't have the screenshot file, share without image
            {
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            }

            // A chooser, titled with the localized header, lets the user pick the target app.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, LocalizationController.stringForKey("SHARE_ANDROID_HEADER"));

            currentActivity.Call("startActivity", chooser);
        }
        catch (Exception e)
        {
            // Failures here are only logged.
            Debug.LogError("[ShareController] androidScreenShot - Error: " + e.Message);
        }
    }
    
    System.Collections.IEnumerator FinishSharing(bool showFailScreen, bool showNoSpaceScreen = false)
    {
        float delayTime = 0.5f;
        // wait a moment to avoid "flickers"
        yield return new WaitForSeconds(delayTime);

        // The panels to hide depend on where the share started: the death polaroid, the vote
        // popup, or otherwise the carousel share panel.
        if(GameController.instance.interfacePanels.panelIsShowing("DeathPolaroidBanner"))
        {
            GameController.instance.menuController.hidePanelWithName("darkdrop");
            GameController.instance.menuController.hideSharePolaroidPanel(shareFromHighScore);
        }
        else if(GameController.instance.interfacePanels.panelIsShowing("VoteYes"))
        {
            GameController.instance.menuController.backFromVoteYesPopup();
        }
        else
        {
            GameController.instance.menuController.hidePanelWithName("darkdrop");
            GameController.instance.menuController.hidePanelWithName("CarouselSharePanel");
        }

        // The no-space panel takes precedence over the generic failure panel.
        if (showNoSpaceScreen)
        {
            GameController.instance.menuController.showNoSpaceFailPanel();
        }
        else if(showFailScreen)
        {
            GameController.instance.menuController.showShareFailPanel();
        }
    }
}
