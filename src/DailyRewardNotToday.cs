/*
 * Fills the card for a reward day that is not today. The title puts the day number in place of
 * "<1>". The prize shows the reward's coin amount or, for a mystery reward, "???" with the prize
 * object hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardNotToday : MonoBehaviour
{
  public string locKey = "CNY2017_DAILYREWARD_DAYS";

  public GameObject cashPrizeObject;
  public Text cashPrizeLabel;
  public Text titleLabel;

  public void setDay(int dayIndex)
  {
    String titleText = LocalizationController.stringForKey(locKey);
    titleText = titleText.Replace("<1>", dayIndex.ToString());

    titleLabel.text = titleText;

    DailyReward reward = EconomyController.instance.rewardForDay(dayIndex);

    if (reward.isMystery)
    {
      cashPrizeObject.SetActive(false);
      cashPrizeLabel.text = "???";
    }
    else
    {
      cashPrizeObject.SetActive(true);
      // The coin amount is asked for with the day number as a string.
      cashPrizeLabel.text = reward.tweakedCoinAmount(dayIndex.ToString()).ToString();
    }
  }
}
