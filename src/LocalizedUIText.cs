/*
 * Shows the localized string for key in the attached Text, refreshing when enabled or when
 * UpdateWithKey changes the key. It can swap each "<1>" marker for a character chosen by the last
 * input type, applies the current font, and reverses wrapped line order for right-to-left layouts
 * after a short delay. It also turns gold markers into rich-text color tags, and a missing string
 * shows "NOT FOUND: " plus the key.
 */
using UnityEngine;
using System.Text;
using System;
using UnityEngine.UI;

public class LocalizedUIText:MonoBehaviour
{
    public string key = "game title";

    public bool substituteControllerFireIcon;

	private Text myText;

	void OnDrawGizmos ()
	{
		key = key.ToUpper ();
		key = key.Replace (" ", "_");
	}

    void OnEnable()
    {
        updateText();
    }

	public void UpdateWithKey(string newKey)
	{
		// Normalized like OnDrawGizmos. On an inactive object the refresh is left to OnEnable.
		key = newKey.ToUpper();
		key = key.Replace( " ", "_" );

		if (!gameObject.activeSelf)
			return;

		updateText ();
	}

    void updateText()
    {
        StopAllCoroutines();

        if (myText == null)
        {
            myText = GetComponent<Text>();
        }               

		string myContent  = LocalizationController.stringForKey( key );
	
        if (string.IsNullOrEmpty( myContent ))
        {
            myText.text = "NOT FOUND: " + key;
        }
        else
        {
            if (substituteControllerFireIcon)
            {
                // The default character stays for any input type other than Controller or
                // MouseOrTouch. Controllers are split by whether the device style name contains
                // "PlayStation".
                ControllerSupportManager.InputType inputType = SingletonMono<ControllerSupportManager>.instance.LastInputType;

                string replacementCharacter = "·";

                if (inputType == ControllerSupportManager.InputType.Controller)
                {
                    if (InControl.InputManager.ActiveDevice.DeviceStyle.ToString().Contains("PlayStation"))
                    {
                        replacementCharacter = "°";
                    }
                    else
                    {
                        replacementCharacter = "‡";
                    }
                }

                if (inputType == ControllerSupportManager.InputType.MouseOrTouch)
                {
                    replacementCharacter = "ﬂ";
                }                              

                myContent = myContent.Replace("<1>", replacementCharacter);
            }

            myText.text = myContent;            
        }

        myText.font = LocalizationController.currentFont();

        //fix width if we are arabic...
        //see post: http://forum.unity3d.com/threads/rtl-arabic-problem.270859/
        if (LocalizationController.layoutDirection() == LocalizedLanguageDirection.RightToLeft)
        {
            // Same line reversal as the demo text. Mathf.Max turns a negative span into an empty
            // chunk instead of letting Substring throw.
            AnimationHelper.playAfterDelay(this, 0.1f, 
            ()=>
                {
                    string original = myText.text;
                    int startIndex = original.Length;
                    StringBuilder sb = new StringBuilder();
                    
                    for(int i = myText.cachedTextGenerator.lineCount -1; i >= 0; i--)
                    {
                        int startIndex2 = myText.cachedTextGenerator.lines[i].startCharIdx;
                        sb.Append (original.Substring (startIndex2, Mathf.Max (startIndex - startIndex2, 0)));
                        if (i > 0)
                        {
                            sb.Append ("\n");  
                        }

                        startIndex = startIndex2;
                    }

                    myText.text = sb.ToString ();
                });
        }
		
        // Colorize gold sections. You can use multiple gold sections in a string
		string colorString = ColorUtility.ToHtmlStringRGBA(GameController.goldUIElementColor);
		// These replacements run at once, before the delayed right-to-left pass, so that pass
		// reads text that already contains the color tags.
		myText.text = myText.text.Replace("<goldopen>", "<color=#" + colorString + ">");
		myText.text = myText.text.Replace("<goldclose>", "</color>");
    }
}
