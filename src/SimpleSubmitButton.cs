/*
 * Lets a controller submit action, or any left click if chosen, press this object's child button
 * while its panel is in view. The panel must also be the current one, with no modal dialog open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleSubmitButton : MonoBehaviour
{
	public bool submitOnAnyClick;

	bool canSubmit;

	Button _button;
	Button button
	{
		get
		{
			// Looks up the child Button on first use and keeps it.
			return _button = _button ?? GetComponentInChildren<Button>();
		}
	}

	public bool current
	{
		get
		{
			return buttonStack.Count > 0 ? buttonStack.First.Value : null;
		}
	}

	void panelWillMoveIn()
	{
		// The panel move events turn submitting on and off, so input is ignored while the panel is
		// not shown.
		canSubmit = true;
	}
	void panelWillMoveOut()
	{
		canSubmit = false;
	}

	void Update()
	{
		if (PanelUINavigation.current && PanelUINavigation.current.isModalDialog)
			return;
		
		var panel = GetComponentInParent<PanelUINavigation>();
		if (panel && PanelUINavigation.current && panel != PanelUINavigation.current)
			return;
		
		if (canSubmit && button.interactable) {
			if(SingletonMono<ControllerSupportManager>.instance.PlayerActions.UISubmit.WasPressed 
				|| (submitOnAnyClick && Input.GetMouseButtonDown(0))) {
				button.onClick.Invoke();
			}
		}
	}

	static LinkedList<SimpleSubmitButton> buttonStack = new LinkedList<SimpleSubmitButton>();
}
