/*
 * Draws one achievement group as a scroll-list row. The bound achievementGroup must be set before
 * setup runs; setup fills the name, number, icon and per-level stars. The focus methods swap the
 * banner colour, text size and icon visibility and later restore them. lastBannerColour is the
 * state these methods share.
 */
using UnityEngine;
using Prime31;
using Ellavex;
using UnityEngine.UI;

public class AchievementListing : MonoBehaviour, IScrollListing
{
   public Text achievementText;
   public Text numberText;
   public int normalTextSize;
   public int focusedTextSize;
   public GameObject completeImage;
   public GameObject focusImage;
   public GameObject[] starParents;
   public GameObject[] inProgressStars;
   public GameObject[] unlockedStars;

   public RectTransform rectTransform { get; private set; }

   public Image bannerImage;
   public Image icon;

   Color lastBannerColour;

   internal LayoutElement layoutElement;

   internal AchievementGroup achievementGroup;

   public void Awake()
   {
      // Cached once so the scroll panel can read layout size and position without repeated
      // lookups.
      layoutElement = GetComponent<LayoutElement>();
      rectTransform = transform as RectTransform;
   }

   //setup the number of stars and confirm if the level is unlocked 
   public void setup(int num)
   {
      achievementText.text = achievementGroup.LocalizedName(1);
      // num is zero-based, so the first row displays "1".
      numberText.text = (num + 1).ToString();

      var currentLevel = achievementGroup.currentLevel;

      icon.sprite = achievementGroup.icon;

      for (var i = 0; i < inProgressStars.Length; i++)
      {
         // Stars beyond the group's level count are hidden. Their child stars are skipped and keep
         // whatever state they had.
         starParents[i].SetActive(i < achievementGroup.levels.Count);
         if (!starParents[i].activeSelf)
            continue;

         unlockedStars[i].SetActive(achievementGroup.LevelUnlocked(i + 1));
         // Star i maps to level i+1. The in-progress star lights only on the current level and
         // only once some progress exists. For example, with currentLevel 2 and progress 0, star 1
         // stays dark.
         inProgressStars[i].SetActive(currentLevel == i + 1 && achievementGroup.ProgressForLevel(i + 1) > 0);
      }
   }

   public void setBannerColours(Color bannerColour)
   {
      bannerImage.color = bannerColour;
      // Also recorded so that a later revertFocus returns to this colour.
      lastBannerColour = bannerColour;
   }

   public void setFocusColours(Color bannerColour)
   {
      // The colour is saved before it is overwritten, so revertFocus can restore the pre-focus
      // banner colour.
      lastBannerColour = bannerImage.color;
      bannerImage.color = bannerColour;
      achievementText.resizeTextMaxSize = numberText.resizeTextMaxSize = focusedTextSize;
      icon.gameObject.SetActive(true);
   }

   public void revertFocus()
   {
      bannerImage.color = lastBannerColour;
      achievementText.resizeTextMaxSize = numberText.resizeTextMaxSize = normalTextSize;
      icon.gameObject.SetActive(false);
   }

   //when we haven't gotten the achievement
   public void setupAsUnavailable()
   {
      achievementText.text = "???";
   }

   //when we unlock the achievement
   public void HighlightUnlock(int level)
   {
   }

   void addObservers()
   {
   }

   void removeObservers()
   {
   }
}
