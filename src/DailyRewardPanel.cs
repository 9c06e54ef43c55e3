/*
 * Fills the daily reward panel each time it moves in: a heading from a localized template with the
 * reward count, today's coin amount or a hidden mystery value, then the day number for each
 * upcoming slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class DailyRewardPanel : MonoBehaviour 
{
	public Text						todayLabel;
	public Text						todayCashLabel;
	public GameObject				todayCashButton;
	public DailyRewardNotToday[]	notTodays;
	
	public string locKey = "CNY2017_DAILYREWARD_DAYS";

	
	public void panelWillMoveIn()
	{
		int totalDailyRewards = EconomyController.playerTotalDailyRewards();
			
		string partialText = LocalizationController.stringForKey(locKey);
		// An empty or missing template leaves the label's previous text in place.
		if(!string.IsNullOrEmpty(partialText))
		{
			partialText = partialText.Replace("<1>", totalDailyRewards.ToString());
			todayLabel.text = partialText;
		}

		DailyReward dayReward

			= EconomyController.instance.rewardForDay(totalDailyRewards);

		if(dayReward.isMystery)
		{
			todayCashButton.SetActive(false);
			todayCashLabel.text = "???";
		}
		else
		{
			todayCashButton.SetActive(true);
			todayCashLabel.text = dayReward.tweakedCoinAmount(totalDailyRewards.ToString()).ToString();
		}
		
		// Upcoming slots count on from the total; with a total of 3 and three slots they get days
		// 4, 5 and 6.
		int i = totalDailyRewards;
		i++;

		for(int j=0; j<notTodays.Length; j++)
		{
			notTodays[j].setDay(i);
			i++;
		}
	}
}
