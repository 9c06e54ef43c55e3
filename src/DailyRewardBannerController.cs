/*
 * Switches the daily reward banner between a collect button and a countdown in hours, and checks
 * again when the app comes back from pause. Also holds iapItemPack, a pack ID with a list of item
 * IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardBannerController : MonoBehaviour
{

    public GameObject collectButton;
    public Text dailyPrizeLabel;

    public Text timeToDailyPrizeLabel;

    public string templateKey = "DAILY_REWARD_TIME_TO_GO";
    public string winPrizeKey = "DAILY_REWARD";

    public void panelWillMoveIn()
    {
        updateButton();
    }

    public void panelWillMoveOut()
    {
    }

    public void updateButton()
    {
        if (EconomyController.dailyRewardAvailable())
        {
            collectButton.SetActive(true);
            dailyPrizeLabel.gameObject.SetActive(true);
            timeToDailyPrizeLabel.gameObject.SetActive(false);
            dailyPrizeLabel.text = LocalizationController.stringForKey(winPrizeKey);
        }
        else
        {
            collectButton.SetActive(false);
            dailyPrizeLabel.gameObject.SetActive(false);
            timeToDailyPrizeLabel.gameObject.SetActive(true);
            // The hour count replaces the <1> marker in the localized template.
            int hours = EconomyController.hoursToNextDailyReward();
            string loadOutTemplate = LocalizationController.stringForKey(templateKey);
            timeToDailyPrizeLabel.text = loadOutTemplate.Replace("<1>", hours.ToString());
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing changes nothing; only resuming refreshes, because time may have passed while
        // paused.
        if (pauseStatus == true)
        {
            return;
        }
        updateButton();
    }
}

public class iapItemPack
{
    public string itemPackID;
    public System.Collections.Generic.List<string> itemsInPack = new System.Collections.Generic.List<string>();

    public iapItemPack(string packID)
    {
        itemPackID = packID;
    }

    public void addItem(string itemID)
    {
        itemsInPack.Add(itemID);
    }

}
