/*
 * Cycles the button image through its sprites while the panel is shown. If the earn-coins panel is
 * showing, it shows only the first sprite. Moving out stops the cycle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BonusRoundButtonBlinker : MonoBehaviour {
	public Image theButtonImage;
	public Sprite[] sprites;
	public float fps = 3f;

	public void panelDidMoveIn(){
		if (sprites.Length == 0)
		{
			return;
		}
		
		if(GameController.instance.interfacePanels.panelIsShowing("GameOverEarnCoins")){
			theButtonImage.sprite = sprites[0];
			return;
		}
		
		StartCoroutine(blinky());
	}
	
	IEnumerator blinky(){
		int index = 0;
		while(true){
			// Wraps after the last sprite, so three sprites show in the order 0,1,2,0. Each one
			// shows for 1/fps seconds, a third of a second at the default.
			if (index >= sprites.Length) 
			{
				index = 0;
			}
			theButtonImage.sprite = sprites[index];
			++index;
			yield return new WaitForSeconds (1f/fps);
	
		}
	}
	
	public void panelDidMoveOut(){
		StopAllCoroutines();
	}
}
