/*
 * As soon as its panel finishes moving in, asks it to move out again.
 */
using UnityEngine;

public class CameraFlashPanelController : MonoBehaviour {
	public void panelDidMoveIn(){
		SendMessage("movePanelOut",SendMessageOptions.DontRequireReceiver);
	}
}
