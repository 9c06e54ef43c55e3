/*
 * Makes a single selectable act as a previous/next switch for controller input. While it is the
 * EventSystem's selected object and the navigation direction changed this frame, a direction press
 * invokes the prev or next button's onClick, as long as that button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#pragma warning disable 1591

public class ListSwitch : Selectable
{
    public bool verticalAxis;
    public Button prev;
    public Button next;

    private ControllerSupportManager controllers;
    
    public void Update()
    {
        if (!EventSystem.current)
        {
            return;
        }
        if (EventSystem.current.currentSelectedGameObject != gameObject)
        {
            return;
        }
        if (!ControllerSupportManager.instance.navDirectionChanged)
        {
            return;
        }

        // The manager is fetched once and reused on later frames.
        if (!controllers)
        {
            controllers = ControllerSupportManager.instance;
        }

        // On the vertical axis down means prev and up means next; otherwise left means prev and
        // right means next.
        if (verticalAxis)
        {
            if (prev.interactable && controllers.currentNavDirection == MoveDirection.Down)
            {
                prev.onClick.Invoke();
            }
            if (next.interactable && controllers.currentNavDirection == MoveDirection.Up)
            {
                next.onClick.Invoke();
            }
        }
        else
        {
            if (prev.interactable && controllers.currentNavDirection == MoveDirection.Left)
            {
                prev.onClick.Invoke();
            }
            if (next.interactable && controllers.currentNavDirection == MoveDirection.Right)
            {
                next.onClick.Invoke();
            }
        }
    }
}
