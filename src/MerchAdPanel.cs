using UnityEngine;

/// <summary>
/// Marks a kiosk merchandise panel; MenuController shows each one by its GameObject name.
/// </summary>
public class MerchAdPanel : MonoBehaviour
{
}
