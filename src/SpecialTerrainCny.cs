/*
 * Builds festival-street terrain for the tables it claims. replaceTerrainFromTable rewrites the
 * existing blocks, and addNewTerrain appends one row at a time. Both take each tile's key from a
 * loot drop table and the tile object from the object pool. rowCount is shared between the two so
 * gate rows keep their spacing; replaceTerrainFromTable resets it and counts the rows it rewrote.
 */
using System.Collections.Generic;
using UnityEngine;

// Takes over tile generation for its tables (a festival street): the centre column comes from the street table and
// the side columns from the side table, with a gate row every gateEvery rows.
public class SpecialTerrainCny : MonoBehaviour
{
    public List<string> tableNames = new List<string>();
    public string streetTable;
    public string sideTable;
    public string gateTable;
    public int gateEvery = 6;

    int rowCount;

    public bool shouldHandleTable(string tableKey)
    {
        // Table names are compared without regard to case.
        return !string.IsNullOrEmpty(tableKey) && tableNames.Exists(t => t.ToLower() == tableKey.ToLower());
    }

    public void replaceTerrainFromTable(string tableKey, TerrainMachine machine)
    {
        rowCount = 0;
        // Rows are five tiles wide on PC and three elsewhere; the middle column (perRow / 2, so 2
        // or 1) gets the street table.
        int perRow = EnvironmentController.isPCversion() ? 5 : 3;
        for (int i = 0; i < machine.terrainBlocks.Count; i++)
        {
            int column = i % perRow;
            // Counts rows as it goes. Replacing 12 blocks three to a row raises rowCount at blocks
            // 3, 6 and 9, leaving 3, so the next added row is row 4. Replaced rows never get
            // gates.
            if (column == 0 && i > 0) rowCount++;
            SpecialTerrainCrossy.replaceBlock(machine, i, tileFor(column == perRow / 2 ? streetTable : sideTable));
        }
        NotificationServer.instance.postNotification("TerrainDidChangeNotification", tableKey);
    }

    public void addNewTerrain(TerrainMachine machine)
    {
        rowCount++;
        // Every gateEvery-th row uses the gate table in all columns, including the centre. With
        // the default 6, rows 6, 12, 18 and so on are gates. A gateEvery of 0 or less, or no gate
        // table, turns gates off.
        bool gate = gateEvery > 0 && !string.IsNullOrEmpty(gateTable) && rowCount % gateEvery == 0;
        string side = gate ? gateTable : sideTable;
        Vector3 position = machine.addPosition();
        bool wide = EnvironmentController.isPCversion();
        // All tiles of the row share the one position from addPosition, added from far left to far
        // right.
        if (wide) machine.addFarLeftTile(tileFor(side), position);
        machine.addLeftTile(tileFor(side), position);
        machine.addCenterTile(tileFor(gate ? gateTable : streetTable), position);
        machine.addRightTile(tileFor(side), position);
        if (wide) machine.addFarRightTile(tileFor(side), position);
    }

    static GameObject tileFor(string table)
    {
        string key = LootDropTableController.instance.dropLoot(table);
        return ObjectFactory.instance.pooledObject(key);
    }
}
