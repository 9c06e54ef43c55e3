/*
 * On the PC version, makes Escape click this button, but only while the current navigation panel
 * lists the button among its selectables and does not suppress back navigation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitButton : MonoBehaviour
{
    Button button;

    private void Update()
    {
        if (!button)
            button = GetComponent<Button>();
        if (EnvironmentController.isPCversion() && Input.GetKeyDown(KeyCode.Escape) && PanelUINavigation.current &&
            PanelUINavigation.current.selectables.Contains(button) && !PanelUINavigation.current.suppressBackNavigation)
        {
            button.onClick.Invoke();
        }
    }
}
