/*
 * Shows one daily mission as a banner and lets the player play it or pay to unlock it. setup and
 * setupAsUnavailable fill the text and the ticket image. playMission prepares the mission and
 * starts it after a short delay, and unlockMission takes coins before calling it. The colour
 * methods keep the previous colours, so revertFocus can undo a focus highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class DailyMissionsBanner : MonoBehaviour, IScrollListing
{
  public DailyMission mission;

  public Text dayNumberText;
  public Text missionText;
  public GameObject ticketImage;
  public GameObject focusImage;

  [Header("Images for the banners")]
  public Image dateBannerImage;
  public Image bannerImage;

  Color lastDateColour;
  Color lastBannerColour;

  internal bool visible;
  internal LayoutElement layoutElement;
  internal int day;

  public RectTransform rectTransform { get; private set; }

  public void Awake()
  {
    layoutElement = GetComponent<LayoutElement>();
    // The "as" cast leaves rectTransform null if this object has no RectTransform.
    rectTransform = transform as RectTransform;
  }

  public void playMission()
  {
    mission.setupMission();
    NotificationServer.instance.postNotification("FirstPlayerInputNotification");
    // The delayed start is scheduled on EconomyController.instance rather than on this banner.
    AnimationHelper.playAfterDelay(EconomyController.instance, 0.1f, () =>
    {
      GameController.instance.setupPlayerForDailyMission();
      GameController.instance.startDailyMission(mission);
    });
  }

  public void unlockMission()
  {
    int cost = EnvironmentController.intForKey("costToUnlockMission");
    // If the wallet is short, nothing is spent and the mission does not start. For example, a
    // wallet of 40 against a cost of 50 returns here.
    if (EconomyController.playerWallet() < cost)
    {
      return;
    }
    EconomyController.incrementWallet(-cost);
    // The unlocked flag is written under the mission's own key before playMission runs.
    EconomyController.setPlayerStringForKey(mission.unlockedStateKey, "true");
    playMission();
    ShootySkiesAnalyticsController.instance.logEventUnlockedMission(cost);
  }

  public void setup()
  {
    // A completed mission shows the success text and the ticket, then returns early, so visible
    // keeps whatever value it had.
    if (mission.isCompleted)
    {
      missionText.text = LocalizationController.stringForKey("mission_end_success");
      ticketImage.SetActive(true);
      return;
    }

    ticketImage.SetActive(false);
    missionText.text = mission.objective.localizedName;
    visible = true;
  }

  public void setBannerColours(Color dateColour, Color bannerColour)
  {
    dateBannerImage.color = dateColour;
    bannerImage.color = bannerColour;

    lastDateColour = dateColour;
    lastBannerColour = bannerColour;
  }

  /// <summary>
  /// The current colours are saved before the focus colours are set. Calling this twice in a row
  /// therefore saves the focus colours, and revertFocus brings those back.
  /// </summary>
  public void setFocusColours(Color dateColour, Color bannerColour)
  {
    lastDateColour = dateBannerImage.color;
    lastBannerColour = bannerImage.color;

    dateBannerImage.color = dateColour;
    bannerImage.color = bannerColour;
  }

  public void revertFocus()
  {
    dateBannerImage.color = lastDateColour;
    bannerImage.color = lastBannerColour;
  }

  public void setupAsUnavailable()
  {
    ticketImage.SetActive(false);
    missionText.text = "???";
    visible = false;
  }
}
