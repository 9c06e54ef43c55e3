/*
 * Turns touch, mouse, flight-cursor or faked input into player movement. While input is active and
 * a touch is down, each frame raycasts the clamped screen point onto this object and hands the hit
 * point to the player's movement. Notifications switch input on and off. The first touch after
 * activation posts FirstPlayerInputNotification, delayed so it arrives no sooner than 0.5 seconds
 * after activation. touchDown and touchUp come from UIEventCollector, or from Update when the
 * flight cursor drives the mouse.
 */
using UnityEngine;

public class TouchEventCollector : MonoBehaviour
{
	public Camera playerCamera;
	public PlayerController player;
	public LayerMask playerInputMask;
	bool touchIsDown;
	public float raycastDistance;
	bool checkForInput;
	public bool fakeInputDown;
	public float controllerMovementSpeed = 0.1f;
	public Vector3 fakeScreenPosition = Vector3.zero;
	public bool enableMultiTouch;
	bool firstTouch = true;
	float firstTouchTime;
	public Vector2 screenPointMax;
	public Vector2 screenPointMin;
	Ray raycastRay; //cache
	RaycastHit theHit; // cache

	// For getting the location of the point of touch between touchUp and touchDown.
	public Vector2 cachedTouchPoint;


	void Awake()
	{
		Input.multiTouchEnabled = enableMultiTouch;
	}


	void Start()
	{
		if(player == null)
		{
			player = FindObjectOfType<PlayerController>();
		}
		Vector3 selfPosition = Vector3.zero;  // the player will not interact with the flightplane if this is set above 0
		selfPosition.y = GameController.playFieldHeight;
		transform.position = selfPosition;
		// Lets rays reach across the camera's whole clip range.
		raycastDistance = playerCamera.farClipPlane - playerCamera.nearClipPlane;

		NotificationServer.instance.addObserver(gameObject,"GameTouchInputWillMoveOutNotification",inputShouldDeactivate);
		NotificationServer.instance.addObserver(gameObject,"GameTouchInputWillMoveInNotification",inputShouldActivate);
		NotificationServer.instance.addObserver(gameObject,"BonusRoundWillStartNotification",bonusRoundStart);
		NotificationServer.instance.addObserver(gameObject,"PlayerShouldContinueNotification",continueNotification);
	}

	public void inputShouldDeactivate(object note)
	{
		checkForInput = false;
	}

	public void inputShouldActivate(object note)
	{
		MDebug.LogRed("First touch is true!");
		firstTouch = true; // needed for tapToStart, might not be ideal
		firstTouchTime = Time.timeSinceLevelLoad;
		checkForInput = true;
	}

	public void continueNotification(object note)
	{
		firstTouch = false; // needed for tapToStart, might not be ideal
	}

	public void bonusRoundStart(object note)
	{
		firstTouch = false; // needed for tapToStart, might not be ideal
	}

	public void touchDown()
	{
		player.playerMovement.touchDown();
		touchIsDown = true;
		findInputPosition();
		// When isInGameMode reports true, a touch is not treated as the first.
		if(GameController.instance.isInGameMode())
		{
			firstTouch = false;
		}
		if(firstTouch)
		{
			firstTouch = false; // needed for tapToStart, might not be ideal
			float touchValue = Time.timeSinceLevelLoad - firstTouchTime;
			// A touch 0.2 seconds after activation waits a further 0.3 seconds, so the
			// notification lands 0.5 seconds after activation.
			if(touchValue < 0.45f)
			{
				AnimationHelper.playAfterDelay(this,0.5f - touchValue, ()=>{
					NotificationServer.instance.postNotification("FirstPlayerInputNotification");
				});
			}
			else
			{
				NotificationServer.instance.postNotification("FirstPlayerInputNotification");
			}
		}
	}
	
	public void touchUp()
	{
		// Releases are ignored until a first touch has been taken.
		if(firstTouch)
		{
			return;
		}
		player.playerMovement.touchUp();
		touchIsDown = false;
	}

	public void pointerDidMove()
	{
		// Drag or move events start a touch only if none is down.
		if(touchIsDown) return;
		touchDown();
	}

	public void findInputPosition()
	{
		// Real touches take priority over the mouse, and the mouse over faked input; nothing
		// happens if none is present.
		if(Input.touchCount > 0)
		{
			raycastScreenPoint(Input.GetTouch(0).position);
		} 
		else if(Input.GetMouseButton(0))
		{
			if(FlightCursor.useForMousePos)
			{
				raycastScreenPoint(FlightCursor.instance.positionAsScreenPoint);
			}
			else
			{
				raycastScreenPoint(Input.mousePosition);

			}
		} 
		else if(fakeInputDown)
		{
			raycastScreenPoint(fakeScreenPosition);
		}
	}


	public void Update()
	{
		if(!checkForInput)
			return;
		if(FlightCursor.useForMousePos)
		{
			// With the flight cursor in use, mouse presses and releases are polled here.
			if(!touchIsDown && Input.GetMouseButtonDown(0))
			{
				touchDown();
			}
			if(touchIsDown && Input.GetMouseButtonUp(0))
			{
				touchUp();
			}

		}		
		if(!touchIsDown)
			return;
		findInputPosition();
	}


	public Vector2 limitedScreenPoint(Vector2 thePoint)
	{
		// Clamping is done in viewport space, so screenPointMin and screenPointMax are fractions
		// of the screen.
		Vector3 vec = playerCamera.ScreenToViewportPoint(thePoint);
		if(vec.x > screenPointMax.x)
		{
			vec.x = screenPointMax.x;
		}
		if(vec.y > screenPointMax.y)
		{
			vec.y = screenPointMax.y;
		}
		
		if(vec.x < screenPointMin.x)
		{
			vec.x = screenPointMin.x;
		}
		if(vec.y < screenPointMin.y)
		{
			vec.y = screenPointMin.y;
		}
		return playerCamera.ViewportToScreenPoint(vec);
	}

	public bool raycastScreenPoint(Vector2 thePoint)
	{
		raycastRay = playerCamera.ScreenPointToRay(limitedScreenPoint(thePoint));
		// Stores the unclamped point, which is also what moveToPosition receives as a viewport
		// position.
		cachedTouchPoint = thePoint;
		if(Physics.Raycast(raycastRay,out theHit,raycastDistance,playerInputMask))
		{
			// A hit on another object returns false without moving anything; a miss still returns
			// true.
			if(theHit.transform.gameObject != gameObject)
			{
				return false;
			}
			player.playerMovement.moveToPosition(theHit.point, playerCamera.ScreenToViewportPoint(thePoint));
		}
		return true;
	}
}
