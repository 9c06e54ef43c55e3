/*
 * Sets the attached Text's font to the controller's current font on Start and each time the object
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class LocalizedUIFont : MonoBehaviour
{
	private Text myText;

	void Start ()
	{
        updateText();
	}

    void OnEnable()
    {
        updateText();
    }

    void updateText()
    {
        if (myText == null)
        {
            myText = GetComponent<Text>();
        }                

        myText.font = LocalizationController.currentFont();
    }
}
