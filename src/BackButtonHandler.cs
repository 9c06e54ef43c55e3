/*
 * Handles the controller Menu action each frame. In game mode it toggles pause. Otherwise it tries
 * the topmost available BackButton, and if none acts, it quits the application while the fitout
 * panel is showing. Each step returns as soon as one handles the press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class BackButtonHandler : MonoBehaviour
{
    PanelHelper panels;

    MenuController menus;

    void Update ()
    {
        // had to move this declaration in since this object persists
        // across scene loads...
        if(panels == null)
        {
            panels = GetComponent<PanelHelper>();
        }

        if(SingletonMono<ControllerSupportManager>.instance.PlayerActions.Menu.WasPressed)
        {
            if(GameController.instance.isInGameMode())
            {
                if(GameController.instance.gameIsPaused)
                {
                    GameController.instance.menuController.unpauseGame();
                }else
                {
                    GameController.instance.menuController.pauseGame();
                }
                return;
            }
            if(backButtonInUI())
            {
                return;
            }
            if(backFromFitout())
            {
                return;
            }           

        }

    }

    public bool backButtonInUI()
    {
        // A back button already acted this frame, so this reports not handled and the press moves
        // on to backFromFitout.
        if(BackButton.lastBackNavFrame == Time.frameCount)
        {
            return false;
        }
        
        BackButton[] backButtons = GameController.instance.menuController.GetComponentsInChildren<BackButton>();
        
        if(backButtons.Length == 0)
            return false;

        for(int i = backButtons.Length -1; i >=0; i--)
        {
            MDebug.Log("Checking button: " + backButtons[i].GetComponentInParent<PanelMover>());
            // On non-mobile platforms with a PanelUINavigation present, the loop returns false on
            // its first pass, leaving back handling to BackButton.Update.
            if(!Application.isMobilePlatform && PanelUINavigation.current)
            {
                MDebug.Log("PanelUINavigation present; ignoring escape key back functionality");
                return false;
            }
            // Submits the topmost button (last in hierarchy order) whose panel is moving in or in.
            if(backButtons[i].buttonAvailable)
            {
                // Sends a submit event through the EventSystem instead of calling onClick
                // directly.
                ExecuteEvents.Execute(backButtons[i].gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
                return true;
            }
        }

        return false;
    }

    public bool backFromFitout()
    {
        
        // Only applies while the panel named "FitoutMiddleButtons" is showing.
        if(!panels.panelIsShowing("FitoutMiddleButtons"))
        {
            return false;
        }
        MDebug.Log("FITOUT! EXIT");

        // Application.Quit has no effect in the Unity Editor.
        Application.Quit();

        return true;
    }
}
