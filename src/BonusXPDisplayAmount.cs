/*
 * Shows the last XP amount held by the scene's BonusCoinExploder, which is looked up once and then
 * cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusXPDisplayAmount : MonoBehaviour {

	public Text amount;
	BonusCoinExploder exploder;

	public void panelWillMoveIn(){
		if(exploder == null){
			exploder = FindObjectOfType<BonusCoinExploder>();
		}
		amount.text = exploder.lastXPAmount.ToString();
	}
}
