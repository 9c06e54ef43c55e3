/*
 * Drives a two-state banner: the start panel offers coins for watching a video, and the end panel
 * shows the earned message received through the ShowEarnedCoinsNotification observer. Each move-in
 * picks a state from whether the offer was pressed in the current death session and whether a
 * message is held. The unused panel is hidden by squashing its y scale to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Ellavex;


public class EarnCoinsBannerController : MonoBehaviour {

	public RectTransform endPanel;
	public RectTransform startPanel;
	public Text label;
	public Text coinAmountText;
	bool alreadyShown;
	private string bannerContent;

    /// <summary>
    /// Starts at -1 so any non-negative session count on the first move-in clears alreadyShown.
    /// </summary>
    int deathCountCache = -1;

	// Use this for initialization

	public void Start () {

		NotificationServer.instance.addObserver(gameObject, "ShowEarnedCoinsNotification", showEarned);
	}
	
	public void panelWillMoveIn()
	{
        if (GameController.instance.gameDeathSessionCount != deathCountCache)
        {
            alreadyShown = false;
            deathCountCache = GameController.instance.gameDeathSessionCount;
        }
		// With no video available the offer's move-in is cancelled and nothing else is set up;
		// the earned message needs no video.
		if ((!alreadyShown || bannerContent==null) && !AdNetworkController.instance.isVideoAvailable())
		{
			var fader = GetComponent<PanelMover>();
			fader.cancelMoveIn();
			return;
		}
		coinAmountText.text = AdNetworkController.instance.videoRewardAmount.ToString();
		
		Vector3 newPosition = endPanel.localPosition;
		// Puts the end panel at the start panel's height so the two overlap and only scale decides
		// which one shows.
		newPosition.y = startPanel.localPosition.y;
		endPanel.localPosition = newPosition;
        if (!alreadyShown || bannerContent==null)
        {
            startPanel.localScale = Vector3.one;
            endPanel.localScale = new Vector3(1,0,1);
        }
        else
        {
            startPanel.localScale = new Vector3(1,0,1);
            endPanel.localScale = Vector3.one;
        }
	}

	void showEarned(object note)
	{
        if (note == null)
        {
            bannerContent = null;
            return;
        }
        
        MDebug.LogRed("earned banner: " + note.ToString());
		bannerContent = note.ToString();
		label.text = note.ToString();
	}

	public void earnCoinsButtonWasPressed()
    {
		alreadyShown = true;
	}
}
