/*
 * Draws one day cell of the mission calendar. setup stores the mission and the time to compare
 * against, and refresh reads both, so setup comes first. refresh picks a single state, shows only
 * the image groups for that state, and makes the cell's buttons pressable only when the state is
 * locked, unlocked or today. ShowInfo opens the detail panel for the stored mission.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionsCalendarButton : MonoBehaviour
{
  private enum MissionState
  {
    Locked = 0,
    Unlocked = 1,
    Completed = 2,
    Today = 3,
    Future = 4
  }

  public Text dayNumberText;

  public GameObject[] lockedImages;
  public GameObject[] unlockedImages;
  public GameObject[] completedImages;
  public GameObject[] todayImages;
  public GameObject[] inFutureImages;

  public GameObject highlightImage;

  internal DailyMission mission;
  internal int day;


  public Button[] buttons
  {
    get
    {
      // The children are searched once, inactive ones included, and the result is cached. Buttons
      // added later are not picked up.
      _buttons = _buttons ?? GetComponentsInChildren<Button>(true);
      return _buttons;
    }
  }

  private Button[] _buttons;
  DateTime currentTime;

  public void setup(DailyMission mission, DateTime currentTime)
  {
    this.currentTime = currentTime;

    // A null mission empties the cell, which then shows as a future day that cannot be pressed.
    this.mission = mission;
    if (mission != null)
    {
      day = mission.date.Day;
      dayNumberText.text = day.ToString();
    }
    else
    {
      dayNumberText.text = "--";
    }
  }

  public void refresh()
  {
    // Locked remains when a mission exists but none of the checks below match, for example a past
    // day that is neither unlocked nor completed.
    MissionState missionState = MissionState.Locked;

    if (mission == null)
    {
      missionState = MissionState.Future;
    }
    else
    {
      // The checks run in order, and each match overwrites the one before. A future date beats
      // unlocked, and completed beats everything: a completed mission dated today ends as
      // Completed.
      if (mission.isUnlocked)
      {
        // Show Played/Unplayed State
        missionState = MissionState.Unlocked;
      }

      if (mission.date.Date == currentTime.Date)
      {
        // Show Today State
        missionState = MissionState.Today;
      }

      if (mission.date.Date > currentTime.Date)
      {
        // SHow Future state
        missionState = MissionState.Future;
      }

      if (mission.isCompleted)
      {
        // Show Completed State
        missionState = MissionState.Completed;
      }
    }

    // These groups are switched off here and then set again by the loops below, which decide the
    // final state.
    for (int i = 0; i < lockedImages.Length; i++)
    {
      lockedImages[i].SetActive(false);
    }

    for (int i = 0; i < unlockedImages.Length; i++)
    {
      unlockedImages[i].SetActive(false);
    }

    for (int i = 0; i < todayImages.Length; i++)
    {
      todayImages[i].SetActive(false);
    }

    for (int i = 0; i < lockedImages.Length; i++)
    {
      lockedImages[i].SetActive(missionState == MissionState.Locked);
    }

    for (int i = 0; i < unlockedImages.Length; i++)
    {
      unlockedImages[i].SetActive(missionState == MissionState.Unlocked);
    }

    for (int i = 0; i < completedImages.Length; i++)
    {
      completedImages[i].SetActive(missionState == MissionState.Completed);
    }

    for (int i = 0; i < todayImages.Length; i++)
    {
      todayImages[i].SetActive(missionState == MissionState.Today);
    }

    for (int i = 0; i < inFutureImages.Length; i++)
    {
      inFutureImages[i].SetActive(missionState == MissionState.Future);
    }

    // The highlight shows only for Locked, Unlocked and Today. The buttons copy its own active
    // flag, so Completed, Future and empty cells cannot be pressed.
    highlightImage.SetActive((missionState != MissionState.Completed) && (missionState != MissionState.Future));
    for (int i = 0; i < buttons.Length; i++)
    {
      buttons[i].interactable = highlightImage.activeSelf;
    }
  }

  public void ShowInfo()
  {
    GameController.instance.hidePanelWithName("DailyMissionsBackButton");
    // A mission must be set here, because empty cells have their buttons disabled by refresh. The
    // detail panel is told the mission is playable when it is unlocked or dated today, and is not
    // completed.
    GameController.instance.interfacePanels.panelWithName("DailyMissionDetailPanel").GetComponent<DailyMissionDetailPanel>().ShowMissionDetails(mission, currentTime, (mission.isUnlocked || (mission.date.Date == currentTime.Date)) && !mission.isCompleted);
    GameController.instance.showPanelWithName("DailyMissionDetailPanel", 0f);
    GameController.instance.showPanelWithName("DailyMissionDetailBackButton", 0.1f);
    // The calendar's default selectable becomes this cell's first button.
    SingletonMono<DailyMissionsPanel>.instance.defaultSelectable = buttons[0];
  }
}
