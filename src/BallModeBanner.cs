/*
 * Shows one of two button-and-label pairs depending on whether EconomyController reports ball mode
 * as active. The toggle handlers write the "BallMode" PlayerPref as 1 or 0 and redraw. The display
 * is also refreshed each time the panel moves in.
 */
using UnityEngine;

public class BallModeBanner : MonoBehaviour
{
	public GameObject theBanner;

	public GameObject ballModeIsOffButton;
	public GameObject ballModeIsOffLabel;
	public GameObject ballModeIsOnButton;
	public GameObject ballModeIsOnLabel;
	
	public void panelWillMoveIn()
	{
		updateBallModeDisplay();
	}

	void updateBallModeDisplay()
	{
		bool ballModeIsOn = EconomyController.ballModeActive();

		MDebug.LogBlue("updateBallModeDisplay " + ballModeIsOn);
		// Exactly one pair is active after each update.
		if(ballModeIsOn)
		{
			ballModeIsOffButton.SetActive(false);
			ballModeIsOffLabel.SetActive(false);
			ballModeIsOnButton.SetActive(true);
			ballModeIsOnLabel.SetActive(true);
		}else
		{
			ballModeIsOffButton.SetActive(true);
			ballModeIsOffLabel.SetActive(true);
			ballModeIsOnButton.SetActive(false);
			ballModeIsOnLabel.SetActive(false);
		}
	}

	public void turnBallModeOnWasPressed()
	{
		MDebug.Log("BALLMODE ON");
		PlayerPrefs.SetInt("BallMode",1);

		updateBallModeDisplay();
	}
	public void turnBallModeOffWasPressed()
	{
		MDebug.Log("BALLMODE OFF");
		PlayerPrefs.SetInt("BallMode",0);

		updateBallModeDisplay();
	}
}
