/*
 * Shows and rebinds the keyboard keys for the four fly directions and for fire. When its panel
 * moves in, it reads the current bindings from the controller manager's action set. Each public
 * Rebind method puts its row into a waiting state, with a highlight and a blinking "??"
 * placeholder, and suppresses back navigation. The wait lasts until the rebind callback reports a
 * new key or a cancel. ReleaseWait then restores the row and re-enables back navigation one frame
 * later.
 */
using System.Collections;
using Ellavex;
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class KeyboardControlsPanel : MonoBehaviour
{
	public PanelUINavigation panelNav;
	public Text upKey;
	public Text downKey;
	public Text leftKey;
	public Text rightKey;
	public Text fireKey;
	public GameObject upHighlight;
	public GameObject downHighlight;
	public GameObject leftHighlight;
	public GameObject rightHighlight;
	public GameObject fireHighlight;
	public float blinkInterval;

	/// <summary>
	/// Filled in panelWillMoveIn; the Rebind methods read their actions from it.
	/// </summary>
	private ControllerSupportManager.InputModuleActions actions;

	private void panelWillMoveIn()
	{
		actions = SingletonMono<ControllerSupportManager>.instance.PlayerActions;
		upKey.text = KeyToString(actions.currentKeys[actions.FlyUp]);
		downKey.text = KeyToString(actions.currentKeys[actions.FlyDown]);
		leftKey.text = KeyToString(actions.currentKeys[actions.FlyLeft]);
		rightKey.text = KeyToString(actions.currentKeys[actions.FlyRight]);
		fireKey.text = KeyToString(actions.currentKeys[actions.Fire]);

	}
	private void panelWillMoveOut()
	{
		StopAllCoroutines();
	}
	private void Rebind(PlayerAction action, Text keyText, GameObject highlight)
	{
		MDebug.Log("[KEYBOARD CONTROLS] Rebinding " + action.Name);
		keyText.text = "??";
		highlight.SetActive(true);
		if(panelNav)
			panelNav.suppressBackNavigation = true;
		StartCoroutine(Blink(keyText.gameObject));
		// On success the row shows the chosen key; on the second callback it shows the action's
		// current key again.
		SingletonMono<ControllerSupportManager>.instance.PlayerActions.RebindKey(action, 
			(key)=>{ ReleaseWait(highlight, keyText, key); },
			()=>{ ReleaseWait(highlight, keyText, actions.currentKeys[action]); });
	}
	private System.Collections.IEnumerator Blink(GameObject blinkObject)
	{
		while(true)
		{
			yield return new WaitForSeconds(blinkInterval); 
			blinkObject.SetActive(false);  
			yield return new WaitForSeconds(blinkInterval); 
			blinkObject.SetActive(true);
		} 
	}
	private void ReleaseWait(GameObject highlight, Text keyText, Key key)
	{
		MDebug.Log("[KEYBOARD CONTROLS] Release wait on: " + keyText.name + "; set key: " + key);
		// Stops every coroutine on this component, which ends the blink started in Rebind.
		StopAllCoroutines();
		keyText.text = KeyToString(key);
		keyText.gameObject.SetActive(true);
		highlight.SetActive(false);
		// Deferred by a frame, so back navigation stays suppressed for the rest of the frame in
		// which the wait ended.
		if(panelNav)
			AnimationHelper.playOnNextFrame(this, () => {
				panelNav.suppressBackNavigation = false;
			});
	}
	/// <summary>
	/// The four arrow keys get readable names; every other key shows its enum name.
	/// </summary>
	private string KeyToString(Key key)
	{
		switch(key)
		{
			case Key.UpArrow:
				return "Up arrow";
			case Key.DownArrow:
				return "Down arrow";
			case Key.LeftArrow:
				return "Left arrow";
			case Key.RightArrow:
				return "Right arrow";
			default:
				return key.ToString();
		}
	}

	public void RebindUp()
	{
		Rebind(actions.FlyUp, upKey, upHighlight);
	}
	public void RebindDown()
	{
		Rebind(actions.FlyDown, downKey, downHighlight);
	}
	public void RebindLeft()
	{
		Rebind(actions.FlyLeft, leftKey, leftHighlight);
	}
	public void RebindRight()
	{
		Rebind(actions.FlyRight, rightKey, rightHighlight);
	}
	public void RebindFire()
	{
		Rebind(actions.Fire, fireKey, fireHighlight);
	}
}
