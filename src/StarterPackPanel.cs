using UnityEngine;

/// <summary>
/// Marks the starter pack banner, whose hidden buttons navigation steps over.
/// </summary>
public class StarterPackPanel : MonoBehaviour
{
}
