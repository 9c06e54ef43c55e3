/*
 * Serializable record of one difficulty preset's speed, wave, quest, detail and reward values.
 */
using System;

[Serializable]
public class DifficultySettings
{
	public string difficultyName = string.Empty;
	public DifficultyLevel difficultyLevel;
	public float gameplaySpeed;
	public float waveIncrement;
	public int startQuest;
	public float shotDelay;
	public LODController.DeviceQualityLevel explosionDetail;
	public float experienceEarned;
	public int bonusTickets;
}
