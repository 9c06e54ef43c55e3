/*
 * Shows the main-gun indicator and label when ControllerSupportManager's fireIsReversed is false,
 * and the charge-missiles pair when it is true. SetMode stores the new mode, then reruns the
 * move-in handler to refresh all four objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class FireButtonModeToggle : MonoBehaviour
{
	public GameObject theBanner;
	public GameObject mainGunIsOn;
	public GameObject mainGunIsOnText;
	public GameObject chargeMissilesIsOn;
	public GameObject chargeMissilesIsOnText;

	void panelWillMoveIn()
	{
		mainGunIsOn.SetActive(!SingletonMono<ControllerSupportManager>.instance.fireIsReversed);
		mainGunIsOnText.SetActive(!SingletonMono<ControllerSupportManager>.instance.fireIsReversed);
		chargeMissilesIsOn.SetActive(SingletonMono<ControllerSupportManager>.instance.fireIsReversed);
		chargeMissilesIsOnText.SetActive(SingletonMono<ControllerSupportManager>.instance.fireIsReversed);
	}

	public void SetMode(bool reversed)
	{
		SingletonMono<ControllerSupportManager>.instance.SetFireButtonMode(reversed);
		panelWillMoveIn();
	}
}
