/*
 * After the panel moves in, cycles theButtonImage through sprites at fps frames per second while
 * the last input came from a controller; any other input holds it on the first sprite. Moving out
 * stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EarnCoinsButtonBlinker : MonoBehaviour
{
	public Image theButtonImage;
	public Sprite[] sprites;

	public float fps = 3;
	public void panelDidMoveIn()
	{
		if(sprites.Length == 0)
		{
			return;
		}

		StartCoroutine(blinky());
	}

	private IEnumerator blinky()
	{
		var index = 0;
		while (true)
		{
			if (index >= sprites.Length || SingletonMono<ControllerSupportManager>.instance.LastInputType != ControllerSupportManager.InputType.Controller)
			{
				index = 0;
			}

			theButtonImage.sprite = sprites[index];
			index++;
			yield return new WaitForSeconds(1 / fps);
		}
	}
	
	public void panelDidMoveOut()
	{
		StopAllCoroutines();
	}
}
