/*
 * Options panel for choosing whether the fire button shoots the main gun or charges missiles, the
 * latter stored as ControllerSupportManager's fireIsReversed. Each move-in and each selection
 * reread that flag to set the localized header and description, lighting the chosen icon white and
 * the other black.
 */
using UnityEngine;
using UnityEngine.UI;
using Renronex;

public class FireModePanel : SingletonMono<FireModePanel>, IVariableDefaultSelectable
{
	public Selectable bulletsButton;
	public Selectable missilesButton;
	public Image bulletsIcon;
	public Image missilesIcon;
	public Text modeNameLabel;
	public Text description;
	
	public static bool isShowing { get; private set; }
	/// <summary>
	/// Controller navigation starts on the button for the mode currently in effect.
	/// </summary>
	public Selectable defaultSelectable { get {return SingletonMono<ControllerSupportManager>.instance.fireIsReversed ? missilesButton : bulletsButton; } }

	public void showFireModeOptions()
	{
		GameController.instance.menuController.showFireModes();
	}

	public void hideFireModeOptions()
	{
		GameController.instance.showOptionsMenu();
	}

	void panelWillMoveIn()
	{
		isShowing = true;
		SetDetails();
	}

	public void SelectNewMode(bool chargeMissiles)
	{
		// chargeMissiles true is stored as reversed fire.
		SingletonMono<ControllerSupportManager>.instance.SetFireButtonMode(chargeMissiles);
		SetDetails();
	}
	
	void SetDetails()
	{
		var chargeMissiles = SingletonMono<ControllerSupportManager>.instance.fireIsReversed;
		modeNameLabel.text = LocalizationController.stringForKey(chargeMissiles ? "MISSILES_HEADER" : "BULLETS_HEADER");
		description.text = LocalizationController.stringForKey(chargeMissiles ? "BUTTON_CHARGES_MISSILES_MENU_ITEM" : "BUTTON_FIRES_MAIN_GUN_MENU_ITEM");
		bulletsIcon.color = chargeMissiles ? Color.black : Color.white;
		missilesIcon.color = chargeMissiles ? Color.white : Color.black;
	}

	void panelWillMoveOut()
	{
		isShowing = false;
	}
}
