/*
 * Tracks one extra life per reset, gated by the "player has extra life" environment flag. It shows
 * either a resting model or a spinning model, and the spinning model flies toward the main camera
 * when the life is used.
 */
using UnityEngine;

public class ExtraLifeControl : MonoBehaviour {
	public GameObject regularGeometry;
	public GameObject spinningGeometry;

	private int lifeCount = 1;

	public bool hasExtraLife() {
		if (EnvironmentController.boolForKey("player has extra life") && lifeCount > 0) {
			return true;
		}
		return false;
	}

	public void reset() {
		lifeCount = 1;
		spinningGeometry.SetActive(false);
		if (hasExtraLife()) {
			regularGeometry.SetActive(true);
		}
		else {
			regularGeometry.SetActive(false);
		}
	}

	/// <summary>
	/// There is no lower bound: each call decrements, and once the count is zero or below
	/// hasExtraLife returns false until reset.
	/// </summary>
	public void consumeExtraLife() {
		lifeCount--;
		MDebug.Log("AAAAAAHHHH!");
		flyPastCamera();
	}

	public void flyPastCamera() {
		spinningGeometry.SetActive(true);
		regularGeometry.SetActive(false);

		Vector3 start = spinningGeometry.transform.position;
		Vector3 end = GameController.instance.mainCamera.transform.position;

		if (start.x > 0) {
			end.x -= 0.2f;
		}
		else {
			end.x += 0.2f;
		}

		AnimationHelper.lerpMe(this, 0.7f,
			(lerpValue) => {
				spinningGeometry.transform.position = Vector3.Lerp(start, end, lerpValue);
			},
			() => {
				spinningGeometry.transform.localPosition = Vector3.zero;
				spinningGeometry.SetActive(false);
			}
		);
	}
}
