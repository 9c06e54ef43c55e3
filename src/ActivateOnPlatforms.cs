/*
 * Toggles its GameObject from Application.platform, reading one Player flag per runtime platform.
 * It runs on Awake and again each time panelWillMoveIn arrives, optionally one frame later, and
 * sends cancelMoveIn to its own components whenever the object ends up inactive.
 */
using UnityEngine;

public class ActivateOnPlatforms : MonoBehaviour
{
    public bool macOSPlayer;
    public bool macOSEditor;
    public bool windowsPlayer;
    public bool windowsEditor;
    public bool iosPlayer;
    public bool iosEditor;
    public bool androidPlayer;
    public bool androidEditor;
    public bool webPlayer;
    public bool webEditor;

    public bool waitOneFrame = false;

    void Awake()
    {
        Check();
    }

    void panelWillMoveIn()
    {
        Check();
    }

    void Check()
    {
        // Coroutines cannot run on an inactive object, so GameController.instance hosts the
        // delayed call instead.
        MonoBehaviour loopingMonoBehaviour = gameObject.activeInHierarchy ? (MonoBehaviour)this : GameController.instance;
        if(waitOneFrame)
        {
            AnimationHelper.playOnNextFrame(loopingMonoBehaviour, Activate);
        }
        else
        {
            Activate();
        }
    }


    void Activate()
    {
        // Platforms with no case, including the Editor platforms, leave the active state
        // unchanged.
        switch(Application.platform)
        {
            case RuntimePlatform.OSXPlayer:
            {
                gameObject.SetActive(macOSPlayer);
                break;
            }
            case RuntimePlatform.WindowsPlayer:
            {
                gameObject.SetActive(windowsPlayer);
                break;
            }
            case RuntimePlatform.IPhonePlayer:
            {
                gameObject.SetActive(iosPlayer);
                break;
            }
            case RuntimePlatform.Android:
            {
                gameObject.SetActive(androidPlayer);
                break;
            }
            case RuntimePlatform.WebGLPlayer:
            {
                gameObject.SetActive(webPlayer);
                break;
            }
        }
        // Checks activeSelf rather than a flag, so an unmatched platform still sends cancelMoveIn
        // if the object was already inactive.
        if(!gameObject.activeSelf)
        {
            SendMessage("cancelMoveIn",SendMessageOptions.DontRequireReceiver);
        }
    }
}
