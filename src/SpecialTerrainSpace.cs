using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Same pattern as the ocean handler but for the scrolling space backdrop, which also follows
/// treadmill direction.
/// </summary>
public class SpecialTerrainSpace : MonoBehaviour
{
	//+++ bindings
	public BackgroundTileAnimator spaceBackground;
	public List<string> spaceTableName;

	//+++ instance variables
	Transform parentCamera;

	//+++ editable properties
	public float forwardSpeed = 0.1f;
	public float reverseSpeed = -0.1f;

	/// <summary>
	/// Sent by the game controller's bootstrap (its object is one of the bootstrap objects); until
	/// it runs, no notifications arrive and parentCamera stays null.
	/// </summary>
	void bootstrap()
	{
		NotificationServer.instance.addObserver(this.gameObject,"TerrainDidChangeNotification",terrainDidChange);
		NotificationServer.instance.addObserver(this.gameObject,"TerrainSpeedChangeNotification",terrainSpeedChange);

		parentCamera = spaceBackground.transform.parent;
	}

	void terrainDidChange(object note)
	{
		string tableName = note as string;

		for(int i = 0;i<spaceTableName.Count;i++)
		{
			if(tableName.ToLower() == spaceTableName[i].ToLower())
			{
				spaceBackground.gameObject.SetActive(true);
				// Moves the backdrop up one level to its camera's parent; cleanUp restores the
				// camera as parent.
				spaceBackground.transform.parent = parentCamera.parent;
				return;
			}
		}

		cleanUp();
	}

	void terrainSpeedChange(object note)
	{
		// The speed notification carries a boxed bool; any other payload throws on this cast.
		bool forward = (bool)note;

		if (forward)
		{
			spaceBackground.ySpeed = forwardSpeed;
		}
		else
		{
			spaceBackground.ySpeed = reverseSpeed;
		}
	}

	void cleanUp()
	{
        if (!Application.isPlaying)
        {
            return;
        }

		spaceBackground.transform.parent = parentCamera;
		spaceBackground.gameObject.SetActive(false);
	}
}
