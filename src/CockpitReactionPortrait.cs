/*
 * Switches a cockpit pilot portrait between a neutral and an alert image, and flashes one
 * speech-bubble icon at a time, all driven by game notifications. Spawn notifications add tagged
 * enemies to a set and leave notifications remove them. CheckState then picks the image from that
 * set, the hostileNear flag and the player's death. HostileApproach raises the flag, and Update
 * lowers it once the near-miss trigger has been quiet for minAlertSwitchInterval seconds. Reset
 * runs on new runs and head changes; it clears the set and picks the portrait sprites for the
 * current head.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ellavex;

public class CockpitReactionPortrait : SingletonMono<CockpitReactionPortrait>
{
	public Image neutralImage;
	public Image alertImage;
	public GameObject bluePowerUp, orangePowerUp, exclamation, happyFace, explosion, boss, achievement, trophy;
	
	/// <summary>
	/// Enemies currently holding the portrait in alert. It is a HashSet, so repeated spawn or leave
	/// notifications for one enemy add or remove it only once.
	/// </summary>
	HashSet<EnemyController> alertingEnemies = new HashSet<EnemyController>();
	bool hostileNear;
	
	/// <summary>
	/// Tag list checked with matchesTags on each spawn; an enemy matching it, or one carrying the
	/// boss tag, raises the alert.
	/// </summary>
	List<string> matchTags1 = new List<string>(){"rare", "hard"};
	
	public float bubbleIconDuration;
	public float minAlertSwitchInterval;
	public Sprite[] sprites;
	Coroutine hideIconRoutine;

	#region Setup

	public void Awake()
	{
		NotificationServer.instance.addObserver(gameObject, "EnemyWasSpawnedNotification", EnemySpawn);
		NotificationServer.instance.addObserver(gameObject, "EnemyWasCulledNotification", EnemyLeave);
		NotificationServer.instance.addObserver(gameObject, "EnemyDidDieNotification", EnemyLeave);
		NotificationServer.instance.addObserver(gameObject, "EnemyWasDestroyedNotification", EnemyLeave);
		NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", Reset);
		NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification", Reset);
		NotificationServer.instance.addObserver(gameObject, "GameShouldLoadNotification", Reset);
		NotificationServer.instance.addObserver(gameObject, "PlayerHeadWillChangeNotification", Reset);
		NotificationServer.instance.addObserver(gameObject, "PlayerDidDieNotification", ()=>{ShowIcon(explosion);});
		NotificationServer.instance.addObserver(gameObject, "QuestCompleted", ()=>{ShowIcon(happyFace);});
		NotificationServer.instance.addObserver(gameObject, "PlayerTopScoreDidChange", ()=>{ShowIcon(trophy);});
		NotificationServer.instance.addObserver(gameObject, "DailyMissionWasCompleted", ()=>{ShowIcon(happyFace);});
		NotificationServer.instance.addObserver(gameObject, "AchievementUnlockedNotification", ()=>{ShowIcon(achievement);});
	}

	/// <summary>
	/// Clears the tracked enemies but leaves hostileNear as it is. Sprites are matched by name
	/// prefix (the current character key) and suffix, so with key "k" a sprite named
	/// "k_reaction_alert" becomes the alert image. If several sprites match, the last one in the
	/// array wins.
	/// </summary>
	void Reset()
	{
		alertingEnemies.Clear();
		SetNeutral();
		
		var currentHeadID = GameController.instance.currentCharacterKey;
		for(int i = 0; i < sprites.Length; i++)
		{
			if(sprites[i].name.StartsWith(currentHeadID) && sprites[i].name.EndsWith("reaction_neutral"))
				neutralImage.sprite = sprites[i];
				
			if(sprites[i].name.StartsWith(currentHeadID) && sprites[i].name.EndsWith("reaction_alert"))
				alertImage.sprite = sprites[i];
		}
	}
	#endregion

	void CheckState()
	{
		// The portrait stays alert while any of the three sources holds, so removing one enemy
		// does not clear the alert if another enemy or a near miss remains.
		var isAlert = hostileNear || alertingEnemies.Count > 0 || GameController.instance.player.isDead;
		if(isAlert)
			SetAlert();
		else
			SetNeutral();
	}

	#region State Setting

	void SetNeutral()
	{
		if(!Cockpit.visible) return;
		neutralImage.gameObject.SetActive(true);
		alertImage.gameObject.SetActive(false);
	}
	void SetAlert()
	{
		if(!Cockpit.visible) return;
		neutralImage.gameObject.SetActive(false);
		alertImage.gameObject.SetActive(true);
	}

	public void HostileApproach()
	{
		// When the cockpit is hidden the flag is not set either, so Update has nothing to clear
		// later.
		if(!Cockpit.visible) return;
		SetAlert();
		hostileNear = true;
	}

	void ShowIcon(GameObject icon)
	{
		if(!Cockpit.visible) return;
		bluePowerUp.SetActive(icon == bluePowerUp);
		orangePowerUp.SetActive(icon == orangePowerUp);
		exclamation.SetActive(icon == exclamation);
		happyFace.SetActive(icon == happyFace);
		explosion.SetActive(icon == explosion);
		boss.SetActive(icon == boss);
		achievement.SetActive(icon == achievement);
		trophy.SetActive(icon == trophy);
		// The previous timer is stopped so it cannot hide an icon that was shown again before its
		// full bubbleIconDuration ran out.
		if(hideIconRoutine != null)
			StopCoroutine(hideIconRoutine);
		hideIconRoutine = AnimationHelper.playAfterDelay(this, bubbleIconDuration,
			() => icon.SetActive(false)
		);
	}
	#endregion

	#region Enemy Observation

	void EnemySpawn(object enemyObj)
	{
		if(!Cockpit.visible) return;
		var e = enemyObj as EnemyController;
		// Unity's bool conversion treats null (a non-enemy object) and a destroyed enemy alike.
		if(!e) return;
		
		var info = EnemyInfoController.instance.infoForEnemy(e.enemyID);
		if(info == null) return;
		
		if(info.matchesTags(matchTags1) || info.matchesTag("boss"))
		{
			if(!alertingEnemies.Contains(e))
			{
				alertingEnemies.Add(e);
				SetAlert();
			}
		}

		// A boss takes precedence over both gift checks. The blue gift prefix is tested before the
		// shorter general gift prefix, because "enemy_special_destructable_gift_blue..." also
		// starts with the general one.
		if(info.matchesTag("boss"))
			ShowIcon(boss);
		else if(e.enemyID.StartsWith("enemy_special_destructable_gift_blue"))
			ShowIcon(bluePowerUp);
		else if(e.enemyID.StartsWith("enemy_special_destructable_gift"))
			ShowIcon(orangePowerUp);
	}

	void EnemyLeave(object enemyObj)
	{
		if(!Cockpit.visible) return;
		var e = enemyObj as EnemyController;
		if(e && alertingEnemies.Contains(e))
		{
			alertingEnemies.Remove(e);
			// Recomputes the state rather than going neutral, since another enemy or a near miss
			// may still hold the alert.
			CheckState();
		}
	}
	#endregion


	void Update()
	{
		// Example: with the last near-miss entry at 10.0 s and an interval of 1.5 s, the flag
		// clears on the first frame after 11.5 s.
		if(hostileNear && Time.time > NearMissTrigger.instance.lastEnterTime + minAlertSwitchInterval)
		{
			hostileNear = false;
			CheckState();
		}
	}
}
