/*
 * Shows progress toward a daily mission's goal score as a row of dots with a playhead. bootstrap
 * must run first so that grabObjective gets its notification. grabObjective copies the mission,
 * objective, score and play state. panelWillMoveIn paints the starting point, and panelDidMoveIn
 * animates from there to the new score. At the end, the controller either brings in the completed
 * banner or saves the cumulative score.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionsProgressController : MonoBehaviour
{
  public Transform playhead;
  public Text unlockPointsLabel;
  public Text currentPointsLabel;
  /// <summary>
  /// unlockPoints is the goal score, currentPoints is the value painted, and progress is the score
  /// copied from the objective.
  /// </summary>
  public int unlockPoints;
  public int currentPoints;
  public int progress;

  [Header("Dots")]
  public Transform dotsHolder;
  List<Image> dots = new List<Image>();

  public AnimationCurve boxMoveTimeCurve;

  Transform leftDot;
  Transform rightDot;

  [Header("Colours")]
  public Color completedColor = Color.white;
  public Color incompleteColor = Color.black;

  public PanelMover completedMissionBanner;

  private bool didStart;
  private Objective objective;
  private DailyMission mission;
  private ObjectivePlayState grabbedPlayState;

  /// <summary>
  /// Progress in thousandths from the last tick sound, used so that sounds play only when it
  /// changes.
  /// </summary>
  public int lastTick;

  public void bootstrap()
  {
    NotificationServer.instance.addObserver(gameObject, "DailyMissionsProgressControllerGrabInfo", grabObjective);
  }

  public void gatherDots()
  {
    dots.Clear();

    for (int i = 0; i < dotsHolder.childCount; i++)
    {
      if (i == 0)
      {
        leftDot = dotsHolder.GetChild(i);
      }

      if (i == dotsHolder.childCount - 1)
      {
        rightDot = dotsHolder.GetChild(i);
      }

      Image image = dotsHolder.GetChild(i).gameObject.GetComponent<Image>();
      if (image != null)
      {
        dots.Add(image);
      }
    }
  }

  public void panelWillMoveIn()
  {
    // Without grabbed data, the child PanelMover cancels its move-in.
    if (objective == null || mission == null)
    {
      PanelMover mover = gameObject.GetComponentInChildren<PanelMover>();
      if (mover != null)
      {
        mover.cancelMoveIn();
      }
      return;
    }

    // didStart makes the stored points load once per controller. Later move-ins keep the
    // currentPoints left by the last animation.
    if (!didStart)
    {
      gatherDots();
      currentPoints = 0;

      if (mission.objective.cumulativeScore)
      {
        // The key joins the unpadded year, month and day with the objective name. The same format
        // is used when saving at the end of startMachine.
        string key = "DailyMissionCumulativeScoreProgress" + mission.date.Year + "-" + mission.date.Month + "-" + mission.date.Day + "-" + objective.name;
        currentPoints = EconomyController.playerIntForKey(key, 0);
      }
      didStart = true;
    }
    unlockPoints = mission.objective.goalScore;

    AnimationHelper.playAfterDelay(this, 0.1f, () =>
    {
      paintDots((float)currentPoints / unlockPoints);
    });

    MDebug.LogChatreuse("the current points are " + currentPoints + " and the progress is " + progress + " and the unlock points are " + unlockPoints);
  }

  public void panelDidMoveIn()
  {
    paintDots((float)currentPoints / unlockPoints);

    // The animation needs grabbed data and a positive goal. Otherwise only the paint above
    // happens.
    if (objective == null || mission == null ) return;
    if (unlockPoints <= 0) return;

    startMachine();
  }

  public void grabObjective()
  {
    mission = SingletonMono<DailyMissionController>.instance.currentDailyMission;
    objective = SingletonMono<ObjectiveController>.instance.currentObjective;
    progress = SingletonMono<ObjectiveController>.instance.objectiveCurrentScore;
    grabbedPlayState = SingletonMono<ObjectiveController>.instance.playState;
  }

  public void paintDots(float lerpValue)
  {
    if (dots.Count == 0)
    {
      gatherDots();
    }

    // Dot i is painted completed when i is at most count times progress minus 0.5. With 10 dots at
    // 0.35, the cutoff is 3, so dots 0 to 3 are filled.
    float cutoff = (dots.Count * lerpValue) - 0.5f;
    for (int i = 0; i < dots.Count; i++)
    {
      if (i > cutoff)
      {
        dots[i].color = incompleteColor;
      }
      else
      {
        dots[i].color = completedColor;
      }
    }

    movePlayhead(lerpValue);

    playTick(lerpValue);

    // The label shows the points still needed, never below zero.
    int amount = unlockPoints - currentPoints;
    if (amount < 0)
    {
      amount = 0;
    }
    currentPointsLabel.text = amount.ToString();
  }

  public void playTick(float lerpValue)
  {
    int progressTicks = (int)(lerpValue * 1000);
    if (progressTicks != lastTick)
    {
      SoundController.instance.playMysteryBoxTock(lerpValue);
      SoundController.instance.playMysteryBoxSecondTock(lerpValue);
      lastTick = progressTicks;
    }
  }

  public void movePlayhead(float lerpValue)
  {
    if (dots.Count == 0)
    {
      gatherDots();
    }
    // Only x follows the lerp between the first and last children of the dot holder. y and z keep
    // the playhead's own values.
    Vector3 lerpPosition = Vector3.Lerp(leftDot.position, rightDot.position, lerpValue);
    Vector3 playheadPosition = playhead.position;
    playheadPosition.x = lerpPosition.x;
    playhead.position = playheadPosition;
  }

  public void startMachine()
  {
    int startPoints = currentPoints;

    int endPoints = progress;
    int extraPoints = 0;
    lastTick = 0;

    // The bar stops at the goal. With a goal of 50 and progress of 70, endPoints becomes 50.
    if (endPoints > unlockPoints)
    {
      extraPoints = endPoints - unlockPoints;
      endPoints = unlockPoints;
    }

    float startPercent = (float)currentPoints / unlockPoints;
    float endPercent = (float)endPoints / unlockPoints;

    // Animation time
    int steps = progress;
    float animationTime = 1.5f;

    // The duration comes from the curve at progress / 100, clamped to the range 0 to 1. A progress
    // of 250 therefore uses the curve's value at 1.
    float percent = Mathf.Clamp01(steps / 100f);
    animationTime = boxMoveTimeCurve.Evaluate(percent);
    NotificationServer.instance.postNotification("BounceUIScore");

    AnimationHelper.lerpMe(this, animationTime, (lerpValue) =>
    {
      float currentLerpValue = Mathf.Lerp(startPercent, endPercent, lerpValue);
      currentPoints = (int)Mathf.Lerp(startPoints, endPoints, lerpValue);
      paintDots(currentLerpValue);
    },
    () =>
    {
      currentPoints = endPoints;
      paintDots(endPercent);

      GameController.instance.shareControllerInstance.shareFromHighScore = false;

      // The banner comes in only when the bar ends exactly at the goal and the play state is not
      // Failed. Otherwise a cumulative objective stores the raw score.
      if (currentPoints == unlockPoints && grabbedPlayState != ObjectivePlayState.Failed)
      {
        completedMissionBanner.movePanelIn();
      }
      else if (objective.cumulativeScore)
      {
        string key = "DailyMissionCumulativeScoreProgress" + mission.date.Year + "-" + mission.date.Month + "-" + mission.date.Day + "-" + objective.name;
        EconomyController.setPlayerIntForKey(key, progress);
      }
    });
  }
}
