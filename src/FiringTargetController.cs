/*
 * Keeps forwardTarget on the line between the zone's top-left and top-right screen anchors, at the
 * fraction matching this object's horizontal viewport position. It also exposes a lazily found
 * scene singleton.
 */
using UnityEngine;

public class FiringTargetController : MonoBehaviour {
	public Transform topRight;
	public Transform topLeft;
	public Transform forwardTarget;

	public Camera gameCamera;

	private static FiringTargetController sharedInstance = null;
	public static FiringTargetController instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = FindObjectOfType<FiringTargetController>() as FiringTargetController;
				if (sharedInstance == null) {
					MDebug.LogError("Could not locate a FiringTargetController object. You have to have exactly one FiringTargetController in the scene.");
					return null;
				}
			}
			return sharedInstance;
		}
	}

	void Start() {
		//If there's no camera set in the inspector, just grab the main one
		if (gameCamera == null) {
			gameCamera = Camera.main;
		}

		// These replace any values set in the inspector.
		topRight = ZoneController.instance.topRightScreen;
		topLeft = ZoneController.instance.topLeftScreen;
	}

	void Update() {
		Vector3 viewportPosition = gameCamera.WorldToViewportPoint(transform.position);
		// A viewport x of 0 gives topLeft and 1 gives topRight, 0.25 puts the target a quarter of
		// the way across, and Vector3.Lerp clamps values outside 0 to 1.
		forwardTarget.position = Vector3.Lerp(topLeft.position, topRight.position, viewportPosition.x);
	}
}
