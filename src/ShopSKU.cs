using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop product: its asset name is the store product id, and buying it gives each item.
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Shop SKU")]
public class ShopSKU : ScriptableObject
{
	[System.Serializable]
	public class Item
	{
		public string itemID;
		public int count = 1;
	}

	public List<Item> items = new List<Item>();
}
