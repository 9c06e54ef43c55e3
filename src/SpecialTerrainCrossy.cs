using System.Collections.Generic;
using UnityEngine;

// Takes over tile generation for its tables (a road-crossing terrain): every row is built from one lane table in
// turn (grass, road, road, river …), so the rows form lanes across the play field.
public class SpecialTerrainCrossy : MonoBehaviour
{
    public List<string> tableNames = new List<string>();
    public List<string> laneTables = new List<string>();

    int laneIndex;

    public bool shouldHandleTable(string tableKey)
    {
        return !string.IsNullOrEmpty(tableKey) && tableNames.Exists(t => t.ToLower() == tableKey.ToLower()) && laneTables.Count > 0;
    }

    public void replaceTerrainFromTable(string tableKey, TerrainMachine machine)
    {
        laneIndex = 0;
        int perRow = EnvironmentController.isPCversion() ? 5 : 3;
        string lane = nextLane();
        for (int i = 0; i < machine.terrainBlocks.Count; i++)
        {
            if (i > 0 && i % perRow == 0) lane = nextLane();
            replaceBlock(machine, i, tileFor(lane));
        }
        NotificationServer.instance.postNotification("TerrainDidChangeNotification", tableKey);
    }

    public void addNewTerrain(TerrainMachine machine)
    {
        string lane = nextLane();
        Vector3 position = machine.addPosition();
        bool wide = EnvironmentController.isPCversion();
        if (wide) machine.addFarLeftTile(tileFor(lane), position);
        machine.addLeftTile(tileFor(lane), position);
        machine.addCenterTile(tileFor(lane), position);
        machine.addRightTile(tileFor(lane), position);
        if (wide) machine.addFarRightTile(tileFor(lane), position);
    }

    string nextLane()
    {
        string lane = laneTables[laneIndex % laneTables.Count];
        laneIndex++;
        return lane;
    }

    // A special terrain's own tile takes block index's place (nothing when either is missing); the old block returns to
    // the pool. SpecialTerrainCny swaps its blocks through this too.
    public static void replaceBlock(TerrainMachine machine, int index, GameObject tile)
    {
        GameObject old = machine.terrainBlocks[index];
        if (tile == null || old == null) return;
        tile.transform.parent = machine.terrainRoot.transform;
        tile.transform.localPosition = old.transform.localPosition;
        tile.transform.localEulerAngles = old.transform.localEulerAngles;
        ObjectFactory.instance.returnPooledObject(old);
        machine.terrainBlocks[index] = tile;
    }

    static GameObject tileFor(string laneTable)
    {
        string key = LootDropTableController.instance.dropLoot(laneTable);
        return ObjectFactory.instance.pooledObject(key);
    }
}
