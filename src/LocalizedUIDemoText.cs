/*
 * Fills the attached Text with the localized string for key each time the object is enabled, then
 * applies the controller's current font. In right-to-left layouts it waits 0.1 s for the text
 * generator to wrap the string, then rewrites the text with its wrapped lines in reverse order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;

public class LocalizedUIDemoText : MonoBehaviour
{
    public string key = "game title";
    private Text myText;

	/// <summary>
	/// Runs in the editor when gizmos draw and normalizes the key, so "game title" becomes
	/// "GAME_TITLE"; lookups lowercase it again.
	/// </summary>
	void OnDrawGizmos ()
	{
		key = key.ToUpper ();
		key = key.Replace (" ", "_");
	}

    void OnEnable()
    {
        updateText();
    }

    public void updateText()
    {
        StopAllCoroutines();

        if (myText == null)
        {
            myText = GetComponent<Text>();
        }

        string myContent = LocalizationController.stringForKey(key);

        if (myContent == null)
        {
            myContent = LocalizationController.stringForKeyInLanguage(key, Application.systemLanguage);

            if (myContent == null)
            {
                myText.text = String.Empty;
            }
            else
            {
                myText.text = myContent;
            }
        }
        else
        {
            myText.text = myContent;
        }

        myText.font = LocalizationController.currentFont();

        if (LocalizationController.layoutDirection() == LocalizedLanguageDirection.RightToLeft)
        {
            // Walks the generator's lines from last to first. Each chunk runs from a line's
            // startCharIdx to the previous boundary, which starts at the text length. For example,
            // a length-18 string wrapped at 0 and 10 gives [10,18), then "\n", then [0,10).
            AnimationHelper.playAfterDelay(this, 0.1f,
                () =>
                {
                    string original = myContent;

                    int startIndex = original.Length;
                    StringBuilder sb = new StringBuilder();


                    MDebug.Log("GENERATOR1: " + myText.cachedTextGenerator.lineCount);

                    for (int i = myText.cachedTextGenerator.lineCount - 1; i >= 0; i--)
                    {

                        int startIndex2 = myText.cachedTextGenerator.lines[i].startCharIdx;

                        MDebug.Log("GENERATOR1: " + original.Substring(startIndex2, startIndex - startIndex2));

                        sb.Append(original.Substring(startIndex2, startIndex - startIndex2));

                        if (i > 0)
                        {
                            sb.Append("\n");
                        }

                        startIndex = startIndex2;
                    }

                    MDebug.Log("GENERATOR1: " + sb.ToString());

                    myText.text = sb.ToString();
                });
        }
    }
}
