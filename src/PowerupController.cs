/*
 * On SpawnCollectableNotification, a key is drawn from the powerup loot table and a pooled object
 * is fetched for it, falling back to collectablePrefab. The object is placed at the Vector3 sent
 * with the note, or at a random x near the top, and tracked in two parallel lists: objects and
 * keys. Update moves each pickup down the field by speed × deltaTime × game speed. A pickup within
 * pickupRadius of the player gives the gun named by its key to the player's battery; one that
 * leaves the culling bounds is released. removeAt is the only place entries leave, and it removes
 * from both lists so indices stay matched.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns powerup pickups on SpawnCollectableNotification (at the given position, or at the top of
/// the play field), drawn from the powerup loot table. They drift down the field; the player flying
/// into one gets that gun.
/// </summary>
public class PowerupController : MonoBehaviour
{
	static PowerupController sharedInstance;
	public static PowerupController instance
	{
		get
		{
			if (sharedInstance == null)
				sharedInstance = FindObjectOfType<PowerupController>();
			return sharedInstance;
		}
	}

	public string coinDoublerItemID = "goodguy_coindoubler";
	public string powerupLootTable = "powerup_loot_table";
	public GameObject collectablePrefab;
	public float defaultSpawnInterval = 12f;
	/// <summary>
	/// Measured on x and z only; height is ignored.
	/// </summary>
	public float pickupRadius = 1.2f;
	public float collectableSpeed = 6f;

	List<GameObject> collectables = new List<GameObject>();
	List<string> collectableKeys = new List<string>();

	void Awake()
	{
		if (sharedInstance == null)
			sharedInstance = this;
	}

	void Start()
	{
		NotificationServer.instance.addObserver(gameObject, "SpawnCollectableNotification", spawnCollectable);
		NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", (object note) => { clearCollectables(); });
	}

	/// <summary>
	/// Config "powerup spawn interval &lt;terrain table&gt;", else "powerup spawn interval", else the
	/// inspector default.
	/// </summary>
	public float spawnIntervalForCurrentTerrain()
	{
		string terrain = TerrainMachine.instance != null ? TerrainMachine.instance.currentTable : string.Empty;
		// A value of zero or below counts as unset, so the next fallback is tried.
		float interval = EnvironmentController.floatForKey("powerup spawn interval " + terrain);
		if (interval <= 0f)
			interval = EnvironmentController.floatForKey("powerup spawn interval");
		if (interval <= 0f)
			interval = defaultSpawnInterval;
		return interval;
	}

	void spawnCollectable(object note)
	{
		GameController game = GameController.instance;
		if (game == null || !game.isInGameMode())
			return;
		string key = LootDropTableController.instance.dropLoot(powerupLootTable, "PowerupChoice");
		// An empty drop spawns nothing.
		if (string.IsNullOrEmpty(key))
			return;
		GameObject pickup = null;
		if (ObjectFactory.instance != null)
		{
			// The loot key is used as the pooled object's name, with the generic prefab as
			// fallback.
			pickup = ObjectFactory.instance.pooledObject(key);
			if (pickup == null)
				pickup = ObjectFactory.instance.pooledObject(collectablePrefab);
		}
		else if (collectablePrefab != null)
		{
			pickup = Instantiate(collectablePrefab);
		}
		if (pickup == null)
			return;

		Vector3 position;
		// A Vector3 payload picks the spot; any other payload gets a random spot at the top.
		if (note is Vector3)
		{
			position = (Vector3)note;
		}
		else
		{
			if (game.upperCullingTransform == null || game.leftCullingTransform == null || game.rightCullingTransform == null)
				return;
			float left = game.leftCullingTransform.position.x;
			float right = game.rightCullingTransform.position.x;
			// 15% margin on each side: a width of 10 gives x between left+1.5 and right-1.5.
			float margin = (right - left) * 0.15f;
			position = new Vector3(DeterministicController.instance.RandomForKey("PowerupSpawns").Range(left + margin, right - margin),
				GameController.playFieldHeight, game.upperCullingTransform.position.z);
		}
		// Detached from any parent so it moves in world space.
		pickup.transform.SetParent(null);
		pickup.transform.position = position;
		pickup.SetActive(true);
		collectables.Add(pickup);
		collectableKeys.Add(key);
	}

	void Update()
	{
		if (collectables.Count == 0)
			return;
		GameController game = GameController.instance;
		PlayerController player = game.player;
		float step = collectableSpeed * Time.deltaTime * game.GetGamePlaySpeed();
		// Walks backwards so removeAt does not shift entries still to be visited.
		for (int i = collectables.Count - 1; i >= 0; i--)
		{
			GameObject pickup = collectables[i];
			if (pickup == null || !pickup.activeInHierarchy)
			{
				// Already disabled elsewhere, so it is only untracked, not released.
				removeAt(i, false);
				continue;
			}
			pickup.transform.position += Vector3.back * step;
			Vector3 p = pickup.transform.position;
			if (player != null && !player.isDead && new Vector2(p.x - player.transform.position.x, p.z - player.transform.position.z).magnitude < pickupRadius)
			{
				// The key is read before removeAt, which removes it from collectableKeys.
				string key = collectableKeys[i];
				removeAt(i, true);
				if (player.gunBattery != null)
					player.gunBattery.activateGunWithName(key);
				MDebug.Log("[POWERUPS] collected " + key);
			}
			else if (GameController.positionIsOutsideCullingBounds(p))
			{
				removeAt(i, true);
			}
		}
	}

	void removeAt(int i, bool release)
	{
		GameObject pickup = collectables[i];
		collectables.RemoveAt(i);
		collectableKeys.RemoveAt(i);
		// With release false the object is only untracked.
		if (!release || pickup == null)
			return;
		if (ObjectFactory.instance != null)
			ObjectFactory.instance.returnPooledObject(pickup);
		else
			Destroy(pickup);
	}

	void clearCollectables()
	{
		for (int i = collectables.Count - 1; i >= 0; i--)
			removeAt(i, true);
	}
}
