/*
 * In PaxMode, links the listed buttons into explicit left-right navigation and keeps one of them
 * selected while the panel is showing. panelWillMoveIn wires the neighbours, activates each
 * button's parent and selects the default. Update then reselects the last selected button whenever
 * selection leaves the set, and clears and reselects it periodically. panelWillMoveOut and
 * StartGame stop this enforcement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SetButtonNavigationInPaxMode : MonoBehaviour
{
    public Button[] buttons;
    public float resetHighlightInterval;
    public int defaultSelectedIndex;

    bool enforceSelection;
    float lastResetTime;
    Button lastSelected;

    void panelWillMoveIn()
    {
        if(ConfigurationController.PaxMode)
        {
            for(int i = 0; i < buttons.Length; i++)
            {
                var n = buttons[i].navigation;
                n.mode = Navigation.Mode.Explicit;
                if(i > 0)
                {
                    n.selectOnLeft = buttons[i-1];
                }
                if(i < buttons.Length - 1)
                {
                    n.selectOnRight = buttons[i+1];
                }
                // Navigation is a struct, so the edited copy must be assigned back to take effect.
                buttons[i].navigation = n;
                buttons[i].transform.parent.gameObject.SetActive(true);
            }
            buttons[defaultSelectedIndex].Select();
        }
        enforceSelection = true;
    }

    void panelWillMoveOut()
    {
        enforceSelection = false;
    }
        
    void Update()
    {
        if(enforceSelection && ConfigurationController.PaxMode)
        {
            Button selected = null;
            // Before anything has been selected, the default button is the fallback.
            if(! lastSelected)
            {
                lastSelected = buttons[defaultSelectedIndex];
            }
            for(int i = 0; i < buttons.Length; i ++)
            {
                if (buttons[i].gameObject == EventSystem.current.currentSelectedGameObject)
                {
                    selected = buttons[i];
                }
            }
            // A selection outside these buttons, or no selection, is pulled back to the last
            // selected one.
            if(! selected)
            {

                selected = lastSelected;
                selected.Select();
            }
            if(selected)
            {
                lastSelected = selected;
                if(Time.time - lastResetTime > resetHighlightInterval)
                {
                    lastResetTime = Time.time;
                    // Clearing and then reselecting every resetHighlightInterval seconds
                    // re-triggers the highlight.
                    EventSystem.current.SetSelectedGameObject(null);
                    selected.Select();
                }
            }
        }
    }

    public void StartGame()
    {
        enforceSelection = false;
        EventSystem.current.SetSelectedGameObject(null);
        NotificationServer.instance.postNotification("firstPlayerInputNotification");
    }

}
