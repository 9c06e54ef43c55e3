/*
 * Runs the continue panel's countdown. panelWillMoveIn reads the start value from config and
 * panelDidMoveIn starts showDigit. Each digit shrinks the scaler over timeIncrement seconds, then
 * calls showDigit with the next lower digit. Below zero the panel counts as declined, and the menu
 * controller is told not to continue, using the daily-mission variant when forDailyMissions is
 * set. Taps and controller buttons jump two digits ahead or exit at once.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanelThermometer : MonoBehaviour
{
	public int continueSeconds;
	public Text counter;
	public Transform scaler;
	public SoundEventType countdownSoundEvent;
	public SoundEventType countdownCompleteSoundEvent;
	
	/// <summary>
	/// Last digit shown; 0 until showDigit first runs.
	/// </summary>
	int currentDigit;
	
	public float fullSizeScale = 10;
	public float timeIncrement = 1f;

	public bool forDailyMissions;

	#region Support
	public void panelWillMoveOut()
	{
		// Stops coroutines on this component so the digit chain does not keep running after the
		// panel leaves.
		StopAllCoroutines();
	}
	#endregion

	#region Setup
	public void panelWillMoveIn()
	{
		continueSeconds = EnvironmentController.intForKey("continue popup seconds");
		counter.text = "" + continueSeconds;
	}
	#endregion

	public void tapToGoAwayWasTapped()
	{
		StopAllCoroutines();
		// Example: while 5 is shown, a tap jumps to 3. While 1 or 0 is shown the result is
		// negative, so exit runs at once.
		showDigit(currentDigit - 2);
	}

	void Update()
	{
		if(ControllerSupportManager.instance.PlayerActions.UISpecial.WasPressed ||
		   ControllerSupportManager.instance.PlayerActions.ShowInfo.WasPressed)
		{
			tapToGoAwayWasTapped ();
		}
		if (ControllerSupportManager.instance.PlayerActions.UICancel.WasPressed)
		{
			exit ();
		}
	}
	void exit()
	{
		SoundController.playSoundEvent (countdownCompleteSoundEvent);
		if (!forDailyMissions) {
			GameController.instance.menuController.doNotContinuePressed ();
		} else {
			GameController.instance.menuController.doNotContinuePressedDailyMission ();
		}

	}

	public void showDigit(int digit)
	{
		if(digit < 0)
		{
			exit();
			return;
		}
		SoundController.playSoundEvent(countdownSoundEvent);
		currentDigit = digit;
		
		MDebug.LogGreen("[CONTINUE] Countdown: " + digit);
		
		counter.text = "" + digit;
		scaler.localScale = Vector3.one * fullSizeScale;
		
		AnimationHelper.lerpMe(this, timeIncrement, AnimationHelper.Instance.easeIn, 
			(lerpValue) => {
				// With fullSizeScale 10 the scale runs from 10.1 at the start to 0.1 at the end,
				// so it never reaches zero.
				scaler.localScale = Vector3.one * fullSizeScale * (1.01f - lerpValue) ;
			},
			()=> {
				showDigit(digit - 1);
			});
	}

	public void panelDidMoveIn()
	{
		// continueSeconds must already have been set by panelWillMoveIn.
		showDigit(continueSeconds);
	}
}
