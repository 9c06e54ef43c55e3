/*
 * Each time it is enabled, it shows its Image only when the LOD controller's forceIPhoneX flag is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneXOverlayUI : MonoBehaviour {
	void OnEnable () {
		if (LODController.instance.forceIPhoneX) {
			GetComponent<Image>().enabled = true;
		} else {
			GetComponent<Image>().enabled = false;
		}
	}
}
