/*
 * Shows one difficulty level at a time: its icon, localized name and a description with the
 * level's bonus ticket count substituted. Previous and next step the enum by one and redisplay;
 * setting applies the displayed level and returns from the difficulty screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyDetailPanel : SingletonMono<DifficultyDetailPanel>
{
	public Button prevButton;
	public Button nextButton;
	public Button setButton;

	public GameObject[] icons;
	public Text difficultyNameLabel;
	public Text description;

	internal DifficultyLevel displayedLevel;

	

	public void ShowLevelDetails(DifficultyLevel level)
	{
		displayedLevel = level;

		for (var i = 0; i < icons.Length; i++)
		{
			// Icons are indexed by the level's enum value, so the array order must match the enum.
			icons[i].SetActive(i == (int)level);
		}

		// The buttons disable at the ends: level 0 has no previous and Extreme has no next.
		prevButton.interactable = displayedLevel > 0;
		nextButton.interactable = displayedLevel < DifficultyLevel.Extreme;

		var diffLevel = displayedLevel.ToString();

		// The key is built from the enum name in upper case. For example, Extreme gives
		// "DIFFICULTY_LABEL_EXTREME".
		difficultyNameLabel.text = LocalizationController.stringForKey(("DIFFICULTY_LABEL_" + diffLevel).ToUpper());
		
		var diffSettings = DifficultyController.instance.getDifficultySettings(diffLevel);

		// The description's "<1>" placeholder is replaced by the bonus tickets from the settings
		// found by the enum name.
		description.text = LocalizationController.stringForKey(("DIFFICULTY_DESCRIPTION_" + diffLevel).ToUpper()).Replace("<1>", diffSettings.bonusTickets.ToString());
	}

	public void showPrevDifficulty()
	{ ShowLevelDetails(displayedLevel - 1); }

	public void showNextDifficulty()
	{ ShowLevelDetails(displayedLevel + 1); }

	public void setDifficulty()
	{
		MDebug.LogSeaFoam("[DifficultyPanel] Changing difficulty to " + displayedLevel);
		DifficultyController.instance.changeDifficulty(displayedLevel);
		GameController.instance.menuController.backFromDifficulty();
	}

	public void ShowInfo()
	{
		GameController.instance.showPanelWithName("DifficultyInfoPanel", 0.1f);
		GameController.instance.hidePanelWithName("DifficultyDetailBackButton");

		// Hides the difficulty panel's header while the info panel is shown.
		SingletonMono<DifficultyPanel>.instance.headerText.SetActive(false);
	}
}
