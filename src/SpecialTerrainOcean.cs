/*
 * Shows a water overlay while the current terrain table matches one of the configured names,
 * case-insensitively, driven by terrain-change notifications. When shown, the overlay moves from
 * under its camera up to the camera's parent. cleanUp puts it back under the camera and hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialTerrainOcean : MonoBehaviour
{
	//+++ bindings
	public GameObject waterOverlay;
	public List<string> oceanTableNames;

	//+++ instance variables
	Transform parentCamera;

	//+++ editable properties
	public float forwardSpeed = 0.1f;
	public float reverseSpeed = -0.1f;

	void Start ()
	{
		NotificationServer.instance.addObserver(this.gameObject,"TerrainDidChangeNotification",terrainDidChange);
		NotificationServer.instance.addObserver(this.gameObject,"TerrainSpeedChangeNotification",terrainSpeedChange);

		// Captured before any reparenting so cleanUp can restore the overlay's original parent.
		parentCamera = waterOverlay.transform.parent;
	}

	void terrainDidChange(object note)
	{
		string tableName = note as string;

		for(int i = 0;i<oceanTableNames.Count;i++)
		{
			// The first match returns early, so cleanUp runs only when no name matches.
			if(tableName.ToLower() == oceanTableNames[i].ToLower())
			{
				waterOverlay.gameObject.SetActive(true);
				waterOverlay.transform.parent = parentCamera.parent;
				return;
			}
		}

		cleanUp();
	}

	void terrainSpeedChange(object note)
	{
	}

	void cleanUp()
	{
        if (!Application.isPlaying)
        {
            return;
        }

		waterOverlay.transform.parent = parentCamera;
		waterOverlay.gameObject.SetActive(false);
	}
}
