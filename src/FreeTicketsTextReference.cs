using UnityEngine;

/// <summary>
/// Points at the free tickets line of the daily missions info panel.
/// </summary>
public class FreeTicketsTextReference : MonoBehaviour
{
	public GameObject theThing;
}
