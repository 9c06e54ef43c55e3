/*
 * Fills one upgrade slot on the fitout panel from the item key stored under
 * slotItemController.stateKey. The value item_single_gun counts as empty and hides the image. Any
 * other item gets its spinning head render and, unless it is a permanent unlock, a countdown that
 * clears the slot at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FitoutPanelUpgradeSlot : MonoBehaviour
{

	public SlotItemController slotItemController;
	public RawImage displayImage;
	public Text timerText;
	public GameObject timerContainer;

	private string currentBoostKey;
	private GameObject currentBoostGeo;

	private HeadDisplayRenderer boostIconDisplay;

	private int imageOffset;


	void panelWillMoveIn()
	{
		currentBoostKey = EconomyController.playerStringForKey(slotItemController.stateKey);

		if (currentBoostKey != "item_single_gun")
		{

			getBoostIcon();
			
			// Items that are locked and items that are time-limited both take the countdown path.
			if (EconomyController.itemIsUnlocked(currentBoostKey) && !EconomyController.itemIsTimeLimited(currentBoostKey))
			{
				setPermaUnlockedSlot();
			}
			else
			{
				StartCoroutine(updateTimeDisplay());
			}
		}
		else
		{
			clearSlot();
		}
		
	}

	void clearSlot()
	{
		displayImage.gameObject.SetActive(false);
		// Writes the empty value back so later reads of stateKey also find the slot empty.
		EconomyController.setPlayerStringForKey(slotItemController.stateKey, "item_single_gun");
		if (timerContainer != null)
		{
			timerContainer.gameObject.SetActive(false);
		}
	}

	void setPermaUnlockedSlot()
	{
		if (timerContainer != null)
		{
			timerContainer.gameObject.SetActive(false);
		}
	}

	void getBoostIcon()
	{
		boostIconDisplay = FindObjectOfType<HeadDisplayRenderer>();
		boostIconDisplay.activateHead(true);

		imageOffset = SpecialCharacterController.instance.offsetForItem(currentBoostKey);
		if (boostIconDisplay.loadupItem(currentBoostKey))
		{
			loadCharacterImage(boostIconDisplay);
		}

	}

	void loadCharacterImage( HeadDisplayRenderer headRenderer)
	{
		if (headRenderer == null)
		{
			return;
		}
		displayImage.enabled = true;
		displayImage.texture = headRenderer.headSpinTexture;
		displayImage.gameObject.SetActive(true);
		var newLocalPosition = displayImage.transform.localPosition;
		newLocalPosition.y = imageOffset;
		displayImage.transform.localPosition = newLocalPosition;
	}

	IEnumerator updateTimeDisplay()
	{
		// The remaining time is read once and then counted down locally in 0.2 s steps. The text
		// updates before each decrement, so 1 s left gives five updates before the slot clears.
		var timeToUnlock = EconomyController.timeToLimitedLock(currentBoostKey);
		// Without a timer container nothing is shown and the countdown never clears the slot.
		if (timerContainer != null)
		{
			timerContainer.gameObject.SetActive(true);
			while (true)
			{
				var time = EconomyController.timeToSimpleString(timeToUnlock);
				timerText.text = time;

				yield return new WaitForSeconds(0.2f);

				timeToUnlock = timeToUnlock.Subtract(TimeSpan.FromSeconds(0.2));

				if (timeToUnlock <= TimeSpan.Zero)
				{
					clearSlot();
					yield break;
				}


			}
		}
	}
	
}
