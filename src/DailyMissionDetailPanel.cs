/*
 * Fills the daily mission detail panel for one mission: date, objective icon, up to one listing
 * per modifier, play or unlock button, and a spinning render of the mission's pilot.
 * UpdateDaySkipButtons searches backward and forward from the shown date for the nearest
 * uncompleted mission on or before today, and stores those dates for showPrevDay and showNextDay.
 * unlockMission pays the configured coin cost, stores the unlocked state under the mission's key
 * and starts the mission through playMission. Pilots listed in oversizePilotKeys get the mount
 * point at the same index of oversizePilotMountPoints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionDetailPanel : SingletonMono<DailyMissionDetailPanel>
{
	/// <summary>
	/// Date part of the last mission shown; the field is static, so all instances share it.
	/// </summary>
	internal static DateTime? lastDisplayedMissionDate;
	
	public Button prevDayButton;
	public Button nextDayButton;
	public Button unlockButton;
	public Button playButton;
	public RawImage pilotIcon;
	public ModifierListing[] modifierListings;
	public Text dateLabel;
	public Text objectiveName;
	public GameObject[] objectiveIcons;
	
	public Color modifierColorPositive;
	public Color modifierColorNegative;
	public Color modifierColorNeutral;

	public string[] oversizePilotKeys;
	public Vector3[] oversizePilotMountPoints;
	
	[HideInInspector]
	public int testHeadDisplayIndex = -1;
	
	internal DailyMission displayedMission;
	
	DateTime prevDay;
	DateTime nextDay;
	DateTime timeNow;
	
	// head display
	HeadDisplayRenderer headRenderer;

	public void updateTestHeadDisplay()
	{
		Vector3? mount = oversizePilotMountPoints[testHeadDisplayIndex];
		headRenderer.loadupHead(oversizePilotKeys[testHeadDisplayIndex], mountPosition: mount);
	}

	/// <summary>
	/// Returns the mount point at the first matching index, or null when the pilot is not listed.
	/// </summary>
	public Vector3? HeadDisplayMountPointForPilot(string pilotKey)
	{
		for(int i = 0; i < oversizePilotKeys.Length; i++)
		{
			if(oversizePilotKeys[i] == pilotKey)
				return oversizePilotMountPoints[i];
		}
		return null;
	}

	public void ShowMissionDetails(DailyMission mission, DateTime currTime, bool forceUnlocked = false)
	{
		timeNow = currTime;
		dateLabel.text = LocalizationController.LocalizedLongDateString(mission.date);

		displayedMission = mission;
		
		objectiveName.text = mission.objective.localizedName;
		lastDisplayedMissionDate = mission.date.Date;
		
		for(int i = 0; i < objectiveIcons.Length; i++)
		{
			// Icons are matched case-insensitively by GameObject name against the objective's icon
			// string.
			objectiveIcons[i].SetActive(objectiveIcons[i].name.ToLower() == mission.objective.icon.ToLower());
		}
		
		for(int i = 0; i < modifierListings.Length; i++)
		{
			modifierListings[i].gameObject.SetActive(false);
		}

		List<GameModifier> details = mission.modifiers;
		// Example: with five modifiers and three listings, the first three are shown and the rest
		// are dropped.
		int listingsCount = Mathf.Min(details.Count, modifierListings.Length);
		for(int i = 0; i < listingsCount; i++)
		{
			modifierListings[i].gameObject.SetActive(true);		
			var key = details[i].localizedNameKey;
			var name =  LocalizationController.stringForKey(key);				

			modifierListings[i].modifierName.text = name;
			
			var positive = details[i].tags.Contains("positive");
			var negative = details[i].tags.Contains("negative");
			
			modifierListings[i].plusSymbol.SetActive(positive);
			modifierListings[i].minusSymbol.SetActive(negative);
			
			// A modifier tagged both positive and negative shows both symbols and takes the
			// positive colour.
			if(positive)
				modifierListings[i].modifierName.color = modifierColorPositive;
			else if(negative)
				modifierListings[i].modifierName.color = modifierColorNegative;
			else
				modifierListings[i].modifierName.color = modifierColorNeutral;
		}

		var isUnlocked = forceUnlocked || mission.isUnlocked;
		// The play and unlock buttons are toggled through their parent objects. A completed
		// mission keeps its play button visible but not clickable.
		playButton.transform.parent.gameObject.SetActive(isUnlocked);
		playButton.interactable = !mission.isCompleted;
		unlockButton.transform.parent.gameObject.SetActive(!isUnlocked);
		unlockButton.interactable = EconomyController.playerWallet() >= EnvironmentController.intForKey("costToUnlockMission");
		UpdateDaySkipButtons();

		// attempt to configure a head render to display the pilot
		if (!headRenderer) {
			headRenderer = FindObjectOfType<HeadDisplayRenderer> ();
		}
		headRenderer.activateHead (true);					
		headRenderer.loadupHead (mission.pilot, mountPosition: HeadDisplayMountPointForPilot (mission.pilot));
		pilotIcon.texture = headRenderer.headSpinTexture;
	}

	void panelDidMoveOut()
	{
				// headRenderer is assigned only in ShowMissionDetails, so this expects the details
				// to have been shown first.
				headRenderer.activateHead (false);

	}
	
	public void showPrevDay()
	{
		ShowMissionDetails(SingletonMono<DailyMissionController>.instance.dailyMissionsByDate[prevDay],
			timeNow,
			prevDay.Date == timeNow.Date);
	}
	
	public void showNextDay()
	{
		ShowMissionDetails(SingletonMono<DailyMissionController>.instance.dailyMissionsByDate[nextDay],
			timeNow,
			nextDay.Date == timeNow.Date);
	}
	
	void UpdateDaySkipButtons()
	{
		var prevFound = false;

		// Steps back a day at a time, skipping dates after today, stopping at the first date
		// without a mission and passing over completed ones. Example: if the day before is
		// completed and the one before that is not, prevDay lands two days back and the button is
		// enabled. Lookups use the full DateTime of the mission date, time of day included.
		prevDay = displayedMission.date;
		while(true)
		{
			prevDay = prevDay.AddDays(-1);
			if(prevDay.Date > timeNow.Date) continue;
			if(!SingletonMono<DailyMissionController>.instance.dailyMissionsByDate.ContainsKey(prevDay)) break;
			if(!SingletonMono<DailyMissionController>.instance.dailyMissionsByDate[prevDay].isCompleted)
			{
				prevFound = true;
				break;
			}
		}
		
		// prevDay holds wherever the search stopped, so it names a mission to show only when
		// prevFound is true.
		prevDayButton.interactable = prevFound;
		
		var nextFound = false;

		nextDay = displayedMission.date;
		while(true)
		{
			nextDay = nextDay.AddDays(1);
			// The forward search stops at the first date past today, so future missions are never
			// offered.
			if(nextDay.Date > timeNow.Date) break;
			if(!SingletonMono<DailyMissionController>.instance.dailyMissionsByDate.ContainsKey(nextDay)) break;
			if(!SingletonMono<DailyMissionController>.instance.dailyMissionsByDate[nextDay].isCompleted)
			{
				nextFound = true;
				break;
			}
		}
		
		nextDayButton.interactable = nextFound;
	}
	
	public void playMission()
	{
		displayedMission.setupMission();
		
		NotificationServer.instance.postNotification("FirstPlayerInputNotification");
		// The mission starts 0.1 s later on a coroutine hosted by EconomyController, after the
		// notification has reset listeners such as the cockpit portrait.
		AnimationHelper.playAfterDelay(EconomyController.instance, 0.1f,
			()=>{
				GameController.instance.setupPlayerForDailyMission();
				GameController.instance.startDailyMission(displayedMission);
			});
	}
	
	public void unlockMission()
	{
		var cost = EnvironmentController.intForKey("costToUnlockMission");
		// Nothing happens when the player cannot afford the cost. Otherwise the coins are taken
		// before the unlock is stored and the mission is started.
		if(EconomyController.playerWallet() < cost) return;
		
		EconomyController.incrementWallet(-cost);
		EconomyController.setPlayerStringForKey(displayedMission.unlockedStateKey, "true");
		
		playMission();
		
		ShootySkiesAnalyticsController.instance.logEventUnlockedMission(cost);
		
		SingletonMono<DailyMissionsPanel>.instance.refreshAllButtons();
	}
	
	public void ShowInfo()
	{
		GameController.instance.showPanelWithName("DailyMissionsInfoPanel", 0.1f);
		GameController.instance.hidePanelWithName("DailyMissionDetailBackButton");
		SingletonMono<DailyMissionsPanel>.instance.headerText.SetActive(false);
	}
}
