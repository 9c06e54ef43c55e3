/*
 * Spins the head about its local up axis at speed degrees per second (default -10), except while
 * the game is paused or secondary movement is off. Turning secondary movement off snaps the head
 * back to the yaw recorded in Start.
 */
using UnityEngine;

public class CharacterHeadSpinner : MonoBehaviour {
	public float speed = -10;
	Vector3 axis = Vector3.up;
	bool enableSecondaryMovement = true;
	public float yRot = 180;

	public void Start() {
		yRot = transform.localEulerAngles.y;
	}

	public void resetHeadRotation() {
		resetHeadRotation(0, yRot);
	}

	public void resetHeadRotation(float xRotation, float yRotation) {
		transform.localEulerAngles = new Vector3(xRotation, yRotation, 0);
	}

	public void activateSecondaryMovement(bool isActive) {
		enableSecondaryMovement = isActive;
		if (!enableSecondaryMovement) {
			
			if (!CharacterSelectionController.usingItemGroups) {
				transform.localPosition = Vector3.zero;
			}
			transform.localEulerAngles = new Vector3(0, yRot, 0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (!enableSecondaryMovement) {
			return;
		}

		if (GameController.instance.gameIsPaused) {
			return;
		}

		// Multiplying by deltaTime keeps the spin rate the same at any frame rate.
		transform.Rotate(axis, speed * Time.deltaTime, Space.Self);
	}
}
