/*
 * Fills in the unlock display panel and forwards its button presses. panelWillMoveIn sets the
 * collection progress text and the localized item name, finds the UnlockDisplayController once,
 * and shows both banners only when the current item is a duplicate. Name and play presses go to
 * that controller; the prize buttons go to whichever CharacterSelectionController the scene lookup
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockDisplayButtons : MonoBehaviour
{
    public Text progressIndicator;
    public Text characterName;
    public GameObject progressBanner;
    public GameObject levelBanner;
    UnlockDisplayController controller;

    public void panelWillMoveIn()
    {
        progressIndicator.text = VendingItemController.characterCollectionProgression();
        if (controller == null)
            controller = GameObject.FindObjectOfType<UnlockDisplayController>();

        characterName.text = LocalizationController.stringForKey(controller.currentItemID);
        if (controller.currentIsDuplicate)
        {
            progressBanner.SetActive(true);
            levelBanner.SetActive(true);
        }
        else
        {
            progressBanner.SetActive(false);
            levelBanner.SetActive(false);
        }


    }

    /// <summary>
    /// controller is found only in panelWillMoveIn, so a press before the panel has moved in
    /// reaches a null reference.
    /// </summary>
    public void characterNameButtonWasPressed()
    {
        controller.characterNameButtonWasPressed();
    }

    public void playButtonWasPressed()
    {
        controller.playButtonWasPressed();
    }

    public void showAnotherPrizeWasPressed()
    {
        CharacterSelectionController vendingController = FindObjectOfType<CharacterSelectionController>();
        vendingController.showPrizesFromItemSelector();
    }

    public void showGoldPrizeWasPressed()
    {
        CharacterSelectionController vendingController = FindObjectOfType<CharacterSelectionController>();
        vendingController.showGoldPrizesFromItemSelector();
    }

}
