using UnityEngine;
using Ellavex;

/// <summary>
/// Spawn point that fills itself with one pooled object rolled from a loot table.
/// </summary>
public class TerrainFeatureSpawn : MonoBehaviour
{
	//+++ instance variables
	public string spawnLootTable = "pink_city_building_table";
	GameObject terrainObject;

	void OnDrawGizmos()
	{
		// The green marker only shows while the spot is empty.
		if (terrainObject == null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawCube(transform.position + Vector3.up * 0.5f,new Vector3(0.5f,1f,0.5f));
		}
	}

	//+++ spawn additional terrain
	public void randomizeTerrain()
	{
		//+++ clear out the last thing
		clearTerrain();

		//+++ decide what terrain should be used
		string terrainKey = LootDropTableController.instance.dropLoot(spawnLootTable, null);

		//+++ spawn out the terrain
		terrainObject = ObjectFactory.instance.pooledObject(terrainKey);
		terrainObject.transform.parent = transform;
		// Inherits this spot's scale so the spawned piece matches the placeholder.
		terrainObject.transform.localScale = Vector3.one;
		terrainObject.transform.localPosition = Vector3.zero;
	}

	public void clearTerrain()
	{
		if (terrainObject == null)
		{
			return;
		}

		ObjectFactory.instance.returnPooledObject(terrainObject);

		terrainObject = null;
	}
}
