/*
 * Fills the secret pilot panel as it moves in. It finds the scene's head renderer, switches it on,
 * and loads the current character's head at the mount point the detail panel gives. It then shows
 * the spinning head texture and the character's localized name.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionSecretPilotPanel : MonoBehaviour
{
  public RawImage displayImage;
  public Text nameLabel;

  protected HeadDisplayRenderer theHeadDisplay;

  public void panelWillMoveIn()
  {
    theHeadDisplay = FindObjectOfType<HeadDisplayRenderer>();
    theHeadDisplay.activateHead(true);

    string headName = GameController.instance.currentCharacterKey;
    // The mount point can be null, and it is passed on to loadupHead as it is.
    Vector3? postion = SingletonMono<DailyMissionDetailPanel>.instance.HeadDisplayMountPointForPilot(headName);
    theHeadDisplay.loadupHead(GameController.instance.currentCharacterKey, false, false, postion);
    displayImage.texture = theHeadDisplay.headSpinTexture;

    nameLabel.text = LocalizationController.stringForKey(GameController.instance.currentCharacterKey);
  }
}
