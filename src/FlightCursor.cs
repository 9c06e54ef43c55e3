using UnityEngine;

/// <summary>
/// The desktop builds' flying cursor: a UI marker that follows the mouse, kept inside the screen,
/// whose point the touch collector flies the craft to.
/// </summary>
public class FlightCursor : MonoBehaviour
{
	public static bool useForMousePos;
	public static FlightCursor instance;

	public Vector2 positionAsScreenPoint { get; private set; }

	void bootstrap()
	{
		instance = this;
		useForMousePos = EnvironmentController.isPCversion();
		positionAsScreenPoint = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		gameObject.SetActive(useForMousePos);
		MDebug.Log("[FLIGHT CURSOR] in use: " + useForMousePos);
	}

	void Update()
	{
		Vector3 mouse = Input.mousePosition;
		positionAsScreenPoint = new Vector2(Mathf.Clamp(mouse.x, 0f, Screen.width), Mathf.Clamp(mouse.y, 0f, Screen.height));
		transform.position = new Vector3(positionAsScreenPoint.x, positionAsScreenPoint.y, transform.position.z);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			useForMousePos = false;
		}
	}
}
