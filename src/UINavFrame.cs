/*
 * Draws a highlight frame over the UI element that controller or keyboard navigation has selected,
 * on the PC build only; on other builds it deactivates itself. bootstrap caches the child images
 * and subscribes to panel-change notifications and input-type changes, and each of these calls
 * updateVisibility. LateUpdate also calls updateVisibility every frame while the last input was
 * not mouse or touch. updateVisibility moves and resizes the frame onto a new selection, then
 * shows or hides all child images together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
public class UINavFrame : SingletonMono<UINavFrame>
{

    private Image[] images;
    private GameObject lastSelected = null;
    private RectTransform rtf;
    private bool imagesWereVisible;

	public void bootstrap()
	{
        if (!EnvironmentController.isPCversion())
        {
            gameObject.SetActive(false);
            return;
        }

        images = GetComponentsInChildren<Image>(true);
        rtf = transform as RectTransform;
        // The panel-changed handler waits one frame before updating, so it reads the selection as
        // it stands on that frame; the move-in handler updates at once and forces a reposition.
        NotificationServer.instance.addObserver(gameObject, "currentUIPanelWasChanged", () => { AnimationHelper.playOnNextFrame(this, () => { updateVisibility(); }); });
        NotificationServer.instance.addObserver(gameObject, "currentUIPanelDidMoveIn", () => { updateVisibility(forceReposition: true); });
        // The event passes the new input type in directly, so visibility follows it without
        // waiting for LastInputType.
        SingletonMono<ControllerSupportManager>.instance.InputTypeChanged += (ControllerSupportManager.InputType type) => { updateVisibility(false, type); };
    }

    void updateVisibility(bool forceReposition = false, ControllerSupportManager.InputType? inputType = null)
    {
        if(!inputType.HasValue)
            inputType = SingletonMono<ControllerSupportManager>.instance.LastInputType;

        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            RectTransform selectedRTF = selected.transform as RectTransform;
            // A selection with no RectTransform, or one outside the current panel's selectables,
            // counts as no selection, which hides the frame below.
            if (!selectedRTF || !PanelUINavigation.current || !PanelUINavigation.current.selectables.Contains(selected.GetComponent<Selectable>()))
            {
                selected = null;
            }
            else if(selected != this.lastSelected || forceReposition)
            {
                // The frame takes the element's size and moves from the element's pivot back by
                // pivot times size; for a 200 by 80 element with pivot (0.5, 0.5) that shift is
                // (100, 40).
                transform.position = selected.transform.position;
                rtf.sizeDelta = selectedRTF.rect.size;
                transform.localPosition -=  Vector3.Scale(selectedRTF.pivot, rtf.sizeDelta);
                PanelUINavigation.current.SetButtonGuide();
            }
        }

        // The frame shows only for non-mouse input with a valid selection that is neither vending
        // navigation target; images are touched only when this state flips.
        bool shouldBeVisible = inputType != null && inputType != ControllerSupportManager.InputType.MouseOrTouch;
        shouldBeVisible = shouldBeVisible && selected && !VendingButtonController.carouselNavSelected && !VendingButtonController.terrainNavSelected;
        if(shouldBeVisible != imagesWereVisible)
        {
            for (int i = 0; i < images.Length; i++)
            {
                images[i].enabled = shouldBeVisible;
                imagesWereVisible = shouldBeVisible;
            }
        }
        // lastSelected stores null for a rejected selection, so a later valid selection of the
        // same object is repositioned.
        lastSelected = selected;
    }

    void LateUpdate()
    {
        if(SingletonMono<ControllerSupportManager>.instance.LastInputType != ControllerSupportManager.InputType.MouseOrTouch)
        {
            updateVisibility();
        }
    }
}
