/*
 * Drives an endless strip of pooled terrain tiles in rows of three, or five when
 * EnvironmentController.isPCversion() is true. bootstrap lays out the child blocks, sets the
 * direction and starts processTerrain. Every quarter second, processTerrain returns rows past the
 * cull marker to the pool and may append one row near the spawn marker. replaceTerrainFromTable
 * refills the terrainKeys shuffle bag from a loot table, swaps existing blocks one per frame, then
 * posts TerrainDidChangeNotification. terrainBlocks is the shared list, and culling relies on it
 * holding consecutive whole rows. Scroll speed lives on a MovementTreadmill component.
 */
using UnityEngine;
using Ellavex;
using System.Collections;
using System.Collections.Generic;

public class TerrainMachine : MonoBehaviour
{
    //+++ bindings
    public GameObject terrainRoot;
    public Transform workspaceRoot;
    public GameObject terrainTemplate;
    /// <summary>
    /// processTerrain treats each consecutive run of three (or five) entries as one row and samples
    /// its middle entry.
    /// </summary>
    public List<GameObject> terrainBlocks;
    /// <summary>
    /// Only the value at time 0 is read, negated, as the forward treadmill speed.
    /// </summary>
    public AnimationCurve treadmillSpeedOverTime;
    public float treadmillReverseSpeed;
	public GameObject lastObjectAdded;
	/// <summary>
	/// The upper and lower markers swap roles as spawn and cull points with direction.
	/// lowerTilePosition is also where placeAllBlocks starts its first row.
	/// </summary>
	public Transform upperTilePosition;
	public Transform lowerTilePosition;

    //+++ instance variables
    Transform cullPosition;
    Transform spawnPosition;
    public bool disableTerrain;

    //+++ terrain
    public string prefabPath = string.Empty;
    public float gridSize = 5.0f;
    /// <summary>
    /// Holds the current table's tile keys. While it is empty, no rows are added.
    /// </summary>
    public ShuffleBag<string> terrainKeys = new ShuffleBag<string>();

    //+++ singleton
    static TerrainMachine sharedInstance;
    /// <summary>
    /// Lazily finds and caches the scene's TerrainMachine. If none exists it logs an error, returns
    /// null and searches again on the next access.
    /// </summary>
    public static TerrainMachine instance
    {
        get
        {
            //	search for the object if needed
            if (sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<TerrainMachine>();

                if (sharedInstance == null)
                {
                    MDebug.LogError("Could not locate a TerrainMachine. Add one to the the scene.");
                }
            }

            //	done
            return sharedInstance;
        }
    }

    bool forward = true;
	public Color gizmoColor = Color.gray;

    float lastGridChange = 0f;
	public string oceanTerrainTable;
	public bool terrainHasShadows;
	public int firstTimeTerrainCount = 4;

	/// <summary>
	/// Editor-only relayout when gridSize has changed. Each placeAllBlocks call clears
	/// terrainBlocks, so afterwards it holds this object's own children.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}
		if (workspaceRoot == null)
		{
			return;
		}

		if (Mathf.Abs(lastGridChange - gridSize) > 0.0001f)
		{
			placeAllBlocks(workspaceRoot);
            placeAllBlocks(transform);
		}

		lastGridChange = gridSize;
	}

	/// <summary>
	/// The order matters: speed is zeroed and blocks are laid out first, and the direction markers
	/// must be set before processTerrain first reads them.
	/// </summary>
	public void bootstrap()
	{
		//+++ identify all the terrainblocks we have in the scene
		terrainBlocks.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            terrainBlocks.Add(transform.GetChild(i).gameObject);
        }

		//+++ hide all the old blocks
		haltTerrain();

        // Clears and rebuilds terrainBlocks from the same children, padding to 25 on desktop or
        // trimming to 15 otherwise during play.
        placeAllBlocks(transform);

		//+++ begin processing
		setMovementDirection(true);
		StartCoroutine(processTerrain());

		//+++ shadows
		terrainHasShadows = false;

		NotificationServer.instance.addObserver(this.gameObject,"GameOverNotification",gameOverNotification);
		NotificationServer.instance.addObserver(this.gameObject,"TerrainLightsNeedUpdateNotification",terrainLightsNeedUpdate);
	}

	public string currentTerrainTag = string.Empty;
	/// <summary>
	/// Reposts the current table so listeners re-evaluate it. Nothing is posted before a table is
	/// set.
	/// </summary>
	public void terrainLightsNeedUpdate(object note)
	{
		if (currentTable.Length > 0)
		{
			NotificationServer.instance.postNotification("TerrainDidChangeNotification",currentTable);
		}
	}

	public string lightTableForReset()
	{
		return currentTable;
	}

	public string currentTable = string.Empty;
	AudioSourceController loopController;
	string compoundSound;


	/// <summary>
	/// Counts as busy while a compound event or a loop is active. A compound event named after the
	/// table is preferred, and a plain loop starts only when that call returns false.
	/// </summary>
	public void startLoopSounds()
	{
		//+++ check for busy
		if (!string.IsNullOrEmpty(compoundSound) || loopController != null)
		{
			return;
		}

		//+++ make sure we have a compound sound event
		if (SoundController.playCompoundEvent(currentTable))
		{
			compoundSound = currentTable;
			return;
		}

		//+++ otherwise ensure we have a loop and start it
		loopController = SoundController.instance.playTerrainLoopEvent(currentTable);
	}

	public void stopLoopSounds()
	{
		if (!string.IsNullOrEmpty(compoundSound))
		{
			SoundController.stopCompoundEvent(compoundSound);
		}

		if (loopController != null)
		{
			loopController.stopSource();
		}

		compoundSound = null;
		loopController = null;
	}

	/// <summary>
	/// Returns early for an unchanged table. SpecialTerrainCrossy, then SpecialTerrainCny, can
	/// claim the table; a claimed table skips the bag refill and the notification. If the loot
	/// table yields null, currentTable is already updated but no block changes.
	/// </summary>
	public void replaceTerrainFromTable(string tableKey)
	{
		//+++ most times we should return early
		if (currentTable == tableKey)
		{
			return;
		}

		terrainHasShadows = false;

		if (tableKey == oceanTerrainTable)
		{
			setUpOcean(tableKey);
		}

		//+++ track what we're currently using
		currentTable = tableKey;

		// The tag is stored under the table name plus "_tag". A missing key gives an empty tag.
		string stringTerrainTag = EnvironmentController.stringForKey(currentTable + "_tag");
		if (stringTerrainTag == null)
		{
			currentTerrainTag = string.Empty;
		}
		else
		{
			currentTerrainTag = stringTerrainTag;
		}

		MDebug.LogYellow("[TERRAIN] The current terrain has the tag : " + currentTerrainTag);

		//+++ check for special handles
		SpecialTerrainCrossy specialHandler = gameObject.GetComponent<SpecialTerrainCrossy>();

        //+++ replace terrain
        if (specialHandler != null && specialHandler.shouldHandleTable(tableKey))
		{
			currentTable = tableKey;
			specialHandler.replaceTerrainFromTable(tableKey,this);
			return;
		}

        SpecialTerrainCny specialHandler2 = gameObject.GetComponent<SpecialTerrainCny>();
        if (specialHandler2 != null && specialHandler2.shouldHandleTable(tableKey))
        {
            currentTable = tableKey;
            specialHandler2.replaceTerrainFromTable(tableKey, this);
            return;
        }

		//+++ most of the time
        currentTable = tableKey;

		List<string> theTerrain = LootDropTableController.instance.allLootInTable(tableKey);
		if (theTerrain == null)
		{
			MDebug.Log("No tiles found: " + tableKey);
			return;
		}

        //+++ shuffle the terrain
        terrainKeys.Clear();
		terrainKeys.AddRange(theTerrain);

		StartCoroutine(spaceOutReplaceTerrainBlock());
	}

	/// <summary>
	/// processTerrain waits while this is true, so blocks are neither culled nor appended during
	/// the index-based swap.
	/// </summary>
	bool replacingTerriain;
	const int blocksPerFrame = 1;

	IEnumerator spaceOutReplaceTerrainBlock()
	{
		replacingTerriain = true;

		// With blocksPerFrame at 1 a yield follows every block, so 15 blocks take 15 frames before
		// the notification is posted.
		int count = blocksPerFrame;
		for (int i = 0; i < terrainBlocks.Count; i++)
		{
			replaceTerrainBlock(i);
			count--;

			if (count <= 0)
			{
				count = blocksPerFrame;
				yield return null;
			}
		}

		replacingTerriain = false;
		NotificationServer.instance.postNotification("TerrainDidChangeNotification",currentTable);
	}

	/// <summary>
	/// Only flags shadows and shows the overlay. SpecialTerrainOcean reparents the overlay when the
	/// change notification arrives.
	/// </summary>
	public void setUpOcean(string tableKey)
	{
		terrainHasShadows = true;
		//+++ setup the ocean terrain
		SpecialTerrainOcean oceanGridAssist = gameObject.transform.GetComponent<SpecialTerrainOcean>();
		oceanGridAssist.waterOverlay.SetActive(true);
	}

	/// <summary>
	/// Swaps in place. The new tile takes the old block's local position and rotation under
	/// terrainRoot. The old block gets a deactivation broadcast and returns to the pool, then the
	/// new one gets an activation broadcast.
	/// </summary>
	public void replaceTerrainBlock(int index)
	{
		//+++ decide what terrain should be used
		string terrainKey = terrainKeys.Next();
		GameObject terrainObject = ObjectFactory.instance.pooledObject(terrainKey);
		terrainObject.transform.parent = terrainRoot.transform;
		terrainObject.transform.localPosition = terrainBlocks[index].transform.localPosition;
        terrainObject.transform.localEulerAngles = terrainBlocks[index].transform.localEulerAngles;

        if (Application.isPlaying && terrainBlocks[index] != null)
        {
            terrainBlocks[index].BroadcastMessage("deactitvateSecondaryTerrainFeatures", SendMessageOptions.DontRequireReceiver);
        }
		ObjectFactory.instance.returnPooledObject(terrainBlocks[index]);
		terrainBlocks[index] = terrainObject;

        if (Application.isPlaying)
        {
            terrainObject.BroadcastMessage("actitvateSecondaryTerrainFeatures", SendMessageOptions.DontRequireReceiver);
        }

		if (disableTerrain)
		{
			terrainBlocks[index].SetActive(false);
		}
	}


	/// <summary>
	/// Ignored outside play mode. Forward culls at the lower marker, spawns at the upper one and
	/// slews to the negated curve start. Reverse swaps the markers and uses treadmillReverseSpeed.
	/// The posted bool tells listeners the direction.
	/// </summary>
	public void setMovementDirection(bool direction)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		forward = direction;
        if (forward)
        {
            cullPosition = lowerTilePosition;
            spawnPosition = upperTilePosition;

            slewToSpeed(treadmillSpeedOverTime.Evaluate(0f) * -1f, 0.3f);
        }
        else
        {
            cullPosition = upperTilePosition;
            spawnPosition = lowerTilePosition;

            slewToSpeed(treadmillReverseSpeed, 0.3f);
        }

		NotificationServer.instance.postNotification("TerrainSpeedChangeNotification",direction);
	}

	/// <summary>
	/// Tweens from the speed read now; for example, going from 0 toward -5, a lerpValue of 0.4
	/// gives -2. The completion callback then sets -5 exactly.
	/// </summary>
	void slewToSpeed(float speed, float slewTime)
	{
		MovementTreadmill treadmill = GetComponent<MovementTreadmill>();
		float startSpeed = treadmill.speed;

		//+++ tween it in
		AnimationHelper.lerpMe(this, slewTime, lerpValue => {
			treadmill.speed = Mathf.Lerp(startSpeed, speed, lerpValue);
		} ,() => {
			treadmill.speed = speed;
		});
	}

	void gameOverNotification(object note)
	{
		MovementTreadmill treadmill = GetComponent<MovementTreadmill>();
		// Quarters the current speed, for example -4 becomes -1.
		treadmill.speed = treadmill.speed * 0.25f;
	}

	public void haltTerrain()
	{
		MovementTreadmill treadmill = GetComponent<MovementTreadmill>();
		treadmill.speed = 0;
	}

	List<GameObject> cullList = new List<GameObject>();
	/// <summary>
	/// Loops for the component's lifetime. After waiting out any block replacement, it culls whole
	/// rows every 0.25 s and adds at most one row.
	/// </summary>
	private IEnumerator processTerrain()
	{
		//+++ track our desktop mode
		bool desktop = EnvironmentController.isPCversion();
		int desktopCheckCycle = 0;

		while (true)
		{
			while (replacingTerriain)
			{
				yield return null;
			}

			//+++ wait
			yield return new WaitForSeconds(0.25f);

			//+++ remove as needed
			cullList.Clear();

			// The post-increment compares 0 through 4, so the platform flag is refreshed every
			// fifth pass.
			if (desktopCheckCycle++ == 4)
			{
				desktopCheckCycle = 0;
				desktop = EnvironmentController.isPCversion();
			}

			if (desktop)
			{
				// Desktop rows hold five tiles, and i visits each middle at 2, 7, 12 and so on. A
				// row is culled once its middle is more than gridSize past the cull marker. The
				// bounds checks cover a short final row.
				for (int i = 2;i<terrainBlocks.Count;i+=5)
				{
					Vector3 blockPosition = terrainBlocks[i].transform.position;
					if (forward)
					{
						if (blockPosition.z < cullPosition.position.z - gridSize)
						{
							cullList.Add(terrainBlocks[i - 2]);
							cullList.Add(terrainBlocks[i - 1]);
							cullList.Add(terrainBlocks[i]);

							if (i + 1 >= terrainBlocks.Count)
							{
								continue;
							}
							cullList.Add(terrainBlocks[i + 1]);

							if (i + 2 >= terrainBlocks.Count)
							{
								continue;
							}
							cullList.Add(terrainBlocks[i + 2]);
						}
					}
					else if (blockPosition.z > cullPosition.position.z + gridSize)
					{
						cullList.Add(terrainBlocks[i - 2]);
						cullList.Add(terrainBlocks[i - 1]);
						cullList.Add(terrainBlocks[i]);

						if (i + 1 >= terrainBlocks.Count)
						{
							continue;
						}
						cullList.Add(terrainBlocks[i + 1]);

						if (i + 2 >= terrainBlocks.Count)
						{
							continue;
						}
						cullList.Add(terrainBlocks[i + 2]);
					}
				}
			}
			else
			{
				// Mobile rows hold three tiles with middles at 1, 4, 7 and so on. Here i + 1 is
				// read unchecked, so the list must hold whole rows.
				for (int i = 1; i < terrainBlocks.Count; i += 3)
				{
					Vector3 blockPosition = terrainBlocks[i].transform.position;
					if (forward)
					{
						if (blockPosition.z < cullPosition.position.z - gridSize)
						{
							cullList.Add(terrainBlocks[i - 1]);
							cullList.Add(terrainBlocks[i]);
							cullList.Add(terrainBlocks[i + 1]);
						}
					}
					else if (blockPosition.z > cullPosition.position.z + gridSize)
					{
						cullList.Add(terrainBlocks[i - 1]);
						cullList.Add(terrainBlocks[i]);
						cullList.Add(terrainBlocks[i + 1]);
					}
				}
			}

			// Removal waits until the scan finishes so the index arithmetic above runs on an
			// unchanged list.
			for (int i = 0;i<cullList.Count;i++)
			{
				terrainBlocks.Remove(cullList[i]);
                ObjectFactory.instance.returnPooledObject(cullList[i]);
			}

			//+++ add new terrain
			autoAddTerrain();
		}
	}

	/// <summary>
	/// Linear scan for the largest world z. Ties keep the earlier entry, and an empty list gives
	/// null.
	/// </summary>
	public Transform mostForwardTransform()
	{
		int count = terrainBlocks.Count;
		if (count < 1)
		{
			return null;
		}

		Transform forwardTransform = terrainBlocks[0].transform;
		for (int i = 1; i < count; i++)
		{
			if (forwardTransform.position.z < terrainBlocks[i].transform.position.z)
			{
				forwardTransform = terrainBlocks[i].transform;
			}
		}

		return forwardTransform;
	}

	public Transform mostReverseTransform()
	{
		int count = terrainBlocks.Count;
		if (count < 1)
		{
			return null;
		}

		Transform reverseTransform = terrainBlocks[0].transform;
		for (int i = 1; i < count; i++)
		{
			if (reverseTransform.position.z > terrainBlocks[i].transform.position.z)
			{
				reverseTransform = terrainBlocks[i].transform;
			}
		}

		return reverseTransform;
	}

	/// <summary>
	/// Forward adds a row while the frontmost tile is short of the spawn marker. Reverse adds while
	/// the rearmost tile is above spawn z minus gridSize. An empty list gets a row.
	/// </summary>
	public void autoAddTerrain()
	{
		if (terrainKeys.Count == 0)
		{
			return;
		}

		//+++ check for add as needed
		if (forward)
		{
			Transform forwardTransform = mostForwardTransform();
			if (forwardTransform == null)
			{
				addNewTerrain();
				return;
			}

			if (forwardTransform.position.z < spawnPosition.position.z)
			{
				addNewTerrain();
			}
		}
		else
		{
			Transform reverseTransform = mostReverseTransform();
			if (reverseTransform == null)
			{
				addNewTerrain();
				return;
			}

			if (reverseTransform.position.z > spawnPosition.position.z - gridSize)
			{
				addNewTerrain();
			}
		}
	}


	/// <summary>
	/// Row step used by addPosition. On desktop it is reduced by leftOffset.z, so 20 and 5 give a
	/// step of 15.
	/// </summary>
	public float zSpacing = 20f;
	public Vector3 leftOffset;
	public Vector3 rightOffset;
	public Vector3 oilers;
	/// <summary>
	/// Steps one row past the front tile, or behind the rear tile, from its local position. With no
	/// tiles it starts at z = -zSpacing. The add tile methods zero x afterwards.
	/// </summary>
	public Vector3 addPosition()
	{
		bool isNewTerrain = EnvironmentController.isPCversion();
		Transform t = null;
		if (forward)
		{
			t = mostForwardTransform();
		}
		else
		{
			t = mostReverseTransform();
		}

		if (t == null)
		{
			return new Vector3(0f,0f,-zSpacing);
		}

		Vector3 newPosition = t.localPosition;
		if(forward)
		{
            newPosition.z += isNewTerrain ? zSpacing - this.leftOffset.z : zSpacing;
		}
		else
		{
            newPosition.z -= isNewTerrain ? zSpacing - this.leftOffset.z : zSpacing;
        }

		return newPosition;
	}

	/// <summary>
	/// The five add tile methods differ only in x offset: twice leftOffset, leftOffset, none,
	/// rightOffset, and twice rightOffset. Each appends to terrainBlocks, so the call order sets
	/// the row's order in the list.
	/// </summary>
	public void addFarLeftTile(GameObject newTile, Vector3 tilePosition)
	{
		newTile.transform.parent = terrainRoot.transform;
		tilePosition.x = 0f;
		newTile.transform.localPosition = tilePosition * 1f + leftOffset * 2f;
		newTile.transform.localEulerAngles = oilers;

		terrainBlocks.Add(newTile);
	}
	public void addLeftTile(GameObject newTile, Vector3 tilePosition)
	{
		newTile.transform.parent = terrainRoot.transform;
		tilePosition.x = 0f;
		newTile.transform.localPosition = tilePosition * 1f + leftOffset;
		newTile.transform.localEulerAngles = oilers;

		terrainBlocks.Add(newTile);
	}
    public void addCenterTile(GameObject newTile, Vector3 tilePosition)
    {
        newTile.transform.parent = terrainRoot.transform;
        tilePosition.x = 0f;
        newTile.transform.localPosition = tilePosition * 1f;
        newTile.transform.localEulerAngles = oilers;
		terrainBlocks.Add(newTile);
    }
    public void addRightTile(GameObject newTile, Vector3 tilePosition)
    {
        newTile.transform.parent = terrainRoot.transform;
        tilePosition.x = 0f;
        newTile.transform.localPosition = tilePosition * 1f + rightOffset;
        newTile.transform.localEulerAngles = oilers;
		terrainBlocks.Add(newTile);
    }
    public void addFarRightTile(GameObject newTile, Vector3 tilePosition)
    {
        newTile.transform.parent = terrainRoot.transform;
        tilePosition.x = 0f;
        newTile.transform.localPosition = tilePosition * 1f + rightOffset * 2f;
        newTile.transform.localEulerAngles = oilers;
		terrainBlocks.Add(newTile);
    }

    /// <summary>
    /// Special handlers claiming currentTable add rows themselves. Otherwise the platform flag is
    /// read once so both far tiles follow one decision. Tiles are appended far left to far right,
    /// which keeps each row's middle at the index processTerrain samples.
    /// </summary>
    public void addNewTerrain()
	{
		//+++ check for special handles
		SpecialTerrainCrossy specialHandler = gameObject.GetComponent<SpecialTerrainCrossy>();

        //+++ replace terrain
        if (specialHandler != null && specialHandler.shouldHandleTable(currentTable))
		{
            specialHandler.addNewTerrain(this);
            return;
        }

        SpecialTerrainCny specialHandler2 = gameObject.GetComponent<SpecialTerrainCny>();
        if (specialHandler2 != null && specialHandler2.shouldHandleTable(currentTable))
        {
            specialHandler2.addNewTerrain(this);
            return;
        }
        
		//+++ most of the time
        if (terrainKeys.Count == 0)
		{
			return;
		}

        

		bool isNewTerrain = EnvironmentController.isPCversion();

		Vector3 newPosition = addPosition();

		GameObject newTile = null;

		if (isNewTerrain)
		{
			newTile = ObjectFactory.instance.pooledObject(terrainKeys.Next());
			addFarLeftTile(newTile, newPosition);
		}

		newTile = ObjectFactory.instance.pooledObject(terrainKeys.Next());
		addLeftTile(newTile, newPosition);

		newTile = ObjectFactory.instance.pooledObject(terrainKeys.Next());
		addCenterTile(newTile, newPosition);

		newTile = ObjectFactory.instance.pooledObject(terrainKeys.Next());
		addRightTile(newTile, newPosition);

		if (isNewTerrain)
		{
			newTile = ObjectFactory.instance.pooledObject(terrainKeys.Next());
			addFarRightTile(newTile, newPosition);
		}
	}

	public void placeBlock(GameObject newBlock)
	{
		//+++ place the block in the scene
		newBlock.transform.parent = workspaceRoot;
        placeAllBlocks(workspaceRoot);
	}

	public void placeAllBlocks(Transform theParent)
	{
        terrainBlocks.Clear();
        List<GameObject> tileList = new List<GameObject>();
        foreach (Transform tile in theParent)
        {
            tileList.Add(tile.gameObject);    
        }

		bool isNewTerrain = EnvironmentController.isPCversion();
        if (isNewTerrain && theParent == transform)
        {
            //+++ add extra parking spots as needed
            for (int i = tileList.Count; i < 25; i++)
            {
                GameObject extraTerrain = new GameObject("extraTerrain");
                extraTerrain.transform.parent = transform;
                tileList.Add(extraTerrain);
            }
        }

		// Off desktop during play, extras are destroyed from the end down to 15 entries, making
		// five rows of three.
		if(!isNewTerrain && theParent.transform && Application.isPlaying)
		{
			while(tileList.Count > 15)
			{
				Destroy(tileList[tileList.Count - 1]);
				tileList.RemoveAt(tileList.Count - 1);
			}
		}

        Vector3 newPosition = lowerTilePosition.position;

		// x runs from -offset to +offset along rightOffset, then wraps as z advances by gridSize.
		// On desktop, x goes -2 to 2, so every fifth tile starts a new row.
		int offset = isNewTerrain ? 2 : 1;
		int start = -offset;

		int x = start;
		for(int i = 0;i<tileList.Count;i++)
		{
			newPosition.x = 0f;
			terrainBlocks.Add(tileList[i]);
            tileList[i].transform.localEulerAngles = oilers;
			tileList[i].transform.localPosition = newPosition + rightOffset * x;
			x++;
			if (x > offset)
			{
				x = start;
				newPosition.z += gridSize;
			}
		}
	}
}
