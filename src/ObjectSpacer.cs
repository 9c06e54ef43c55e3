using UnityEngine;

/// <summary>
/// Lays out the active children of this object in a row, horizontalSpace apart, in sibling order.
/// </summary>
public class ObjectSpacer : MonoBehaviour
{
	public float horizontalSpace = 2f;

	public void clearObjects()
	{
		for (int i = transform.childCount - 1; i >= 0; i--)
			DestroyImmediate(transform.GetChild(i).gameObject);
	}

	public void placeObject(GameObject theObject)
	{
		theObject.transform.SetParent(transform, false);
	}

	public void spaceObjects()
	{
		int slot = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			Vector3 position = child.localPosition;
			position.x = slot * horizontalSpace;
			child.localPosition = position;
			slot++;
		}
	}
}
