using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirms sent support data and shows its reference id.
/// </summary>
public class SupportDataSentPanel : MonoBehaviour
{
	public Text guidText;
}
