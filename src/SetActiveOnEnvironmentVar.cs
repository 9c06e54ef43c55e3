/*
 * When its panel moves in, shows or hides this object according to an environment value, either a
 * bool or a case-insensitive string match, optionally inverted.
 */
using UnityEngine;

public class SetActiveOnEnvironmentVar : MonoBehaviour
{
   
    public string key;
    public string value;
    public bool valueIsBool;
    public bool activeWhenFalse;

    void panelWillMoveIn()
    {
        bool active = false;
        if (valueIsBool)
        {
            active = EnvironmentController.boolForKey(key);
        } else {
            active = EnvironmentController.stringForKey(key).ToLower() == value.ToLower();
        }
        gameObject.SetActive(active != activeWhenFalse);
    }
}
