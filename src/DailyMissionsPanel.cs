/*
 * Builds the month view of the daily missions calendar and its controller navigation. On move-in
 * it gathers the day cells once, takes local time from the cloud clock and lays out a month.
 * setBannersForMonth places days into a grid whose first column is Sunday and fills each cell with
 * the mission for that date. It also picks default and entry selections and rewires the links
 * between cells and the controls around the grid. The month buttons move one month at a time and
 * are disabled at the start month and the current month.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DailyMissionsPanel : SingletonMono<DailyMissionsPanel>, IVariableDefaultSelectable
{
  public Transform missionButtonsParent;
  public Transform weekRowsParent;
  public DailyMissionsCalendarButton testButton;
  public Button monthPreviousButton;
  public Button monthNextButton;
  public Text currentMonthText;

  /// <summary>
  /// timeNow is set only when cloud time is ready. Until then it keeps its default value.
  /// </summary>
  public DateTime timeNow;
  private DateTime currentlyDisplayedTime;
  /// <summary>
  /// When this is set, the calendar reopens on the date of the last mission shown in the detail
  /// panel. The flag is cleared after that single use.
  /// </summary>
  internal bool openOnLastDisplayedMission;

  public GUIStyle debugStyle;

  public GameObject headerText;

  public Selectable aboveGridSelectable;

  public Selectable belowGridSelectable;

  private List<DailyMissionsCalendarButton> activeButtons = new List<DailyMissionsCalendarButton>();
  private bool datesInitialised;


  private DailyMissionsCalendarButton[] missionButtons;
  public Selectable defaultSelectable { get; set; }

  /// <summary>
  /// inSetup is true from the start of move-in until three frames later.
  /// </summary>
  private bool inSetup;

  private void panelWillMoveIn()
  {
    inSetup = true;

    // Cells are gathered once, inactive ones included, and each is registered with this object's
    // PanelUINavigation. That component must be present.
    if (missionButtons == null && missionButtonsParent)
    {
      missionButtons = missionButtonsParent.GetComponentsInChildren<DailyMissionsCalendarButton>(true);

      PanelUINavigation navigation = GetComponent<PanelUINavigation>();
      for (int i = 0; i < missionButtons.Length; i++)
      {
        navigation.dynamicToggleSetParents.Add(missionButtons[i].transform);
      }
    }

    // Without cloud time no month is laid out, and the grid keeps whatever it showed before.
    if (CloudTime.IsReady())
    {
      timeNow = CloudTime.UtcTime().ToLocalTime();
      if (openOnLastDisplayedMission && DailyMissionDetailPanel.lastDisplayedMissionDate.HasValue)
      {
        currentlyDisplayedTime = DailyMissionDetailPanel.lastDisplayedMissionDate.Value;
      }
      else
      {
        currentlyDisplayedTime = timeNow.Date;
      }

      openOnLastDisplayedMission = false;
      datesInitialised = true;

      setBannersForMonth(currentlyDisplayedTime);
      setupDebugMission();
    }

    AnimationHelper.playAfterFrames(this, 3, () =>
    {
      inSetup = false;
    });
  }

  public void setBannersForMonth(DateTime display)
  {
    MDebug.Log("[DAILY MISSIONS] setting banners for display date: " + display.Year + "-" + display.Month + "-" + display.Day);

    // Display the right month name in the UI
    currentlyDisplayedTime = display;
    int daysInMonth = DateTime.DaysInMonth(display.Year, display.Month);

    // The clock is read again only when the month shown is timeNow's month, which keeps "today"
    // current for that view.
    if (timeNow.Month == display.Month && timeNow.Year == display.Year && CloudTime.IsReady())
    {
      timeNow = CloudTime.UtcTime().ToLocalTime();
    }

    DateTime firstDayOfMonth = new DateTime(display.Year, display.Month, 1);
    // DayOfWeek counts Sunday as 0. A month whose 1st is a Wednesday gives 3 here.
    int calendarDayOfWeek = (int)firstDayOfMonth.DayOfWeek;

    activeButtons.Clear();
    defaultSelectable = null;

    DailyMissionsCalendarButton selectableMissionDay = null;
    DailyMissionsCalendarButton selectableTodayMissionDay = null;

    if (missionButtons != null)
    {
      int lastActiveIndex = 0;
      int calendarIndex = 0;
      // displayDay starts below 1 so that the leading cells stay hidden. With a Wednesday start,
      // cells 0 to 2 get days -2 to 0 and are hidden, and cell 3 shows day 1.
      int displayDay = -calendarDayOfWeek + 1;
      for (; calendarIndex < missionButtons.Length; calendarIndex++, displayDay++)
      {
        if (displayDay < 1 || displayDay > daysInMonth)
        {
          missionButtons[calendarIndex].gameObject.SetActive(false);
          continue;
        }

        lastActiveIndex = calendarIndex;
        missionButtons[calendarIndex].gameObject.SetActive(true);
        activeButtons.Add(missionButtons[calendarIndex]);

        DateTime dateToShow = new DateTime(display.Year, display.Month, displayDay);

        // Every cell is emptied first, so a day that has no mission keeps nothing from another month.
        missionButtons[calendarIndex].setup(null, timeNow);
        if (SingletonMono<DailyMissionController>.instance.dailyMissionsByDate.ContainsKey(dateToShow))
        {
          DailyMission missionDay = SingletonMono<DailyMissionController>.instance.dailyMissionsByDate[dateToShow];
          missionButtons[calendarIndex].setup(missionDay, timeNow);

          // The first branch keeps the earliest unfinished mission up to today. The second is
          // overwritten each time, so it ends on the latest one.
          if (!selectableMissionDay && !missionDay.isCompleted && dateToShow <= timeNow.Date)
          {
            selectableMissionDay = missionButtons[calendarIndex];
          }
          if (!missionDay.isCompleted && dateToShow <= timeNow.Date)
          {
            selectableTodayMissionDay = missionButtons[calendarIndex];
          }

          // The first cell with a mission becomes the default. Today's cell replaces it if today
          // falls in this month.
          if (!defaultSelectable || dateToShow == timeNow.Date)
          {
            MDebug.Log("Daily missions panel setting default selectable for " + dateToShow, missionButtons[calendarIndex]);
            defaultSelectable = missionButtons[calendarIndex].GetComponentInChildren<Button>(true);
          }
        }
      }
      MDebug.Log("end button index: " + calendarIndex + "; day: " + displayDay);

      // The last week row shows only when a day reaches cell 28 or later. For example, a 30-day
      // month starting on a Saturday ends at cell 35.
      weekRowsParent.GetChild(weekRowsParent.childCount - 1).gameObject.SetActive(lastActiveIndex >= 28);

      //row 0 = above grid.
      //rows 1-6 = vertical items.
      //row 7 & 8 month prev/next / fill rows.(empty)
      //row 9 = below grid.

      for (int gridIndex = 0; gridIndex < missionButtons.Length; gridIndex++)
      {
        for (int buttonIndex = 0; buttonIndex < missionButtons[gridIndex].buttons.Length; buttonIndex++)
        {
          if (gridIndex < 35)
          {
            SetVerticalGridNav(missionButtons[gridIndex].buttons[buttonIndex], missionButtons[gridIndex + 7].buttons[buttonIndex]);
          }
          else
          {
            SetNav(missionButtons[gridIndex].buttons[buttonIndex], belowGridSelectable, MoveDirection.Down);
          }

          if (gridIndex < 41)
          {
            SetHorizontalGridNav(missionButtons[gridIndex].buttons[buttonIndex], missionButtons[gridIndex + 1].buttons[buttonIndex]);
          }
        }
      }

      // Going up from the top row leads to a month button: columns 0 to 3 go to previous, and
      // columns 4 to 6 go to next.
      for (int gridIndex = 6; gridIndex >= 0; gridIndex--)
      {
        for (int buttonIndex = 0; buttonIndex < missionButtons[gridIndex].buttons.Length; buttonIndex++)
        {
          Selectable adjacencyMonthSelectable = gridIndex <= 3 ? monthPreviousButton : monthNextButton;
          SetNav(missionButtons[gridIndex].buttons[buttonIndex], adjacencyMonthSelectable, MoveDirection.Up);
        }
      }

      // Going down from the month buttons lands on the earliest unfinished mission up to today.
      // When there is none, it jumps past the grid.
      if (selectableMissionDay)
      {
        SetNav(monthPreviousButton, selectableMissionDay.buttons[0], MoveDirection.Down);
        SetNav(monthNextButton, selectableMissionDay.buttons[0], MoveDirection.Down);
      }
      else
      {
        SetNav(monthPreviousButton, belowGridSelectable, MoveDirection.Down);
        SetNav(monthNextButton, belowGridSelectable, MoveDirection.Down);
      }

      if (selectableTodayMissionDay)
      {
        SetNav(belowGridSelectable, selectableTodayMissionDay.buttons[0], MoveDirection.Up);
      }
      else
      {
        SetNav(belowGridSelectable, aboveGridSelectable, MoveDirection.Up);
      }

      // These lines need at least one active cell. Every month provides one, since each has at
      // least 28 days.
      SetNav(activeButtons[activeButtons.Count - 1].buttons[0], belowGridSelectable, MoveDirection.Right); //ex. 27
      SetNav(activeButtons[0].buttons[0], aboveGridSelectable, MoveDirection.Left); //ex. 1
    }

    refreshAllButtons();

    displayPreviousMonthButton();
    displayNextMonthButton();

    currentMonthText.text = getMonthLoc(display.Month);

    UpdateInfo();
  }

  /// <summary>
  /// Navigation is a struct, so the copy is changed and then assigned back. Only the one direction
  /// passed in is replaced.
  /// </summary>
  void SetNav(Selectable origin, Selectable destination, MoveDirection direction)
  {
    Navigation nav = origin.navigation;
    if (direction == MoveDirection.Up)
    {
      nav.selectOnUp = destination;
    }
    if (direction == MoveDirection.Down)
    {
      nav.selectOnDown = destination;
    }
    if (direction == MoveDirection.Left)
    {
      nav.selectOnLeft = destination;
    }
    if (direction == MoveDirection.Right)
    {
      nav.selectOnRight = destination;
    }

    origin.navigation = nav;
  }

  /// <summary>
  /// Both ends of the link are set, so moving down and then up returns to the same cell.
  /// </summary>
  void SetVerticalGridNav(Selectable above, Selectable below)
  {
    Navigation aboveNav = above.navigation;
    Navigation belowNav = below.navigation;
    aboveNav.selectOnDown = below;
    belowNav.selectOnUp = above;

    above.navigation = aboveNav;
    below.navigation = belowNav;
  }

  /// <summary>
  /// Horizontal links run between neighbouring indices. Sunday cells therefore lead left to the
  /// previous row's Saturday.
  /// </summary>
  void SetHorizontalGridNav(Selectable left, Selectable right)
  {
    Navigation leftNav = left.navigation;
    Navigation rightNav = right.navigation;
    leftNav.selectOnRight = right;
    rightNav.selectOnLeft = left;

    left.navigation = leftNav;
    right.navigation = rightNav;
  }

  public void refreshAllButtons()
  {
    for (int i = 0; i < missionButtons.Length; i++)
    {
      missionButtons[i].refresh();
    }
  }

  private void panelWillMoveOut()
  {

  }

  public void goToPreviousMonth()
  {
    // Any exception, whether from AddMonths at the DateTime limits or from the layout, is logged
    // by its type name and swallowed.
    try
    {
      DateTime newDate = currentlyDisplayedTime.AddMonths(-1);
      setBannersForMonth(newDate);
      return;
    }
    catch (Exception e)
    {
      MDebug.Log("Couldn't navigate to previous month! Exception: " + e.GetType().Name);
    }
  }

  public void goToNextMonth()
  {
    try
    {
      DateTime newDate = currentlyDisplayedTime.AddMonths(1);
      setBannersForMonth(newDate);
      return;
    }
    catch (Exception e)
    {
      MDebug.Log("Couldn't navigate to next month! Exception: " + e.GetType().Name);
    }
  }

  private void displayPreviousMonthButton()
  {
    string missionsStartString = EnvironmentController.stringForKey("start_daily_missions");
    // The start date is parsed with the current culture. Only the exact start month disables the
    // previous button.
    DateTime missionsStartTime = Convert.ToDateTime(missionsStartString);
    if (missionsStartTime.Month == currentlyDisplayedTime.Month && missionsStartTime.Year == currentlyDisplayedTime.Year)
    {
      monthPreviousButton.interactable = false;
    }
    else
    {
      monthPreviousButton.interactable = true;
    }
  }

  private void displayNextMonthButton()
  {
    // The next button is disabled while the calendar shows the month timeNow falls in.
    if (currentlyDisplayedTime.Month == timeNow.Month && currentlyDisplayedTime.Year == timeNow.Year)
    {
      monthNextButton.interactable = false;
    }
    else
    {
      monthNextButton.interactable = true;
    }
  }

  private void setupDebugMission()
  {
    if (!testButton) return;

    // The test cell appears only when showQAPanel is set. It holds the controller's test mission
    // and shows "(T)" instead of a day number.
    if (EnvironmentController.boolForKey("showQAPanel"))
    {
      testButton.gameObject.SetActive(true);
      testButton.mission = SingletonMono<DailyMissionController>.instance.testMission;
      testButton.setup(SingletonMono<DailyMissionController>.instance.testMission, timeNow);
      testButton.dayNumberText.text = "(T)";
    }
    else
    {
      testButton.gameObject.SetActive(false);
    }
  }

  protected void UpdateInfo()
  {

  }

  public void PrevDay()
  {

  }

  public void NextDay()
  {

  }

  /// <summary>
  /// Maps 1 to 12 onto localisation keys, where September uses "sept". Any other number looks up
  /// the bare "month_" key.
  /// </summary>
  public static string getMonthLoc(int month)
  {
    string returnLoc = "month_";
    switch (month)
    {
      case 1:
        returnLoc += "jan";
        break;
      case 2:
        returnLoc += "feb";
        break;
      case 3:
        returnLoc += "mar";
        break;
      case 4:
        returnLoc += "apr";
        break;
      case 5:
        returnLoc += "may";
        break;
      case 6:
        returnLoc += "jun";
        break;
      case 7:
        returnLoc += "jul";
        break;
      case 8:
        returnLoc += "aug";
        break;
      case 9:
        returnLoc += "sept";
        break;
      case 10:
        returnLoc += "oct";
        break;
      case 11:
        returnLoc += "nov";
        break;
      case 12:
        returnLoc += "dec";
        break;
      default:
        break;
    }
    return LocalizationController.stringForKey(returnLoc);
  }

  public void ShowInfo()
  {
    GameController.instance.showPanelWithName("DailyMissionsInfoPanel", 0.1f);
    GameController.instance.hidePanelWithName("DailyMissionsBackButton");
    headerText.SetActive(false);
  }

  public void hideInfo()
  {
    // The back button that comes back depends on whether the detail panel is still showing.
    if (GameController.instance.interfacePanels.panelIsShowing("DailyMissionDetailPanel"))
    {
      GameController.instance.showPanelWithName("DailyMissionDetailBackButton", 0.1f);
    }
    else
    {
      GameController.instance.showPanelWithName("DailyMissionsBackButton", 0.1f);
    }
    GameController.instance.hidePanelWithName("DailyMissionsInfoPanel");
    headerText.SetActive(true);
  }
}
