/*
 * Moves this object onto the player each LateUpdate; the player is looked up only once.
 */
using UnityEngine;

public class TransformFollowPlayer : MonoBehaviour 
{
	GameObject player;
	bool haveCache;

	void LateUpdate ()
	{
		if(!haveCache)
		{
			player = GameController.instance.player.gameObject;
			haveCache = true;
		}
		transform.position = player.transform.position;
	}
}
