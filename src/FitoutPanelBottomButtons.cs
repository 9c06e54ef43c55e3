/*
 * Bottom row of the fitout panel: until golden tickets are unlocked, placeholders stand in for the
 * ticket machine and achievements buttons, and the real buttons show after that. It also starts
 * play and handles Escape on the quit panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FitoutPanelBottomButtons : MonoBehaviour {


	public GameObject ticketMachineButtonPlaceholder;
	public GameObject ticketMachineButton;
	public GameObject achievementsButtonPlaceholder;
	public GameObject achievementsButton;

	void panelWillMoveIn()
	{
		if (!EconomyController.goldenTicketsUnlocked)
		{
			ticketMachineButtonPlaceholder.SetActive(true);
			ticketMachineButton.SetActive(false);
			achievementsButtonPlaceholder.SetActive(true);
			achievementsButton.SetActive(false);
		}
		else
		{
			ticketMachineButtonPlaceholder.SetActive(false);
			ticketMachineButton.SetActive(true);
			achievementsButtonPlaceholder.SetActive(false);
			achievementsButton.SetActive(true);
		}
	}

    public void PlayButtonWasPressed()
    {
	    // Posts the first-input notification before the daily mission starts.
	    NotificationServer.instance.postNotification("FirstPlayerInputNotification");
	    GameController.instance.player.playerMovement.dailyMissionStart();
    }

    void Update()
    {
        // Escape acts only while QuitPanel is showing, and then runs the menu's exit handler.
        if (Input.GetKeyDown(KeyCode.Escape) && GameController.instance.interfacePanels.panelIsShowing("QuitPanel"))
        {
            GameController.instance.menuController.exitButtonWasPressed();
        }
    }

}
