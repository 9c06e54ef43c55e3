using UnityEngine;

/// <summary>
/// Has no behaviour; it does nothing when attached.
/// </summary>
public class TerrainTileFactory : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
