/*
 * Shows or hides a share button from the carousel selection and, when pressed, fills a share
 * camera's labels and then starts play through the controller the press came from. Selection
 * arrives through the character-selection notification, which stores the slot for the label text.
 * A press sets a one-shot latch that only panelWillMoveIn clears, prepares the labels and
 * registers for the fit-out-completed notification. takePhoto then unregisters that observer and
 * snaps the photo, so each registration gives one snap.
 */
using UnityEngine;

public class CarouselShareButton : MonoBehaviour
{
  public GameObject shareButtonObject;
  public bool alwaysActivate;
  /// <summary>
  /// Last slot reported by the selection notification; while it is null, shareStart takes the name
  /// from the selection controller's current ID instead.
  /// </summary>
  CarouselItemSlot theItem;
  /// <summary>
  /// Set by all three press handlers and cleared only in panelWillMoveIn, so at most one share
  /// starts per showing of the panel.
  /// </summary>
  bool oneShot;


  void Start()
  {
    NotificationServer.instance.addObserver(gameObject, "CharacterSelectionDidChangeNotification", selectionChanged);
  }

  public void panelWillMoveIn()
  {
    if (alwaysActivate)
    {
      shareButtonObject.SetActive(true);
    }
    else
    {
      shareButtonObject.SetActive(false);
    }
    oneShot = false;
  }

  void selectionChanged(object note)
  {
    theItem = note as CarouselItemSlot;
    if (theItem.isUnlocked())
    {
      shareButtonObject.SetActive(true);
    }
    else
    {
      shareButtonObject.SetActive(false);
    }
    // Checked after the unlock test, so this key hides the button even when its slot is unlocked.
    if (theItem.itemIdKey == "goodguy_random") shareButtonObject.SetActive(false);
  }

  public void shareButtonWasPressed()
  {
    if (oneShot) return;
    oneShot = true;
    shareStart();
    CharacterSelectionController theController = FindObjectOfType<CharacterSelectionController>();
    theController.playButtonWasPressed();
  }

  public void shareButtonWasPressedFromDetailPage()
  {
    if (oneShot) return;
    oneShot = true;
    shareStart();

    CharacterDetailController theController = FindObjectOfType<CharacterDetailController>();
    theController.playButtonWasPressed();
  }

  public void shareButtonWasPressedFromUnlockPage()
  {
    if (oneShot) return;
    oneShot = true;
    shareStart();
    UnlockDisplayController theController = FindObjectOfType<UnlockDisplayController>();
    theController.playButtonWasPressed();
  }

  void shareStart()
  {
    CarouselShareCameraController theCMR = FindObjectOfType<CarouselShareCameraController>();
    // Without a share camera no labels are set and no photo observer is registered, but the
    // calling handler still starts play.
    if (theCMR == null) return;
    if (theItem == null)
    {//if the item is null, we use the character selection controller's selectedID instead.  We set it before opening back to character selection, so we know it is up to datre
      CharacterSelectionController charSelectController = FindObjectOfType<CharacterSelectionController>();
      theCMR.shareLabel.text = LocalizationController.stringForKey(charSelectController.currentSelectedID());
    }
    else
    {
      theCMR.shareLabel.text = LocalizationController.stringForKey(theItem.itemIdKey);
    }

    theCMR.shareProgressLabel.text = VendingItemController.characterCollectionProgression();

    // The photo waits for the fit-out to complete; takePhoto removes this observer again.
    NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", takePhoto);
  }

  public void takePhoto()
  {
    NotificationServer.instance.removeObserver(gameObject, "ShowFitoutDidCompleteNotification");
    CarouselShareCameraController theCMR = FindObjectOfType<CarouselShareCameraController>();
    if (theCMR == null) return;
    theCMR.snapPhoto();
  }


}
