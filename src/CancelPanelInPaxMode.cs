/*
 * Cancels this panel's move-in whenever the configuration reports Pax mode.
 */
using UnityEngine;

public class CancelPanelInPaxMode : MonoBehaviour {
	void panelWillMoveIn () {
		if(ConfigurationController.PaxMode) {
			PanelMover pm = GetComponent<PanelMover>();
			pm.cancelMoveIn();
		}
	}
}
