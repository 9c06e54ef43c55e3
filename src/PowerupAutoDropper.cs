using UnityEngine;

/// <summary>
/// During a round, asks for a powerup drop every spawn interval of the current terrain, sped up by
/// rateMultiplier (mission modifiers multiply it).
/// </summary>
public class PowerupAutoDropper : MonoBehaviour
{
	public float rateMultiplier = 1f;
	public float jitter = 0.15f;

	float countdown = -1f;

	void Update()
	{
		GameController game = GameController.instance;
		if (game == null || !game.isInGameMode() || game.gameIsPaused || PowerupController.instance == null)
		{
			countdown = -1f;
			return;
		}
		if (countdown < 0f)
			countdown = nextInterval();
		countdown -= Time.deltaTime * Mathf.Max(0f, rateMultiplier);
		if (countdown > 0f)
			return;
		countdown = nextInterval();
		NotificationServer.instance.postNotification("SpawnCollectableNotification");
	}

	float nextInterval()
	{
		float interval = PowerupController.instance.spawnIntervalForCurrentTerrain();
		if (interval <= 0f)
			return float.MaxValue;
		float spread = interval * jitter;
		return interval + DeterministicController.instance.RandomForKey("PowerupAutoDrops").Range(-spread, spread);
	}
}
