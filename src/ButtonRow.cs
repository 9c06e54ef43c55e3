/*
 * Copies a template's height into this row and positions it by half that height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonRow : MonoBehaviour {

	public float height = 100;
	public bool top;
	Button theButton;
	
	public void copyTemplate(ButtonRow template){
		height = template.height;

		RectTransform rTransform = GetComponent<RectTransform>();
		Vector2 syzedelta = rTransform.sizeDelta;
		syzedelta.y = height;
		rTransform.sizeDelta = syzedelta;
		
		if(top){
			// At height 100, a top row sits 50 below its anchor; any other row sits 50 above it.
			rTransform.anchoredPosition = new Vector2(0f,height/-2f);
		} else {
			rTransform.anchoredPosition = new Vector2(0f,height/2f);
		}
	}

}
