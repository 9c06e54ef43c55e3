/*
 * Sets up the daily missions entry button on the fitout screen each time the panel moves in. It
 * may first make the ticket machine available once enough characters are unlocked. It then hides
 * the whole button group until golden tickets are unlocked, or while PaxMode is on. Finally it
 * chooses the live or the greyed-out button by whether cloud time is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionsFitoutPanel : MonoBehaviour
{
  public GameObject dailyMissionsButtonParent;
  public GameObject dailyMissionsButton;
  public GameObject dailyMissionButtonGreyedOut;
  public Text dateText;
  public Text dateTextOffline;

  void panelWillMoveIn()
  {
    checkIfWeCanShow();
    if (!EconomyController.goldenTicketsUnlocked || ConfigurationController.PaxMode)
    {
      dailyMissionsButtonParent.SetActive(false);
    }
    else
    {
      dailyMissionsButtonParent.SetActive(true);
    }

    // The greyed-out button stands in while no cloud time is available.
    if (CloudTime.IsReady())
    {
      turnOnDailyMissionButton();
    }
    else
    {
      offlineDailyMissionButton();
    }

    // The date is read even when the cloud time is not ready, and both labels show the same local
    // day as the calendar.
    string dateString = CloudTime.UtcTime().ToLocalTime().Day.ToString();
    dateText.text = dateTextOffline.text = dateString;
  }

  void turnOnDailyMissionButton()
  {
    dailyMissionButtonGreyedOut.SetActive(false);
    dailyMissionsButton.SetActive(true);
  }

  void offlineDailyMissionButton()
  {
    dailyMissionsButton.SetActive(false);
    dailyMissionButtonGreyedOut.SetActive(true);
  }

  private void checkIfWeCanShow()
  {
    if (EconomyController.goldenTicketsUnlocked)
    {
      return;
    }

    // One is taken off the unlocked character total before comparing. With 4 characters and a
    // threshold of 3, count is 3, and the machine becomes available.
    int count = SpecialCharacterController.instance.totalNormalCharactersUnlocked() - 1;
    int unlockCount = EnvironmentController.intForKey("unlockDailyMissionsAfterCharacterCount");

    // Once the threshold is reached, this writes, notifies and saves on every move-in while
    // goldenTicketsUnlocked is still false.
    if (count >= unlockCount)
    {
      EconomyController.setPlayerStringForKey("goldenTicketMachineIsAvailable", "true");
      NotificationServer.instance.postNotification("UpdateTicketsVisibilityNotification");
      EconomyController.save();
    }
  }
}
