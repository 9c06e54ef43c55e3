/*
 * Fills the label with localized bonus text when the panel is about to move in.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCoinsText : MonoBehaviour {

	public Text bonusLabel;
	public string bonusKey = "BONUS COINS";
	
	public void panelWillMoveIn(){
		string bonusLabelText = LocalizationController.stringForKey(bonusKey);
		int coinCount =	EnvironmentController.intForKey("bonus coins count");
		// With a count of 25, a template reading "<1> BONUS COINS" becomes "25 BONUS COINS".
		bonusLabel.text = bonusLabelText.Replace("<1>",coinCount.ToString());
	}
}
