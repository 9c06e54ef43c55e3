/*
 * Switches one level row between three mutually exclusive looks: unlocked, in progress or locked.
 * Each setter turns on exactly one of the three star objects and tints both the count and rank
 * labels with that state's colour, so whichever setter runs last decides the row's look.
 */
using UnityEngine;
using Ellavex;
using UnityEngine.UI;

public class AchievementLevelListing : MonoBehaviour
{
   public GameObject unlockedStar;
   public GameObject inProgressStar;
   public GameObject lockedStar;
   public Text countText;
   public Text rankText;
   public Color unlockedColor;
   public Color inProgressColor;
   public Color lockedColor;

   public void SetUnlocked()
   {
      unlockedStar.SetActive(true);
      inProgressStar.SetActive(false);
      lockedStar.SetActive(false);

      countText.color = unlockedColor;
      rankText.color = unlockedColor;
   }

   public void SetInProgress()
   {
      unlockedStar.SetActive(false);
      inProgressStar.SetActive(true);
      lockedStar.SetActive(false);

      countText.color = inProgressColor;
      rankText.color = inProgressColor;
   }

   public void SetLocked()
   {
      unlockedStar.SetActive(false);
      inProgressStar.SetActive(false);
      lockedStar.SetActive(true);

      countText.color = lockedColor;
      rankText.color = lockedColor;
   }
}
