using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class ButtonDebouncer : MonoBehaviour
{
	public float debounceTime = .5f;
	private float lastClickedTime;
	
	private Button theButton;
	private Button.ButtonClickedEvent theButtonEvent;

	void Start ()
	{
		//grab our button
		theButton = gameObject.GetComponent<Button>();

		//grab it's click event by reference
		theButtonEvent = theButton.onClick;

		//replace it with our own
		theButton.onClick = new Button.ButtonClickedEvent();

		//attach an invoker to our new button
		theButton.onClick.AddListener(buttonWasPressed);
	}
	
	public void buttonWasPressed()
	{
		//don't call invoke if not enough time has passed
		if (Time.timeSinceLevelLoad - lastClickedTime < debounceTime)
		{
			return;
		}
		//otherwise, invoke the highest level button event
		theButtonEvent.Invoke();
		// The timer resets only on clicks that went through, so ignored clicks don't extend the
		// wait.
		lastClickedTime = Time.timeSinceLevelLoad;
	}
	

}
