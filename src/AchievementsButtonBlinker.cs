/*
 * Counts claimable rewards and shows the total on a badge. A claimable reward is an achievement
 * level that is unlocked but has no ticket granted yet. While that count is positive, the button
 * cycles through its sprites until the panel moves out, when all coroutines stop and the badge
 * hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class AchievementsButtonBlinker : MonoBehaviour
{

   public Image theButtonImage;
   public Sprite[] sprites;
   public GameObject badge;
   public float fps = 3;
   public Text badgeCount;

   public void panelDidMoveIn()
   {
      // With no sprites, there is no badge and no blinking, because blinky would index an empty
      // array.
      if (sprites.Length == 0)
      {
         return;
      }

      int numAchIvementToShow = 0;

      for (int i = 0; i < SingletonMono<AchievementController>.instance.achievementGroups.Count; i++)
      {
         AchievementGroup ag = SingletonMono<AchievementController>.instance.achievementGroups[i];

         // Levels are numbered from 1, so j runs up to and including levels.Count.
         for (int j = 1; j <= ag.levels.Count; j++)
         {
            if (ag.LevelUnlocked(j) && !ag.GotTicketForLevel(j))
            {
               numAchIvementToShow ++;
            }

         }

      }

      if (numAchIvementToShow > 0)
      {
         badge.SetActive(true);
         badgeCount.text = numAchIvementToShow.ToString();
         StartCoroutine(blinky());
      }
   }

   IEnumerator blinky()
   {
      int index = 0;
      // Loops until StopAllCoroutines in panelDidMoveOut. The index wraps to 0 so the frames
      // repeat.
      while (true)
      {
         if (index >= sprites.Length)
         {
            index = 0;
         }

         theButtonImage.sprite = sprites[index];
         index++;

         // fps is frames per second. At the default of 3, each sprite stays for about 0.33
         // seconds.
         yield return new WaitForSeconds(1.0f / (float)fps);
      }
   }

   public void panelDidMoveOut()
   {
      StopAllCoroutines();
      badge.SetActive(false);
   }
}
