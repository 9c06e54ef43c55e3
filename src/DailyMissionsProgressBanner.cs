/*
 * Passes the panel's move-in calls to the progress controller, which prepares the view and then
 * animates it.
 */
using UnityEngine;

public class DailyMissionsProgressBanner : MonoBehaviour
{
  public DailyMissionsProgressController controller;

  void panelWillMoveIn()
  {
    controller.panelWillMoveIn();
  }

  public void panelDidMoveIn()
  {
    controller.panelDidMoveIn();
  }
}
