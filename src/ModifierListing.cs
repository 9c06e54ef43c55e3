using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One modifier row of a mission display: name and a plus or minus mark.
/// </summary>
public class ModifierListing : MonoBehaviour
{
	public Text modifierName;
	public GameObject plusSymbol;
	public GameObject minusSymbol;
}
