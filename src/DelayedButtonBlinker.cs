/*
 * When the panel moves in, shows the first sprite, waits the delay, then cycles all sprites at fps
 * frames per second until the panel moves out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DelayedButtonBlinker : MonoBehaviour
{
	public Image theButtonImage;
	public Sprite[] sprites;
	public float fps = 3f;
	public float delayTillFirstBlink = 5f;

	
	public void panelDidMoveIn()
	{
		// No sprites means nothing is shown and no blinking starts.
		if(sprites.Length == 0)
			return;

		theButtonImage.sprite = sprites[0];
		StartCoroutine(blinky());
	}

	IEnumerator blinky()
	{
		yield return new WaitForSeconds(delayTillFirstBlink);

		int index = 0;
		while(true)
		{
			if(index >= sprites.Length)
			{
				index = 0;
			}
			theButtonImage.sprite = sprites[index];
			index++;
			// With fps 3 each sprite stays for about 0.33 seconds.
			yield return new WaitForSeconds(1f / fps);
		}
	}

	public void panelDidMoveOut()
	{
		StopAllCoroutines();
	}
}
