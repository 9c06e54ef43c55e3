/*
 * An editor-created asset that holds a plain list of prefab references.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/List Of Prefabs")]
public class ListOfPrefabs : ScriptableObject
{
	public List<GameObject> prefabs = new List<GameObject>();
}
