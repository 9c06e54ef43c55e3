/*
 * Backs the debug menu's buttons: economy and XP grants, widescreen and music toggles, character
 * unlocks, a pilot slideshow, cloud clock shifts, daily mission outcomes and a full progress wipe.
 * Most methods reach shared state through controller singletons and persist through the economy
 * store. Widescreen state is one player preference that the static properties read and the toggle
 * flips. The full reset chains cloud deletion, key removal, per-feature resets and a save before
 * quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DebugSettings : MonoBehaviour 
{

	/// <summary>
	/// Shown or hidden by toggleUI, and hidden by justTerrain.
	/// </summary>
	public GameObject[] uiToggles;
	/// <summary>
	/// Hidden while pilotLoop cycles characters and shown again when it finishes.
	/// </summary>
	[Header("UI To Turn Off In Fitout")]
	public GameObject[] fitoutUI;
	/// <summary>
	/// Seconds each pilot stays on screen in pilotLoop.
	/// </summary>
	public float timeBetweenPilotsLooping = 0.2f;
	/// <summary>
	/// Camera position used during pilotLoop; the earlier position is restored afterwards.
	/// </summary>
	public Vector3 newCamPos;
	public Text widescreenToggleLabel;
	/// <summary>
	/// Starts false, so the first toggleUI call hides the objects and the next one shows them.
	/// </summary>
	private bool uiToggle;

	
	#region Debug Misc	
	/// <summary>
	/// Runs the same flow as the menu's earn coins button, found by scene search.
	/// </summary>
	public void showDebugAd()
	{
		MenuController menuController = FindObjectOfType<MenuController>();
		menuController.earnCoinsWasPressed();
	}
	
	public void showDebugInterstitial()
	{
		AdNetworkController.instance.showInterstitialNOW();
	}

    
    static System.Action amh;

	public void bootstrapDidComplete()
	{
	}
	#endregion
	
	
	#region Economy Functions
	public void addCoins(int coins)
	{
		EconomyController.incrementWallet(coins);
	}

	public void addTickets(int tickets)
	{
		// Credits tickets with the "editor" source, then posts a notification carrying the count.
		EconomyController.incrementGoldenTickets(tickets, "editor", true);
		NotificationServer.instance.postNotification("IncrementGoldenTicketAchievemnt", tickets);
	}

	public void updateDebugOptions()
	{
		// Returns early when no label is assigned, so the toggle still works without one.
		if (!widescreenToggleLabel)
			return;
		
		widescreenToggleLabel.text = fullWidescreenIsOn ? "Switch to cockpit view" 
												   		: "Switch to full widescreen";
	}

	/// <summary>
	/// Runs once per install: the first read sets a marker key and forces full widescreen on, after
	/// which the stored choice is left alone.
	/// </summary>
	static void checkWidescreenModeReset()
	{
		if (!PlayerPrefs.HasKey("haveresetwidescreenmode01"))
		{
			PlayerPrefs.SetInt("haveresetwidescreenmode01", 1);
			PlayerPrefs.SetInt("fullWidescreenMode", 1);
		}
	}

	static public bool fullWidescreenIsOn
	{
		get
		{
			checkWidescreenModeReset();

			// All three must hold: landscape screen, PC build and stored mode 1; an absent key
			// reads as 1.
			return Screen.width > Screen.height
				&& EnvironmentController.isPCversion()
				&& PlayerPrefs.GetInt("fullWidescreenMode", 1) == 1;
		}
	}

	static public bool fullWidescreenSafeCheck
	{
		get
		{
			// Unlike fullWidescreenIsOn, this ignores screen shape and the PC check and skips the
			// one-time reset; mobile platforms always give false.
			if (Application.isMobilePlatform)
				return false;
			
			if (!PlayerPrefs.HasKey("fullWidescreenMode"))
				return true;

			return PlayerPrefs.GetInt("fullWidescreenMode", 1) == 1;
		}
	}

	public void toggleFullWidescreen()
	{
		// (value + 1) % 2 flips 1 to 0 and 0 to 1; a missing key counts as 1 and becomes 0.
		PlayerPrefs.SetInt("fullWidescreenMode", 
			(PlayerPrefs.GetInt("fullWidescreenMode", 1) + 1) % 2);

		// Posts the camera change so observers can respond, then refreshes the label text.
		NotificationServer.instance.postNotification("CameraPositionWasChanged");
		updateDebugOptions();
	}

	/// <summary>
	/// Adds XP to the current character's metadata and stores the resulting total under the
	/// character key plus "_xp"; logs an error when no metadata exists.
	/// </summary>
	public void addXP(int xp)
	{
		string currentCharacter = GameController.instance.currentCharacterKey;
		CharacterMeta info = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);
		
		if(info != null)
		{
			info.addXP(xp, true);
			EconomyController.setPlayerIntForKey(currentCharacter + "_xp", info.xp);
		}
		else
		{
			MDebug.LogError("The character is null so we can't add any XP.");
		}
	}
	
	public void clearXP()
	{
		string currentCharacter = GameController.instance.currentCharacterKey;
		CharacterMeta info = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);
		
		if(info != null)
		{
			info.xp = 0;
			info.clearRoundXP();
			EconomyController.setPlayerIntForKey(currentCharacter + "_xp", 0);
		}
		else
		{
			MDebug.LogError("The character is null so we can't clear the XP.");
		}
	}
	
	/// <summary>
	/// Zeroes level and XP both in memory and in the two stored keys, the same "_xp" key that addXP
	/// writes.
	/// </summary>
	public void resetLevel()
	{
		string currentCharacter = GameController.instance.currentCharacterKey;
		CharacterMeta info = SpecialCharacterController.instance.getCharacterInfo(currentCharacter);
		
		if(info != null)
		{
			info.level = 0;
			info.xp = 0;
			info.clearRoundXP();
			EconomyController.setPlayerIntForKey(currentCharacter + "_xp", 0);
			EconomyController.setPlayerIntForKey(currentCharacter + "_level", 0);
		}
		else
		{
			MDebug.LogError("The character is null so we can't reset the level.");
		}
	}
	#endregion
	
	
	#region Fun Stuff
	
	public void toggleMusic()
	{
		// A missing key reads as 0, so the first call disables terrain music.
		int terrainMusic = PlayerPrefs.GetInt("disable_terrain_music");
		if(terrainMusic == 0)
		{
			PlayerPrefs.SetInt("disable_terrain_music", 1);
		}
		else
		{
			PlayerPrefs.SetInt("disable_terrain_music", 0);
		}
		
		// Stops every looping sound after the flag changes.
		SoundController.instance.disableAllLoopingSources();
	}
	
	public void toggleUI()
	{
		for(int i = 0; i < uiToggles.Length;i++)
		{
			uiToggles[i].SetActive(this.uiToggle);
		}
		uiToggle = !uiToggle;
	}
	
	/// <summary>
	/// Only switches god mode on; the posted bool drives the indicator in DebugOptions.
	/// </summary>
	public void godMode()
	{		
		GameController.instance.player.godMode = true;
		NotificationServer.instance.postNotification("ToggleGodModeUI", GameController.instance.player.godMode);
	}
	
	public void unlockAll()
	{
		EconomyController.unlockEverything();
		GameController.instance.showFitOutScreen();
	}

	public void unlockStandard()
	{
		CharacterSelectionController selectionController = FindObjectOfType<CharacterSelectionController>();
		selectionController.debugUnlockAllNonSecretCharacters();
		GameController.instance.showFitOutScreen();
	}

	public void unlockStandardGold()
	{
		CharacterSelectionController selectionController = FindObjectOfType<CharacterSelectionController>();
		selectionController.debugUnlockAllNonSecretGoldCharacters();
		GameController.instance.showFitOutScreen();
	}
	
	/// <summary>
	/// Starts the auto player, shows the dev console panel and records an environment value for
	/// autoplay.
	/// </summary>
	public void autoplay()
	{
		GameController.instance.autoPlayer.startAutoplayer();
		GameController.instance.menuController.showPanelWithName("DevConsolePanel", 0f);
		EnvironmentController.addEnvironmentValueForKey("YES", "autoplay is active");
	}
	
	/// <summary>
	/// Clears both cloud saves, then quits after half a second on the game controller's timer.
	/// </summary>
	public void clearCloud()
	{
		PlatformSpecificCloudSave.instance.clearCloud();
		SteamController.DeleteCloudSave();

		AnimationHelper.playAfterDelay(
			instance:  GameController.instance,
			delay:     0.5f,
			callback:  Application.Quit);
	}
	
	/// <summary>
	/// Sets the terrain moving and hides UI, panels, player and logo, then after 15 seconds
	/// reactivates the player and shows the fitout. The delegate keeps the player reference because
	/// the player is inactive by then and scene searches skip inactive objects.
	/// </summary>
	public void justTerrain()
	{
		TerrainMachine machine = FindObjectOfType<TerrainMachine>();
		machine.setMovementDirection(true);
		
		for(int i = 0; i < uiToggles.Length;i++)
		{
			uiToggles[i].SetActive(false);
		}
		GameController.instance.moveOutAllPanels();
		
		PlayerController player = FindObjectOfType<PlayerController>();
		player.gameObject.SetActive(false);
		
		LogoMover logo = FindObjectOfType<LogoMover>();
		logo.goToOffscreenStart();

		AnimationHelper.playAfterDelay(Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance, 15.0f, delegate 
		{
			player.gameObject.SetActive(true);
			GameController.instance.menuController.showFitout();
		});


	}
	
	public void loopThroughPilots()
	{
		// Started by name, so renaming pilotLoop breaks this call without a compile error.
		StartCoroutine("pilotLoop");
	}
	
	/// <summary>
	/// After a one-second pause, makes each ordered character current in turn, posts a head update,
	/// plays the swap animation and reports the change, waiting timeBetweenPilotsLooping between
	/// them. With 20 characters at 0.2 s this takes 4 s plus the 2 s of fixed waits. The last
	/// character shown stays selected.
	/// </summary>
	IEnumerator pilotLoop()
	{
		GameController.instance.menuController.moveOutAllPanels();
		GameController.instance.menuController.showFitout();
		for(int i = 0; i < fitoutUI.Length; i++)
		{
			fitoutUI[i].SetActive(false);
		}
		GameController.instance.logoMover.gameObject.SetActive(false);

		yield return new WaitForSeconds(1);
		
		List<CharacterMeta> orderedCharacters = SpecialCharacterController.instance.orderedCharacters;
		Camera cam = Camera.main;
		Vector3 oldPosition = cam.transform.position;
		cam.transform.position = newCamPos;
		for(int i = 0; i < orderedCharacters.Count; i++)
		{
			var charID = orderedCharacters[i].characterID;
			GameController.instance.currentCharacterKey = charID;
			NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");
			GameController.instance.player.swapper.startAnimation();
			SpecialCharacterController.instance.characterDidChange(charID);
			yield return new WaitForSeconds(timeBetweenPilotsLooping);
		}
		
		yield return new WaitForSeconds(1);
		cam.transform.position = oldPosition;
		for(int i = 0; i < fitoutUI.Length; i++)
		{
			fitoutUI[i].SetActive(true);
		}

		GameController.instance.logoMover.gameObject.SetActive(true);
	}
	
	public void addLifeToPlayer()
	{
		Health health = GameController.instance.player.GetComponent<Health>();
		if(health != null)
		{
			// Sets the shield to 2 rather than adding to it.
			health.shield = 2.0f;
		}
	}
	#endregion
	
	public void hideDebugPanel()
	{
		GameController.instance.hidePanelWithName("devBuildPanel");
	}
	
	public void resetPilots()
	{
		List<CharacterMeta> orderedCharacters = SpecialCharacterController.instance.orderedCharacters;
		for(int i = 0; i < orderedCharacters.Count; i++)
		{
			// These two IDs keep their unlock state; both sides are lower-cased before comparing.
			if(orderedCharacters[i].characterID.ToLower() == "goodguy_random" || orderedCharacters[i].characterID.ToLower() == "goodguy_cat_shooty")
				continue;
			
			// The key is the lower-cased ID followed by "unlocked", so "GoodGuy_X" writes
			// "goodguy_xunlocked" as "NO".
			EconomyController.setPlayerStringForKey(orderedCharacters[i].characterID.ToLower() + "unlocked", "NO");
		}
		// Saves to the cloud once, after all keys are written.
		PlatformSpecificCloudSave.instance.saveToCloud();
	}

	public void TimeForwardOneDay()
	{
		// Offsets are in seconds: 60 * 60 * 24 is 86400 for one day.
		CloudTime.incrementDebugTime(60 * 60 * 24);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	public void TimeBackwardOneDay()
	{
		CloudTime.incrementDebugTime(-60 * 60 * 24);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}

	public void TimeForwardOneHour()
	{
		CloudTime.incrementDebugTime(60 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	public void TimeBackwardOneHour()
	{
		CloudTime.incrementDebugTime(-60 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}

	public void TimeForwardFiveMinutes()
	{
		CloudTime.incrementDebugTime(5 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	public void TimeBackwardFiveMinutes()
	{
		CloudTime.incrementDebugTime(-5 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}

	public void TimeForwardTwentyMinutes()
	{
		CloudTime.incrementDebugTime(20 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	public void TimeBackwardTwentyMinutes()
	{
		CloudTime.incrementDebugTime(-20 * 60);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}

	public void TimeForwardOneWeek()
	{
		// One week is 604800 seconds.
		CloudTime.incrementDebugTime(60 * 60 * 24 * 7);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	
	public void TimeBackwardOneWeek()
	{
		CloudTime.incrementDebugTime(-60 * 60 * 24 * 7);
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	
	public void TimeForwardFourWeeks()
	{
		// Four one-week steps, each logging, then a final log of the resulting time.
		TimeForwardOneWeek();
		TimeForwardOneWeek();
		TimeForwardOneWeek();
		TimeForwardOneWeek();
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	
	public void TimeBackwardFourWeeks()
	{
		TimeBackwardOneWeek();
		TimeBackwardOneWeek();
		TimeBackwardOneWeek();
		TimeBackwardOneWeek();
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}

	public void resetDebugCloudTime()
	{
		CloudTime.resetDebugTime();
		MDebug.LogSeaFoam("The time is now " + CloudTime.UtcTime().ToLocalTime());
	}
	
	#region Daily Missions	
	public void ResetDailyMissions()
	{

		// Marks every mission in the by-date table as neither completed nor unlocked, stored as
		// the string "false".
		foreach (var mission in DailyMissionController.instance.dailyMissionsByDate.Values)
		{
			EconomyController.setPlayerStringForKey(mission.completedStateKey, "false");
			EconomyController.setPlayerStringForKey(mission.unlockedStateKey, "false");
		}
	}

	public void ResetAchievements()
	{
		AchievementController.instance.ResetAll();
	}


	public void completeDailyMission()
	{
		// Unpauses and closes the pause, countdown and pause-button panels first; completion and
		// its notification happen only when a mission is current.
		NotificationServer.instance.postNotification("UnpauseGameNotification");
		GameController.instance.hidePanelWithName("PausedGamePanel");
		GameController.instance.hidePanelWithName("ThreeTwoOneCountdown");
		GameController.instance.hidePanelWithName("PauseButtonPanel");
		DailyMission currentMission = DailyMissionController.instance.currentDailyMission;
		if (currentMission != null)
		{
			currentMission.Complete();
			NotificationServer.instance.postNotification("ObjectiveWasCompleted");
		}
	}
    #endregion

	public void ResetSteamLeaderboardScores()
	{
	}

	public void failDailyMission()
	{
		// Same unpause sequence as completeDailyMission, but posts the failure notification
		// without touching the mission object.
		NotificationServer.instance.postNotification("UnpauseGameNotification");
		GameController.instance.hidePanelWithName("PausedGamePanel");
		GameController.instance.hidePanelWithName("ThreeTwoOneCountdown");
		GameController.instance.hidePanelWithName("PauseButtonPanel");
        NotificationServer.instance.postNotification("ObjectiveWasFailed");
	}

	/// <summary>
	/// Order matters: cloud saves go first, then all stored keys are removed and saved, wallet and
	/// tickets are zeroed and announced, per-feature resets write fresh values, and a final save
	/// comes before clearing cached config and quitting.
	/// </summary>
	public void ResetAll()
	{
		PlatformSpecificCloudSave.instance.clearCloud();
		SteamController.DeleteCloudSave();

		var keys = EconomyController.instance.stateHolder.allKeys();
		for(int i = 0; i < keys.Count; i++)
		{
			EconomyController.instance.stateHolder.removeKey(keys[i]);
		}
		EconomyController.instance.stateHolder.save();
		
		EconomyController.instance.playerWalletAmount = 0;
		// Zeroes tickets by adding the negative balance as a transaction; a balance of 5 adds -5.
		EconomyController.instance.playerGoldenTicket.AddTransaction(-EconomyController.playerGoldenTickets());
		EnvironmentController.addEnvironmentValueForKey(EconomyController.instance.playerWalletAmount.ToString(), "playerwallet");
		NotificationServer.instance.postNotification("PlayerWalletDidChange");
		
		resetPilots();
		ResetDailyMissions();
		ResetAchievements();
		EconomyController.resetHighScore();
		EconomyController.resetBallHighScore();
		resetKeysToFalse();
		
		EconomyController.save();
		
		ConfigurationController.sandblastCachedConfig();
		Application.Quit();
	}
	
	/// <summary>
	/// Writes "NO" explicitly to five flags after the key wipe, then saves.
	/// </summary>
	void resetKeysToFalse()
	{
		EconomyController.setPlayerStringForKey("hasSeenTutorial", "NO");
		EconomyController.setPlayerStringForKey("playerHasPurchasedItem", "NO");
		EconomyController.setPlayerStringForKey("hasReceivedFirstTimeTicketsGift", "NO");	
		EconomyController.setPlayerStringForKey("coinMachineIsAvailable", "NO");
		EconomyController.setPlayerStringForKey("newCloudSaveSystemKey", "NO");		
		EconomyController.save();
	}
}
