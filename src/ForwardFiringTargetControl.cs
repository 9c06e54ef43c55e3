/*
 * Turns this object each frame to face the point on the screen's top edge that matches its own
 * horizontal viewport position. That point is found by raycasting the top viewport corners onto
 * the playerInput layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForwardFiringTargetControl : MonoBehaviour {
	private int playerInputMask;
	private Ray raycastRay;
	private RaycastHit theHit;

	void Start() {
		playerInputMask = LayerMask.GetMask(new string[]{"playerInput"});
	}

	void Update() {
		Vector3 viewportPosition = Camera.main.WorldToViewportPoint(transform.position);

		Vector3 topLeft = worldFromViewport(new Vector2(0.0f, 1.0f));
		Vector3 topRight = worldFromViewport(new Vector2(1.0f, 1.0f));

		Vector3 position = Vector3.Lerp(topLeft, topRight, viewportPosition.x);

		transform.LookAt(position);
	}

	public Vector3 worldFromViewport(Vector2 viewport) {
		raycastRay = Camera.main.ViewportPointToRay(viewport);

		if (Physics.Raycast(raycastRay, out theHit, 150.0f, playerInputMask)) {
			return theHit.point;
		}

		// A ray that hits nothing within 150 units falls back to this object's own position.
		return transform.position;
	}
}
