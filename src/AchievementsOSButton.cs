/*
 * Drives the button that opens the platform achievement screen through Unity's Social API. If the
 * local user is not signed in, it asks to authenticate first. The checkAuthenticated callback then
 * opens the screen on success and refreshes the button art either way. On panel move-in the button
 * is hidden entirely for the Amazon marketplace. Otherwise it is refreshed immediately and again
 * on every UnpauseGameNotification, until panelWillMoveOut removes that observer.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsOSButton : MonoBehaviour
{
   public Button showAchievementOSButton;
   public Image iconImage;
   public Image buttonImage;

   [Header("Images to swap out for button activeness")]
   public Sprite activeButton;
   public Sprite inactiveButton;

   [Header("Images to swap out for platforms")]
   public Sprite iOSIcon;
   public Sprite iOSIconSignedIn;

   public Sprite androidIcon;
   public Sprite androidIconSignedIn;

   public Sprite amazonIcon;
   public Sprite amazonIconSignedIn;  

   public void tryToShowOsAchievementScreen()
   {
      if (!Social.localUser.authenticated)
      {
         // The screen opens only later, from checkAuthenticated, and only if sign-in succeeds.
         Social.localUser.Authenticate(checkAuthenticated);
      }
      else
      {
         AchievementController.showAchievementsUI();
      }
   }

   void panelWillMoveIn()
   {
      if (!Social.localUser.authenticated)
      {
         // Because checkAuthenticated is the callback here too, a successful sign-in during
         // move-in also opens the achievements screen.
         Social.localUser.Authenticate(checkAuthenticated);
      }

      // We don't want person to see the achievements screen for amazon game circle
      if (EnvironmentController.marketplace() == EnvironmentMarketplace.amazon)
      {
         // Returning early also skips registering the unpause observer below.
         showAchievementOSButton.gameObject.SetActive(false);
         return;
      }

      if (!Social.localUser.authenticated)
      {
         refreshButtons(false);
      }
      else
      {
         refreshButtons(true);
      }

      // Re-reads the sign-in state each time the game unpauses, so the icon follows changes made
      // while paused.
      NotificationServer.instance.addObserver(gameObject, "UnpauseGameNotification", delegate ()
      {
         if (!Social.localUser.authenticated)
         {
            refreshButtons(false);
         }
         else
         {
            refreshButtons(true);
         }
      });
   }

   void panelWillMoveOut()
   {
      NotificationServer.instance.removeObserver(gameObject, "UnpauseGameNotification");
   }

   void checkAuthenticated(bool authenticated)
   {
      if (authenticated)
      {
         AchievementController.showAchievementsUI();
         refreshButtons(true);
      }
      else
      {
         refreshButtons(false);
      }
   }

   /// <summary>
   /// The background sprite shows the active or inactive state. The icon is picked per marketplace
   /// in its signed-in or signed-out version. A marketplace outside these three leaves the icon
   /// sprite unchanged.
   /// </summary>
   public void refreshButtons(bool authenticated)
   {
      if (authenticated)
      {
         buttonImage.sprite = activeButton;

         if (EnvironmentController.marketplace() == EnvironmentMarketplace.apple)
         {
            iconImage.sprite = iOSIconSignedIn;
         }
         if (EnvironmentController.marketplace() == EnvironmentMarketplace.googlePlay)
         {
            iconImage.sprite = androidIconSignedIn;
         }
         if (EnvironmentController.marketplace() == EnvironmentMarketplace.amazon)
         {
            iconImage.sprite = amazonIconSignedIn;
         }
      }
      else
      {
         buttonImage.sprite = inactiveButton;

         if (EnvironmentController.marketplace() == EnvironmentMarketplace.apple)
         {
            iconImage.sprite = iOSIcon;
         }
         if (EnvironmentController.marketplace() == EnvironmentMarketplace.googlePlay)
         {
            iconImage.sprite = androidIcon;
         }
         if (EnvironmentController.marketplace() == EnvironmentMarketplace.amazon)
         {
            iconImage.sprite = amazonIcon;
         }
      }
   }
}
