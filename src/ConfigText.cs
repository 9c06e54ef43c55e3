/*
 * Fills the sibling Text with the environment string for the lowercased key, refreshing text and
 * font on start and on each game-begin notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigText : MonoBehaviour {

	private Text myText;
	public string key = "game title";


	void Start () {
		if (myText == null) {
			myText = GetComponent<Text>();
		}
		NotificationServer.instance.addObserver (gameObject, "GameWillBeginNotification", updateText);
		updateText (null);
	}

	void updateText (object note) {
		string result = EnvironmentController.stringForKey (key.ToLower ());
		if (result == null) {
			// A missing key blanks the text.
			myText.text = string.Empty;
		} else {
			myText.text = result;
		}
		myText.font = LocalizationController.currentFont();

	}
}
