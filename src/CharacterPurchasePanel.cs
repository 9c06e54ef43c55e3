/*
 * Offers one character on a panel that moves in: it chooses a head, shows it through the scene's
 * HeadDisplayRenderer and fills the price and title labels. The move-in is cancelled when there is
 * no internet or the platform has no in-app purchases. A head is chosen only on the first move-in
 * after a reset; later move-ins reuse whatever the renderer shows, and a game-over notification
 * sets firstrun again. Buying goes through the character-selection controller, and on success
 * bonus coins may burst.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ellavex;


public  class CharacterPurchasePanel : MonoBehaviour
{
  public RawImage displayImage;
  public Text priceLabel;
  public Text titleLabel;

  protected HeadDisplayRenderer theHeadDisplay;
  public bool useTryCharacter;
  public bool giveBonusCoins;

  bool firstrun = true;
  public void Start()
  {
    NotificationServer.instance.addObserver(gameObject, "GameOverNotification", gameOverNotification);
  }

  public void gameOverNotification(object note)
  {
    resetPanel();
  }

  public void panelWillMoveIn()
  {
    if (!GameController.instance.internetIsAvailable || !EconomyController.platformSupportsIAPs())
    {
      PanelMover mover = GetComponent<PanelMover>();
      mover.cancelMoveIn();
      MDebug.Log("nope4");
      return;
    }
    MDebug.Log("blep");
    if (firstrun)
    {
      MDebug.Log("bloop");
      theHeadDisplay = FindObjectOfType<HeadDisplayRenderer>();
      // Returning here leaves firstrun true, so the next move-in tries to choose a head again.
      if (!chooseHeadToOffer(theHeadDisplay)) return;
    }
    firstrun = false;

    // Also runs on later move-ins, refreshing the labels from the head the renderer currently
    // shows.
    loadCharacterImage(theHeadDisplay);
  }

  public void resetPanel()
  {
    firstrun = true;
  }

  public void purchaseCharacter()
  {
    CharacterSelectionController charSelection = FindObjectOfType<CharacterSelectionController>();
    System.Action successCompletion = delegate
    {
      if (giveBonusCoins)
      {
        // The coin count is read when the purchase succeeds, not when the panel opened.
        int delta = EnvironmentController.intForKey("bonus coins count");

        BonusCoinExploder coinexploder = FindObjectOfType<BonusCoinExploder>();
        if (coinexploder != null) coinexploder.explodeCoins(delta);
      }
    };
    charSelection.purchaseFromUnlockBanner(theHeadDisplay.displayedHeadID, successCompletion, null);

  }

  public virtual void loadCharacterImage(HeadDisplayRenderer headRenderer)
  {
    if (headRenderer == null) return;
    displayImage.texture = headRenderer.headSpinTexture;

    priceLabel.text = EconomyController.priceStringForItem(headRenderer.displayedHeadID);
    titleLabel.text = LocalizationController.stringForKey(headRenderer.displayedHeadID);
  }

  /// <summary>
  /// Tries sources in order: the stored try-out character when useTryCharacter is set, then the
  /// current character if it is locked and purchasable, then, unless a daily mission is running, a
  /// random character from the controller's offer list. Returns false when nothing applies,
  /// cancelling the move-in in some of those cases.
  /// </summary>
  public bool chooseHeadToOffer(HeadDisplayRenderer headRenderer)
  {
    CharacterSelectionController theController = FindObjectOfType<CharacterSelectionController>();
    if (theController == null)
    {
      MDebug.LogRed("Cannot find a CharacterSelectionController");
      PanelMover mover = GetComponent<PanelMover>();
      mover.cancelMoveIn();
      MDebug.Log("nope1");
      return false;
    }

    if (useTryCharacter)
    {
      string charKey = EconomyController.playerStringForKey("currentTryCharacterKey");
      CarouselItemSlot obj = theController.slotForID(charKey);
      headRenderer.activateHead(true);
      headRenderer.loadupHead(obj.itemIdKey, false, false);
      MDebug.Log("yep1");
      return true;
    }

    if ( ! EconomyController.itemIsUnlocked(GameController.instance.currentCharacterKey) )
    {
      // is at least a character
      if ( GameController.instance.currentCharacterKey != null && SpecialCharacterController.instance.characterSettings[GameController.instance.currentCharacterKey].canBePurchased() )
      {
        headRenderer.activateHead(true);
        var key = GameController.instance.currentCharacterKey;
        var mount = SingletonMono<DailyMissionDetailPanel>.instance.HeadDisplayMountPointForPilot(key);
        headRenderer.loadupHead(key, false, false, mount);
        MDebug.Log("yep2");
        return true;
      }
      MDebug.Log("nope3");
    }

    // An active daily mission stops the random offer and returns false without cancelling the
    // move-in.
    if (SingletonMono<DailyMissionController>.instance.currentDailyMission != null) return false;

    // An empty offer list cancels the move-in; otherwise one entry is taken at random.
    List<CharacterMeta> lockedChars = theController.allCharactersToOffer();
    if (lockedChars.Count == 0)
    {
      MDebug.LogRed("There are no heads left to buy");
      PanelMover mover = GetComponent<PanelMover>();
      mover.cancelMoveIn();
      MDebug.Log("nope2");
      return false;
    }

    //else, we choose one at random
    CharacterMeta theMeta = lockedChars.randomElement<CharacterMeta>();
    headRenderer.activateHead(true);
    headRenderer.loadupHead(theMeta.characterID, false, false);
    MDebug.Log("yep3");
    return true;
  }


}
