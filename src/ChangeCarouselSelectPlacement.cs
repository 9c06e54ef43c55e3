/*
 * At startup, copies selectionY into selectedYPos on the nearest parent CarouselMoveOnSelect, if
 * one exists.
 */
using UnityEngine;

public class ChangeCarouselSelectPlacement : MonoBehaviour {
	CarouselMoveOnSelect moveOnSelectScript;
	public float selectionY = 0.15f;
	// Use this for initialization
	void Start () {
		moveOnSelectScript = this.gameObject.GetComponentInParent<CarouselMoveOnSelect>();
		if(moveOnSelectScript != null)
			moveOnSelectScript.selectedYPos = selectionY;
	}
}
