/*
 * Every frame, takes the first touch, or the mouse position while the left button is held, and
 * passes it to collectInput. collectInput admits only every Nth frame, and only while the player's
 * finger is down.
 */
using UnityEngine;

public class HeatmapTouchCollector : MonoBehaviour
{
	public PlayerController player;
	[Range(1,60)]
	public int heatmapInputCaptureRate = 1;

	void bootstrap()
	{
		if (!EnvironmentController.boolForKey("heatmapAnalytics")) {
			Destroy(gameObject);
		}
	}

	void Update () 
	{
		if (Input.touchCount > 0) {
			collectInput (Input.GetTouch(0).position);
		} else if (Input.GetMouseButton(0)) {
			collectInput(Input.mousePosition);
		}
	}

	void collectInput (Vector2 thePoint) {
		if (Time.frameCount % heatmapInputCaptureRate == 0 && player.fingerIsDown) {
		}
	}
}
