/*
 * Pooled tile that converts between integer grid indices and positions scaled by gridSize.
 */
using UnityEngine;

public class TerrainTile : MonoBehaviourThatPools
{
	//+++ terrain milestones
	public int xPosition;
	public int zPosition;
	public float gridSize;

	public bool isAtPosition(Vector3 position)
	{
		// Floors each axis, so with gridSize 5, x 12 maps to 2 and z -3 maps to -1.
		int blockX = Mathf.FloorToInt(position.x / gridSize);
		int blockZ = Mathf.FloorToInt(position.z / gridSize);
		if (blockX == xPosition && blockZ == zPosition)
		{
			return true;
		}

		return false;
	}

	public void moveToIndex(int x, int z)
	{
		//+++ remember our index
		xPosition = x;
		zPosition = z;

		//+++ find our proper position
		Vector3 tilePosition = new Vector3(x * gridSize, 0f, z * gridSize);

		//+++ set the position
		transform.localPosition = tilePosition;
	}
}
