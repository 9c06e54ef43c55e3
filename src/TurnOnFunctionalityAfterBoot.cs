/*
 * Sends turnOn to each listed object; objects lacking that method are skipped without error.
 */
using UnityEngine;

public class TurnOnFunctionalityAfterBoot : MonoBehaviour 
{
	public GameObject[] objectsToSendMessageTo;
	void bootstrap()
	{
		for(int i = 0; i < objectsToSendMessageTo.Length; i++)
		{
			objectsToSendMessageTo[i].SendMessage("turnOn",SendMessageOptions.DontRequireReceiver);
		}
	}
}
