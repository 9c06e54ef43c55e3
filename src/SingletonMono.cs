/*
 * Generic lazy singleton lookup. First access searches active objects for T, then inactive
 * children of the GameController's menu, logs an error if T is still missing, and caches the
 * result separately for each T.
 */
using UnityEngine;


public class SingletonMono<T> : MonoBehaviour
	where T : MonoBehaviour
{
	private static T sharedInstance;
	public static T instance
	{
		get
		{
			if (sharedInstance == null)
			{
				sharedInstance = FindObjectOfType<T>();
				if (sharedInstance == null && GameController.instance != null)
				{
					sharedInstance = GameController.instance.menuController.GetComponentInChildren<T>(true);
				}
				if (sharedInstance == null)
				{
					MDebug.LogError("Could not locate a " + typeof(T) + ". Add one to the scene.");
				}
			}
			return sharedInstance; 
		}
	}
}
