/*
 * Cancels the tooltip's move-in unless ball mode is active and no daily mission is current.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class BallModeTooltip : MonoBehaviour
{
   public void panelWillMoveIn()
   {
      if (!EconomyController.ballModeActive() || SingletonMono<DailyMissionController>.instance.currentDailyMission != null)
      {
         PanelMover pm = GetComponent<PanelMover>();
         pm.cancelMoveIn();
      }
   }
}
