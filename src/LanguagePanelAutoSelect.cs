/*
 * Supplies, as the default selection, the Selectable on the child language trigger that matches
 * the current language, or null if none match. Triggers, inactive ones included, are collected
 * once on first access.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagePanelAutoSelect : MonoBehaviour, IVariableDefaultSelectable
{
    private ChangeLanguageTrigger[] triggers;
    private bool initialised = false;
    public Selectable defaultSelectable
    {
        get
        {
            if (!initialised)
            {
                initialised = true;
                triggers = this.GetComponentsInChildren<ChangeLanguageTrigger>(true);
            }
            for (int i=0; i< triggers.Length; i++)
            {
                if (triggers[i].language == LocalizationController.instance.currentLanguage)
                {
                    return triggers[i].GetComponent<Selectable>();
                }
            }
            return null;
        }
    }
}
