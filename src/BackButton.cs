/*
 * Lets a controller cancel press click a UI back button, and tracks whether the button's panel is
 * showing. The panel is found lazily by walking up from this transform to the first PanelMover.
 * panelWillMoveIn and panelWillMoveOut set buttonAvailable, which BackButtonHandler reads. The
 * static lastBackNavFrame records the frame in which a back action fired, so only one back action
 * happens per frame.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
    /// <summary>
    /// Shared by every BackButton and by BackButtonHandler to allow one back action per frame.
    /// </summary>
    public static int lastBackNavFrame;

    public bool dontOverrideNav = false;
    bool lookedForPanel = false;
    PanelMover _panel;
    public PanelMover panel
    {
        get
        {
            if(!lookedForPanel)
            {
                // The search runs only once, so a missing panel is warned about once and the null
                // result stays cached.
                lookedForPanel = true;
                Transform t = transform;
                while(_panel == null && t != null)
                {
                    _panel = t.GetComponent<PanelMover>();
                    t = t.parent;
                }
                if(_panel == null)
                {
                    MDebug.LogWarning("Back button has no panel!!", this);
                }
            }
            return _panel;
        }
    }

    UnityEngine.UI.Button _button;
    public UnityEngine.UI.Button button
    {
        get
        {
            return _button = _button ?? GetComponentInChildren<UnityEngine.UI.Button>();
        }
    }

    string _panelName = null;
    public string panelName
    {
        get
        {
            if(_panelName == null)
            {
                // Cached after the first read; "NO PANEL" when no PanelMover was found.
                _panelName = panel ? panel.name : "NO PANEL";
            }
            return _panelName;
        }
    }

    internal bool buttonAvailable;
    
    bool initialized;
    void Awake()
    {
        if(initialized)
        {
            return;
        }

        initialized = true;
    }



    void Update()
    {
        // Another back button already acted this frame.
        if(lastBackNavFrame == Time.frameCount)
        {
            return;
        }
        if(button.interactable && SingletonMono<ControllerSupportManager>.instance.PlayerActions.UICancel.WasPressed)
        {
            // Gives way when the current navigation forbids going back, or when it names a
            // different, active internal back button, so only that one responds.
            if(PanelUINavigation.current && (!PanelUINavigation.current.canNavigateBack || (PanelUINavigation.current.internalBackButton && 
                PanelUINavigation.current.internalBackButton.gameObject.activeInHierarchy && 
                PanelUINavigation.current.internalBackButton != this)))
            {
                return;
            }

            MDebug.Log("Back button invoked by controller. Panel nav: " + (PanelUINavigation.current ? PanelUINavigation.current.name : "none"));
            button.onClick.Invoke();
            // Stamped after the click, so other back buttons updating later in this frame skip.
            lastBackNavFrame = Time.frameCount;
        }
    }

    void panelWillMoveIn()
    {
        buttonAvailable = true;

        // Refreshes navigation one frame later, after this frame's panel changes have been
        // applied.
        AnimationHelper.playOnNextFrame(this, delegate {
            if(PanelUINavigation.current)
            {
                PanelUINavigation.current.refreshNavigation();
            }
        });
    }

    void panelWillMoveOut()
    {
        buttonAvailable = false;
    }
    
}
