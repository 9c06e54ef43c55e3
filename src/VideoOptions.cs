/*
 * Video settings panel for resolution, antialiasing, fullscreen and vSync. The antialiasing index
 * and vSync live in PlayerPrefs through two static properties, and BootApplyVideoPrefs applies
 * them to QualitySettings on desktop players. panelWillMoveIn builds the resolution list and loads
 * current values into the widgets with inSetup set, so slider callbacks are ignored. Edits only
 * change pending state, and UpdateApplyButtonState enables Apply when anything differs from the
 * saved or baseline values. The active state of the turn-off buttons holds the pending fullscreen
 * and vSync values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoOptions : MonoBehaviour
{
    public const string ANTIALIASING_PREFS_KEY = "Antialiasing";
    public const string VSYNC_PREFS_KEY = "vSync";
    
    public Text resolutionText;
    public Text antialiasingText;
    public Text fullscreenText;
    public Text vSyncText;
        
    public Button fullscreenTurnOnButton;
    public Button fullscreenTurnOffButton;
    public Button vSyncTurnOnButton;
    public Button vSyncTurnOffButton;
    public Button applyButton;

    public Slider resSlider;
    public Slider antialiasingSlider;

    int currResIndex;

    int newAntialiasingIndex;

    /// <summary>
    /// Sample counts for QualitySettings.antiAliasing; the preference stores an index into this
    /// array, 0 to 3.
    /// </summary>
    static int[] antialiasingValues = new int[] { 0, 2, 4, 8 };

    List<Resolution> resolutions = new List<Resolution>();

    /// <summary>
    /// Baselines for resolution and fullscreen, taken in panelWillMoveIn and moved by Apply;
    /// differences from them enable Apply.
    /// </summary>
    int initialResSetting;
    bool inSetup;
    bool initialFullscreenSetting;

    public static int savedAntialiasingIndex
    {
        get
        {
            // On the first read, the index matching the current quality setting is saved; if none
            // matches, the getter falls through to the default index 3 (8 samples) without saving
            // it.
            if (!PlayerPrefs.HasKey(ANTIALIASING_PREFS_KEY))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (antialiasingValues[i] == QualitySettings.antiAliasing)
                    {
                        PlayerPrefs.SetInt(ANTIALIASING_PREFS_KEY, i);
                        return i;
                    }
                }
            }
            return PlayerPrefs.GetInt(ANTIALIASING_PREFS_KEY, 3);
        }

        set
        {
            // Clamped so it always indexes antialiasingValues; a value of 7 is stored as 3.
            PlayerPrefs.SetInt(ANTIALIASING_PREFS_KEY, Mathf.Clamp(value, 0, 3));
        }
    }

    public static bool savedVSyncSetting
    {
        get
        {
            // With nothing saved, vSync reads as on when vSyncCount is nonzero: a count of 2
            // clamps to 1 and gives true.
            return PlayerPrefs.GetInt(VSYNC_PREFS_KEY, Mathf.Clamp(QualitySettings.vSyncCount, 0, 1)) == 1;
        }

        set
        {
            PlayerPrefs.SetInt(VSYNC_PREFS_KEY, value ? 1 : 0);
        }
    }

    public static void BootApplyVideoPrefs()
    {
        // Only these three standalone players get the saved settings at boot; other platforms keep
        // their quality defaults.
        var machines = new RuntimePlatform[] { RuntimePlatform.OSXPlayer, RuntimePlatform.WindowsPlayer, RuntimePlatform.LinuxPlayer };
        for (int i = 0; i < machines.Length; ++i )
        {
            if (Application.platform == machines[i])
            {
                QualitySettings.antiAliasing = antialiasingValues[savedAntialiasingIndex];
                QualitySettings.vSyncCount = savedVSyncSetting ? 1 : 0;
                break;
            }
        }
    }

    void panelWillMoveIn()
    {
        inSetup = true;

        Resolution[] allResolutions = Screen.resolutions;
        currResIndex = 0;
        Resolution systemRes = Screen.currentResolution;
        float aspectRatio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;

        resolutions.Clear();

        for (int i = 0; i < allResolutions.Length; i++) 
        {
            float x = allResolutions[i].width;
            float y = allResolutions[i].height;
            var add_low_res = Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;

            // Keeps modes taller than 600 pixels, no larger than the monitor's current mode, and
            // within 0.05 of its aspect; on 1920 by 1080 (1.778), 1280 by 720 passes and 1280 by
            // 1024 (1.25) does not.
            if (y > 600 &&
                x <= systemRes.width && y <= systemRes.height && Mathf.Abs((x / y) - (aspectRatio)) < 0.05f)
                resolutions.Add(allResolutions[i]);
        }

        currResIndex = 0;
        // Stops at the first listed mode whose width or height equals the window's; if none does,
        // the index ends at Count and UpdateResDisplay clamps it to the last entry.
        while (currResIndex < resolutions.Count && (resolutions[currResIndex].width != Screen.width && resolutions[currResIndex].height != Screen.height))
        {
            currResIndex++;
        }

        if (resSlider)
        {
            resSlider.minValue = 0;
            resSlider.maxValue = (resolutions.Count - 1);
            resSlider.value = currResIndex;
        }

        UpdateResDisplay();

        // Runs while inSetup is true, so it only updates the buttons and text.
        SetFullscreen(Screen.fullScreen);
        initialFullscreenSetting = Screen.fullScreen;

        initialResSetting = currResIndex;

        if(antialiasingSlider)
        {
            antialiasingSlider.value = savedAntialiasingIndex;
        }
        newAntialiasingIndex = savedAntialiasingIndex;
        UpdateAntialiasingDisplay();

        SetVsync(savedVSyncSetting);

        // Recomputed here because the earlier calls from the display updates ran before the
        // baselines were set.
        UpdateApplyButtonState();

        // From here on, slider and toggle callbacks take effect.
        inSetup = false;

        MDebug.Log("Resolutions count: " + resolutions.Count);
    }

    public void ChangeResolution(bool next)
    {
    }

    public void SetResolution(float index)
    {
        if (inSetup)
        {
            return;
        }

        // Slider values are floats; 2.6 rounds to index 3.
        currResIndex = Mathf.RoundToInt(index);
        UpdateResDisplay();
    }

    void UpdateResDisplay()
    {
        if (resolutions.Count == 0)
        {
            MDebug.Log("[VIDEO OPTIONS] No resolutions found :( Can't update resolution setting");
            return;
        }

        // The clamp keeps both slider values and the search result above inside the list.
        currResIndex = Mathf.Clamp(currResIndex, 0, resolutions.Count - 1);

        resolutionText.text = "Resolution is " + resolutions[currResIndex].width + "*" + resolutions[currResIndex].height;
        UpdateApplyButtonState();
    }

    public void SetFullscreen(bool fullScreen)
    {
        // The off button is shown while fullscreen is on, so its activeSelf is the pending
        // fullscreen value read by UpdateApplyButtonState and Apply.
        fullscreenTurnOffButton.gameObject.SetActive(fullScreen);
        fullscreenTurnOnButton.gameObject.SetActive(!fullScreen);

        fullscreenText.text = "Fullscreen is " + (fullScreen ? "on" : "off");

        if (!inSetup)
        {
            UpdateApplyButtonState();
        }
    }

    public void ChangeAntialiasing(bool next)
    {
    }

    public void SetAntialiasing(float index)
    {
        if (inSetup)
        {
            return;
        }

        newAntialiasingIndex = Mathf.RoundToInt(index);
        UpdateAntialiasingDisplay();
    }

    void UpdateAntialiasingDisplay()
    {
        // Index 2 gives 4 and "Antialiasing is 4x"; index 0 shows "Off".
        int value = antialiasingValues[newAntialiasingIndex];
        antialiasingText.text = "Antialiasing is " + (value == 0 ? "Off" : value + "x");
        UpdateApplyButtonState();
    }

    public void SetVsync(bool vSync)
    {
        vSyncTurnOffButton.gameObject.SetActive(vSync);
        vSyncTurnOnButton.gameObject.SetActive(!vSync);

        vSyncText.text = "vSync is " + (vSync ? "on" : "off");

        if (!inSetup)
        {
            UpdateApplyButtonState();
        }
    }

    void UpdateApplyButtonState()
    {
        var applyInteractable = false;
        // Each check compares a pending value with its saved or baseline value; any difference
        // enables Apply.
        applyInteractable |= savedAntialiasingIndex != newAntialiasingIndex;
        applyInteractable |= savedVSyncSetting != vSyncTurnOffButton.gameObject.activeSelf;
        applyInteractable |= currResIndex != initialResSetting;
        applyInteractable |= fullscreenTurnOffButton.gameObject.activeSelf != initialFullscreenSetting;
        applyButton.interactable = applyInteractable;
    }

    public void Apply()
    {
        MDebug.Log("New res index: " + currResIndex + "; resolutions length: " + resolutions.Count);
        Screen.SetResolution(resolutions[currResIndex].width, resolutions[currResIndex].height, fullscreenTurnOffButton.gameObject.activeSelf);
        QualitySettings.antiAliasing = antialiasingValues[newAntialiasingIndex];
        // Saved after being applied, so the pending and saved index match and no longer enable
        // Apply.
        savedAntialiasingIndex = newAntialiasingIndex;

        QualitySettings.vSyncCount = vSyncTurnOffButton.gameObject.activeSelf ? 1 : 0;
        savedVSyncSetting = vSyncTurnOffButton.gameObject.activeSelf;

        // The baselines move to the applied values, so the final call disables Apply again.
        initialFullscreenSetting = fullscreenTurnOffButton.gameObject.activeSelf;
        initialResSetting = currResIndex;

        NotificationServer.instance.postNotification("CameraPositionWasChanged");

        UpdateApplyButtonState();
    }

    public bool CheckForUnappliedOptions()
    {
        // If the video settings menu is visible and there are unapplied changes,
        // then show a modal warning and return true.

        if (!GameController.instance.interfacePanels.panelIsShowing("VideoOptions"))
        {
            return false;
        }

        // An interactable Apply button is the signal for pending changes, so this relies on
        // UpdateApplyButtonState having run after the last edit.
        if (!applyButton.interactable)
        {
            return false;
        }

        GameController.instance.showPanelWithName("UnappliedVideoOptionsPanel", 0.1f);
        return true;
    }
}
