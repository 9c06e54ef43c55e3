using UnityEngine;


public class Workspace : MonoBehaviour
{
	/// <summary>
	/// Removes its GameObject in Awake, before Start can run.
	/// </summary>
	private void Awake()
	{
		Destroy(gameObject);
	}
}
