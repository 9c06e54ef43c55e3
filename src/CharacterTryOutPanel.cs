/*
 * Reuses the purchase panel's head choice for a try-out offer: the image and title are shown
 * without a price, and the try button passes the displayed head's ID to the menu controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class CharacterTryOutPanel : CharacterPurchasePanel
{

  public MenuController menuController;

  public void tryCharacter()
  {
    menuController.tryCharacterWasPressed(theHeadDisplay.displayedHeadID);
  }


  public override void loadCharacterImage(HeadDisplayRenderer headRenderer)
  {
    if (headRenderer == null) return;
    displayImage.texture = headRenderer.headSpinTexture;

    titleLabel.text = LocalizationController.stringForKey(headRenderer.displayedHeadID);
  }
}
