/*
 * Shows one key's localized string and font for a fixed language in the sibling Text. The two
 * serializable classes at the end pair a language with a font or a JSON asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageUIText : MonoBehaviour
{
	private Text myText;
	public bool automaticUpdate = false;
	public SystemLanguage language;
	public string key = "game title";

	void Start () {
        // Start and OnEnable refresh only when automaticUpdate is set; otherwise a caller must
        // call updateText or setTextContent.
        if(automaticUpdate) {
		    updateText ();
        }
	}

    void OnEnable() {
        if(automaticUpdate) {
		    updateText ();
        }
    }

    public void setTextContent(string content) {
        if (myText == null) {
            myText = GetComponent<Text> ();
        }
        myText.text = content;
    }
	
	public void updateText()
	{
		if (myText == null) {
			myText = GetComponent<Text>();
		}
		myText.font = LocalizationController.fontForLanguage(language);
		string result = LocalizationController.stringForKeyInLanguage(key, language);
        // A missing entry shows "NOT FOUND: " plus the key, so gaps stay visible on screen.
        if (result == null) {
            myText.text = "NOT FOUND: " + key;
        }else{
		    myText.text = result;
        }
	}
}

[System.Serializable]
public class FontForLanguage
{
	public SystemLanguage language;
	public Font font;
}
[System.Serializable]
public class JSONForLanguage
{
	public SystemLanguage language;
	public TextAsset jsonFile;
}
