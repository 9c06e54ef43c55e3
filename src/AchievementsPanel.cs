/*
 * Runs the achievements scroll screen on top of the inherited ScrollPanel. On move-in it collects
 * its child rows and progress dots once. Over the next few frames it fills the list, focuses the
 * first entry and snaps to the current one. UpdateInfo redraws the per-level rows, progress dots
 * and streak dots for whichever entry has focus. CheckForUnclaimedReward is a coroutine that
 * grants tickets for each unlocked, unclaimed level and plays a scroll-and-explode sequence per
 * group. The shared static showingRewards flag keeps that sequence from running twice at once and
 * blocks ShowInfo while it is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class AchievementsPanel : ScrollPanel<AchievementListing, AchievementsPanel>
{
   public Color bannerCompletedTint;
   public float achievementRewardPause;
   public Text descriptionText;
   public Text currProgressText;
   public Text streakProgressText;

   /// <summary>
   /// Row i shows level i+1. Rows beyond the focused group's level count stay hidden.
   /// </summary>
   public AchievementLevelListing[] levelListings;

   public Button backButton;
   public RawImage coinExplodeOverlay;

   public static bool isShowing { get; private set; }

   public Transform listParent;
   public Transform dotsParent;
   public Transform streakDotsParent;

   List<Image> dots = new List<Image>();
   List<Image> streakDots = new List<Image>();
   public GameObject headerText;
   public GameObject streakInfo;

   void panelWillMoveIn()
   {
      // inSetup stays true until the fourth frame below, covering both the populate and snap
      // steps.
      inSetup = true;
      isShowing = true;
      if (!sizesInitialised)
      {
         InitialiseSizes();

         // collect the little "journey" dots
         for (int i = 0; i < dotsParent.childCount; i++)
         {
            dots.Add(dotsParent.GetChild(i).GetComponent<Image>());
         }

         for (int i = 0; i < streakDotsParent.childCount; i++)
         {
            streakDots.Add(streakDotsParent.GetChild(i).GetComponent<Image>());
         }

         // collect the pre-existing list items
         for (int i = 0; i < listParent.childCount; i++)
         {
            // Child order must match AchievementController's group order, because PopulateList
            // binds listEntries[i] to achievementGroups[i] and the reward check scrolls to the
            // group index.
            listEntries.Add(listParent.GetChild(i).GetComponent<AchievementListing>());
         }
      }

      // Steps are staggered: populate and focus on the next frame, snap after 2 frames, and clear
      // inSetup after 4. The padding is half the viewport height.
      AnimationHelper.playOnNextFrame(this, () =>
      {
         paddingHeight = scrollRect.viewport.rect.height * 0.5f;
         PopulateList();

         FocusOnEntry(listEntries[0]);
      });
      
      AnimationHelper.playAfterFrames(this, 2, () =>
      {
         SnapToEntry(currentEntryIndex);
      });

      AnimationHelper.playAfterFrames(this, 4, () =>
      {
         inSetup = false;
      });

      // On a first visit, showingRewards is raised so no reward check or early ShowInfo can run.
      // The flag is saved, and after 0.5 s the info panel opens. Claiming then waits until that
      // panel is dismissed.
      if (MathfExtensions.parseBool(EconomyController.playerStringForKey("hasViewedAchievements")) == false)
      {
         backButton.interactable = false;
         showingRewards = true;
         EconomyController.setPlayerStringForKey("hasViewedAchievements", "true");
         AnimationHelper.playAfterDelay(this, 0.5f, () =>
         {
            showingRewards = false;
            backButton.interactable = true;

            ShowInfo();
         });
      }
      else
      {
         StartCoroutine(CheckForUnclaimedReward());
      }

      // Any unlock while the screen is open re-runs the claim check. A call that arrives
      // mid-sequence is dropped, not queued.
      NotificationServer.instance.addObserver(gameObject, "AchievementUnlockedNotification", delegate()
      {
         StartCoroutine(CheckForUnclaimedReward());
      });

      SegmentController.openedAchievementScreen();

      SingletonMono<ControllerSupportManager>.instance.InputTypeChanged += UpdateScrollbarVisibility;
      UpdateScrollbarVisibility(SingletonMono<ControllerSupportManager>.instance.LastInputType);
   }

   internal static bool showingRewards = false;
   IEnumerator CheckForUnclaimedReward(float delay = 0.5f)
   {
      // If a sequence is already running, this returns at once and does not touch the back button.
      if (showingRewards)
         yield break;

      showingRewards = true;

      var awardAmount = EnvironmentController.intForKey("goldenTickersToAwardForAchievement");
      for (var groupIndex = 0; groupIndex < SingletonMono<AchievementController>.instance.achievementGroups.Count; groupIndex++)
      {
         var group = SingletonMono<AchievementController>.instance.achievementGroups[groupIndex];
         var count = 0;
         var newLevel = 0;
         // Every unclaimed level in a group is granted now, before any animation. For example,
         // with awardAmount 2 and levels 1 and 3 unclaimed, count is 4 and newLevel is 3.
         for (int i = 1; i <= group.levels.Count; i++)
         {
            if (group.LevelUnlocked(i) && !group.GotTicketForLevel(i))
            {
               count += awardAmount;
               newLevel = i;

               group.GrantTicketForLevel(i);

               SegmentController.achievementWasClaimed();
            }
         }

         // Groups are handled one after another. Each group with a reward gets its own delay,
         // scroll and explosion. The back button stays disabled throughout.
         if (count > 0)
         {
            backButton.interactable = false;

            yield return new WaitForSeconds(delay);

            listEntries[groupIndex].HighlightUnlock(newLevel);

            ScrollToEntry(groupIndex);
            yield return new WaitForSeconds(snapDuration);

            // Without a BonusCoinExploder in the scene, the explosion is skipped but the sound
            // still plays.
            var bonusExploder = FindObjectOfType<BonusCoinExploder>();

            if (bonusExploder != null)
            {
               coinExplodeOverlay.gameObject.SetActive(true);
               var done = false;
               bonusExploder.explodeTickets(count, () => { done = true; });

               coinExplodeOverlay.texture = bonusExploder.displayTexture;

               // Polled each frame until explodeTickets invokes its completion callback. The
               // overlay meanwhile shows the exploder's displayTexture.
               while (!done)
                  yield return null;

               coinExplodeOverlay.gameObject.SetActive(false);
            }

            SoundController.playSoundEvent(SoundEventType.ticketReward);
         }
      }

      // Reached after all groups are processed, re-enabling the back button and allowing the next
      // check.
      backButton.interactable = true;
      showingRewards = false;
   }

   public void DismissReward()
   {
      GameController.instance.hidePanelWithName("AchievementRewardPanel");
      StartCoroutine(CheckForUnclaimedReward());
   }

   public void DismissInfoPanel()
   {
      GameController.instance.hidePanelWithName("AchievementsInfoPanel");
      GameController.instance.showPanelWithName("AchievementsBackButton");
      StartCoroutine(CheckForUnclaimedReward());
   }

   void panelDidMoveIn()
   {
      SingletonMono<AchievementController>.instance.SyncAchievements();
   }

   void panelWillMoveOut()
   {
      isShowing = false;
      NotificationServer.instance.removeObserver(gameObject, "AchievementUnlockedNotification");
      SingletonMono<ControllerSupportManager>.instance.InputTypeChanged -= UpdateScrollbarVisibility;
   }

   public void PopulateList()
   {
      var achievements = SingletonMono<AchievementController>.instance.achievementGroups;

      // Entries beyond the number of groups are hidden. Groups beyond the number of entries are
      // not shown.
      for (int i = 0; i < listEntries.Count; i++)
      {
         if (i < achievements.Count)
         {
            listEntries[i].gameObject.SetActive(true);
            var group = achievements[i];
            listEntries[i].achievementGroup = group;
            listEntries[i].setup(i);

            if (group.allLevelsComplete)
            {
               listEntries[i].setBannerColours(bannerCompletedTint);
            }
            else
            {
               listEntries[i].setBannerColours(bannerGrey);
            }
         }
         else
         {
            listEntries[i].gameObject.SetActive(false);
         }
      }

      // activeListings is rebuilt from whichever content children are active, in child order.
      activeListings.Clear();
      for (int i = 0; i < scrollRect.content.transform.childCount; i++)
      {
         if (scrollRect.content.transform.GetChild(i).gameObject.activeSelf)
         {
            activeListings.Add(scrollRect.content.transform.GetChild(i).GetComponent<AchievementListing>());
         }
      }

      // Each listing past the first adds one banner height to a viewport-tall base. For example, 5
      // listings with bannerHeight 100 and a viewport of 800 give a height of 1200.
      scrollRect.content.sizeDelta = new Vector2(0, (activeListings.Count - 1) * bannerHeight + scrollRect.viewport.rect.height);

      UpdateInfo();
   }

   protected override void UpdateInfo()
   {
      // Every row is hidden first, so rows for levels the focused group lacks stay hidden.
      for (int i = 0; i < levelListings.Length; i++)
      {
         levelListings[i].gameObject.SetActive(false);
      }

      if (focusedEntry && focusedEntry.achievementGroup != null)
      {
         var group = focusedEntry.achievementGroup;
         var displayedLevels = group.levels;

         var displayedLevelCount = Mathf.Min(displayedLevels.Count, levelListings.Length);
         var currentLevel = focusedEntry.achievementGroup.currentLevel;

         descriptionText.text = group.LocalizedDescription(currentLevel);

         for (int i = 0; i < displayedLevelCount; i++)
         {
            levelListings[i].gameObject.SetActive(true);

            int progress = group.ProgressForLevel(i + 1);
            // A finished group shows every row as full, whatever ProgressForLevel returns.
            if (group.allLevelsComplete)
            {
               progress = group.levels[i].requiredScore;
            }

            levelListings[i].countText.text = progress + " / " + group.levels[i].requiredScore;
            // Escort scores are shown in whole minutes using integer division, matched
            // case-insensitively. For example, 150 / 300 is shown as "2 / 5".
            if (group.scoreID.ToLower() == "escortseconds")
            {
               levelListings[i].countText.text = (progress / 60) + " / " + (group.levels[i].requiredScore / 60);
            }

            if (currentLevel == i + 1)
            {
               currProgressText.text = levelListings[i].countText.text;
            }

            // The rank label is hidden when only one level is shown.
            levelListings[i].rankText.gameObject.SetActive(displayedLevelCount > 1);

            if (group.LevelUnlocked(i + 1))
            {
               levelListings[i].SetUnlocked();
            }
            else
            {
               if (currentLevel == i + 1)
               {
                  levelListings[i].SetInProgress();
               }
               else
               {
                  levelListings[i].SetLocked();
               }
            }
         }

         int tickerProgress = group.ProgressForLevel(currentLevel);
         // Indexes levels at currentLevel - 1, so currentLevel must be between 1 and the level
         // count.
         int tickerGoal = group.levels[currentLevel - 1].requiredScore;
         // At most one dot per point of the goal, capped by how many dots exist.
         int tickerCount = Mathf.Min(tickerGoal, dots.Count);
         for (int i = 0; i < dots.Count; i++)
         {
            dots[i].gameObject.SetActive(i < tickerCount);
         }

         // Progress is mapped from the range 1..tickerGoal onto 1..tickerCount and truncated. Dots
         // at indices below the result turn white and the rest turn black.
         int tickerProgressCount = (int)MathfExtensions.Map((float)tickerProgress, 1.0f, (float)tickerGoal, 1.0f, (float)tickerCount);

         if (group.allLevelsComplete)
         {
            tickerProgressCount = tickerCount;
         }

         for (int i = 0; i < dots.Count; i++)
         {
            dots[i].color = i < tickerProgressCount ? Color.white : Color.black;
         }

         // The streak display appears only for groups that show a streak and are not yet finished.
         bool isStreakActive = group.showCurrentStreak && !group.allLevelsComplete;
         streakInfo.SetActive(isStreakActive);

         if (isStreakActive)
         {
            int currentStreakCount = Mathf.Min(tickerGoal, streakDots.Count);
            for (int i = 0; i < streakDots.Count; i++)
            {
               streakDots[i].gameObject.SetActive(i < currentStreakCount);
            }

            // The streak is scaled onto the main dot count, not onto the streak dot count.
            int streakTickerCount = (int)MathfExtensions.Map((float)group.currentStreak, 1.0f, (float)tickerGoal, 1.0f, (float)tickerCount);

            for (int i = 0; i < streakDots.Count; i++)
            {
               streakDots[i].color = i < streakTickerCount ? Color.white : Color.black;
            }

            streakProgressText.text = group.currentStreak.ToString();
         }
      }
   }

   protected override void SetEntryFocus(AchievementListing entry)
   {
      entry.setFocusColours(focusColor);
   }

   public override void ShowInfo()
   {
      // Suppressed during the first-visit delay and during reward sequences.
      if (showingRewards)
         return;

      GameController.instance.showPanelWithName("AchievementsInfoPanel");
      GameController.instance.hidePanelWithName("AchievementsBackButton");
      headerText.SetActive(false);
   }

   public void hideInfo()
   {
      GameController.instance.showPanelWithName("AchievementsBackButton");
      GameController.instance.hidePanelWithName("AchievementsInfoPanel");

      // Closing the info panel resumes the claim check that the first visit deferred.
      StartCoroutine(CheckForUnclaimedReward());

      headerText.SetActive(true);
   }
}
