/*
 * Shows a bubble around the player while an autogun runs. On start it turns on a large collider,
 * makes the player unbreakable and grows the bubble from 0.001 to full scale over half a second.
 * On stop it reverses these steps and deactivates the object once shrinking ends. autogunWillStop
 * makes the bubble blink for as long as flashing stays true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChainsawBubble : MonoBehaviour {

	public GameObject bigCollider;
	public PlayerController thePlayer;
	public Material normalMaterial;
	public Material flashMaterial;

	public bool flashing;

	public List<MeshRenderer> renderers = new List<MeshRenderer>();

	// Use this for initialization
	public void Start () {
		bigCollider.SetActive(false);

		findRenderingObjects();
	}

	/// <summary>
	/// Caches every MeshRenderer on this object and its children for setAllMaterials to swap, so
	/// call it again if children change.
	/// </summary>
	public void findRenderingObjects() {
		renderers.Clear();

		var all = transform.GetComponentsInChildren<MeshRenderer>();
		renderers.AddRange(all);
	}
	
	public void autogunWillStop(float time) {
		flashing = true;

		StartCoroutine(flash());
	}

	/// <summary>
	/// The flash material shows for one frame and the normal material for two, so each blink cycle
	/// lasts three frames.
	/// </summary>
	IEnumerator flash() {
		bool flipflop = true;

		while (flashing) {
			if (flipflop) {
				setAllMaterials(flashMaterial);

				yield return null;
			} else {
				setAllMaterials(normalMaterial);

				yield return null;
				yield return null;
			}

			flipflop = !flipflop;
		}
	}

	void setAllMaterials(Material theMaterial) {
		for (int ii = 0; ii < renderers.Count; ii++) {
			renderers[ii].material = theMaterial;
		}
	}

	public void autogunDidStart() {
		bigCollider.SetActive(true);
		thePlayer.setUnbreakable(true);

		setAllMaterials(normalMaterial);
		MDebug.Log("CHAINSAW START");
		transform.localScale = Vector3.one * 0.001f;
		AnimationHelper.lerpMe(this, 0.5f, (float lerpValue) => {
			transform.localScale = Vector3.Lerp(Vector3.one * 0.001f, Vector3.one, lerpValue);
		});
	}

	public void autogunDidStop() {
		bigCollider.SetActive(false);
		thePlayer.setUnbreakable(false);

		AnimationHelper.lerpMe(this, 0.5f, (float lerpValue) => {
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.001f, lerpValue);
		}, () => {
			gameObject.SetActive(false);
		});
	}
}
