/*
 * Shows an integer amount in the attached Text and keeps its font in step with the controller,
 * refreshing on each "LanguageDidChange" notification; the number itself is plain ToString.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedUICurrency:MonoBehaviour
{
	private Text myText;

	void Start ()
	{
		if (myText == null)
		{
			myText = GetComponent<Text> ();
		}

        NotificationServer.instance.addObserver(this.gameObject, "LanguageDidChange", updateText);
        updateText (null);
	}


    public void setCurrencyValue(int theAmount)
    {
        myText.text = theAmount.ToString();
    }

	void updateText (object note)
	{
		myText.font = LocalizationController.currentFont ();

	}
}
