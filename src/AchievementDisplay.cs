/*
 * Shows one achievement award on a banner, taking its data from the static achievementToShow slot
 * that other code fills. panelWillMoveIn consumes that slot and clears it, and panelDidMoveOut
 * resets isShowing and posts AchievementDisplayFinishedNotification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplay : MonoBehaviour
{

   public static AchievementDisplayData? achievementToShow;
   public static bool isShowing;
   public Text nameText;
   public GameObject[] starParents;
   public GameObject[] unlockedStars;

   public void panelWillMoveIn()
   {
      // If the slot is empty, nothing is drawn and isShowing stays false.
      if (achievementToShow == null)
      {
         MDebug.LogError("No achievement data to show!");
         return;
      }

      isShowing = true;

      var showing = achievementToShow.Value;

      MDebug.Log("showing reward for group: " + showing.group.id);

      nameText.text = showing.group.LocalizedName(showing.level);

      updateDots(showing.level, showing.group.levels.Count);

      // Clearing the slot after use means the next move-in logs an error instead of showing the
      // same award again.
      achievementToShow = null;
   }

   public void panelDidMoveOut()
   {
      isShowing = false;
      NotificationServer.instance.postNotification("AchievementDisplayFinishedNotification");
   }

   private void updateDots(int achievementLevel, int numDots)
   {
      // Star i stands for level i+1. For level 2 in a 3-level group: stars 0–2 are visible and 0–1
      // are filled. starParents must be at least as long as unlockedStars.
      for (var i = 0; i < unlockedStars.Length; i++)
      {
         starParents[i].SetActive(i < numDots);
         if (!starParents[i].activeSelf)
            continue;
         unlockedStars[i].SetActive(i < achievementLevel);
      }
   }
}
