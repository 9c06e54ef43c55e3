/*
 * On panel move-in in PAX mode, deactivates nonSelfTarget, or this object when none is assigned;
 * outside PAX mode it changes nothing.
 */
using UnityEngine;

public class DisableInPaxMode : MonoBehaviour
{
    public GameObject nonSelfTarget;

    public void panelWillMoveIn()
    {
        if (ConfigurationController.PaxMode)
        {
            var target = nonSelfTarget;
            if (!target)
                target = gameObject;
            MDebug.LogPink("Disabling " + target.name + " for PAX mode", this);
            target.SetActive(false);
        }
    }
}
