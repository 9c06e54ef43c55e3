/*
 * When full widescreen is on, a non-countdown pause panel moving in hides a frame image and its
 * own RawImage and shows a named backdrop panel. A countdown panel moving out, or forceReset,
 * hides the backdrop and restores the frame colour half a second later. Static fields share the
 * original frame colour and the pending restore coroutine across all instances.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WidescreenPausePanelController : MonoBehaviour
{
    public string widescreenBackdropPanelName;
    public Image frameToHide;
    public bool isCountdownPanel;
    
    private static Color oldFrameColor;
    private static bool init;
    private static Coroutine resetRoutine;

    void panelWillMoveIn()
    {
        if (!DebugSettings.fullWidescreenIsOn || isCountdownPanel) return;

        if (frameToHide)
        {
            if (!init)
            {
                // Captured once, before the first clear, so later calls never record Color.clear
                // as the colour to restore.
                init = true;
                oldFrameColor = frameToHide.color;
            }
            frameToHide.color = Color.clear;
        }

        // Cancels a pending restore so it cannot bring the frame back while this panel is showing.
        if (resetRoutine != null)
            GameController.instance.StopCoroutine(resetRoutine);
        resetRoutine = null;

        GetComponent<RawImage>().color = Color.clear;
        GameController.instance.showPanelWithName(widescreenBackdropPanelName, 0.0f);
    }

    void panelDidMoveOut()
    {
        // The selection is cleared on every move-out, before the widescreen check.
        EventSystem.current.SetSelectedGameObject(null);
        if(!(DebugSettings.fullWidescreenIsOn && isCountdownPanel)) return;
        
        resetRoutine = AnimationHelper.playAfterDelay(GameController.instance, 0.5f, () =>
        {
            if (frameToHide)
            {
                frameToHide.color = oldFrameColor;
            }
        });

        GameController.instance.hidePanelWithName(widescreenBackdropPanelName);
    }

    public void forceReset()
    {
        resetRoutine = AnimationHelper.playAfterDelay(GameController.instance, 0.5f, () =>
        {
            if (frameToHide)
            {
                frameToHide.color = oldFrameColor;
            }
        });

        GameController.instance.hidePanelWithName(widescreenBackdropPanelName);
    }
}
