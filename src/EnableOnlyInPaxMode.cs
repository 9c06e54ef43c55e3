/*
 * Deactivates this object on panel move-in unless PAX mode is on.
 */
using UnityEngine;

public class EnableOnlyInPaxMode : MonoBehaviour {

	void panelWillMoveIn()
	{
		if (!ConfigurationController.PaxMode)
		{
			gameObject.SetActive(false);
		}
	}
}
