using UnityEngine;

namespace Ellavex {

	// Finds the scene's component of type T, or makes one on a new object that survives scene loads.
	public class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour {

		private static T sharedInstance;

		public static T Instance {
			get {
				if (sharedInstance == null) {
					sharedInstance = (T)FindObjectOfType(typeof(T));
					if (sharedInstance == null) {
						GameObject holder = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(holder);
						sharedInstance = holder.AddComponent<T>();
					}
				}
				return sharedInstance;
			}
		}
	}
}
