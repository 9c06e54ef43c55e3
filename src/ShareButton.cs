/*
 * Adds its Button to the shared PanelUINavigation list of share buttons once, when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareButton : MonoBehaviour {

    bool initialized;

    void Awake ()
    {
        if(initialized)
        {
            return;
        }
        initialized = true;
        PanelUINavigation.shareButtons.Add(GetComponent<Button>());
    }

}
