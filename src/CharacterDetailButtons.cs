/*
 * Sets the character-name label from the detail controller's current item on each move-in and
 * forwards back and play presses to that controller, which is looked up on the first move-in and
 * then reused.
 */
using UnityEngine;
using UnityEngine.UI;


public class CharacterDetailButtons : MonoBehaviour
{
  public Text characterName;
  CharacterDetailController controller;

  public void panelWillMoveIn()
  {
    if (controller == null)
    {
      controller = GameObject.FindObjectOfType<CharacterDetailController>();
    }
    characterName.text = LocalizationController.stringForKey(controller.currentItemID);

  }


  public void goBack()
  {
    controller.goBackWasPressed();
  }

  public void playButtonWasPressed()
  {
    controller.playButtonWasPressed();
  }
}
