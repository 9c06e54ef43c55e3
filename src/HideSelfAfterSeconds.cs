/*
 * Moves its panel out secondsTillHide seconds after it has moved in; if the panel moves out
 * earlier, the countdown is cancelled.
 */
using System.Collections;
using UnityEngine;

public class HideSelfAfterSeconds : MonoBehaviour
{
	public float secondsTillHide = 3.0f;

	private void panelDidMoveIn()
	{
		StartCoroutine("countDown");
	}
	private void panelWillMoveOut()
	{
		StopAllCoroutines();
	}

	IEnumerator countDown()
	{
		yield return new WaitForSeconds(secondsTillHide);
		PanelMover mover = this.GetComponent<PanelMover>();
		mover.movePanelOut();
	}
}
