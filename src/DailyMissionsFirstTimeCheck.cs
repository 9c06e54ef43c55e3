/*
 * Runs the first visit to the daily missions screen. It marks the screen as viewed, opens the info
 * panel and, once per player, grants the first-play golden tickets. Both one-off flags are player
 * strings saved at the end, so later visits skip the whole block.
 */
using UnityEngine;
using Ellavex;

public class DailyMissionsFirstTimeCheck : MonoBehaviour
{
  void panelWillMoveIn()
  {
    if (EconomyController.playerStringForKey("hasViewedDailyMissions", null).parseBool() == false)
    {
      EconomyController.setPlayerStringForKey("hasViewedDailyMissions", "true");

      PanelMover panel = GameController.instance.interfacePanels.panelWithName("DailyMissionsPanel");
      panel.GetComponent<DailyMissionsPanel>().ShowInfo();

      // This value is captured before the flag is set inside the branch. It later decides whether
      // the info panel's free tickets text shows.
      bool hasNotReceivedGoldenTickets = EconomyController.playerStringForKey("hasReceivedFirstTimeTicketsGift", null).parseBool() == false;
      if (hasNotReceivedGoldenTickets)
      {
        EconomyController.setPlayerStringForKey("hasReceivedFirstTimeTicketsGift", "true");
        int amount = EnvironmentController.intForKey("goldenTicketsToGiveFirstPlay");
        // An achievement notification follows with the same amount that was granted.
        EconomyController.incrementGoldenTickets(amount, "firstPlayGift", true);

        NotificationServer.instance.postNotification("IncrementGoldenTicketAchievemnt", amount);

        // Register that we shouldnt do the conversions here as we know how many they should have just now
        EconomyController.setPlayerStringForKey("goldenTicketsConverted", "true");
      }

      PanelMover infoPanel = GameController.instance.interfacePanels.panelWithName("DailyMissionsInfoPanel");
      // The info panel must have a FreeTicketsTextReference component. The object it points to may
      // be missing, and it is then left alone.
      GameObject freeTicketsObject = infoPanel.GetComponent<FreeTicketsTextReference>().theThing;
      MDebug.Log("gift text: " + freeTicketsObject);
      if (freeTicketsObject)
      {
        freeTicketsObject.SetActive(hasNotReceivedGoldenTickets);
      }
      EconomyController.save();
    }
  }
}
