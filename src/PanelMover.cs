using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a panel in from its out offset and back. The panel and its children get panelWillMoveIn
/// (where a receiver may cancelMoveIn or deactivate the panel), panelDidMoveIn, panelWillMoveOut and
/// panelDidMoveOut. The notifications named in the inspector are posted as the panel starts to move
/// in or out (e.g. the touch control panel's GameTouchInputWillMoveIn/OutNotification).
/// </summary>
public class PanelMover : MonoBehaviour
{
	static int moveInCounter;

	/// <summary>
	/// Set on each move in from a running count, so the panel that moved in last is on top.
	/// </summary>
	public int index;
	public bool sticky;
	public Vector3 outOffset = new Vector3(0f, -2000f, 0f);
	public float moveInTime = 0.25f;
	public float moveOutTime = 0.2f;
	public string willMoveInNotification = string.Empty;
	public string willMoveOutNotification = string.Empty;

	public bool panelIsIn { get; private set; }
	public bool onTheWayOut { get; private set; }
	/// <summary>
	/// True from the move in (after panelWillMoveIn passed) until the move out starts.
	/// </summary>
	public bool isShowing { get; private set; }

	internal PanelHelper helper;

	Vector3 inPosition;
	bool inPositionKnown;
	bool moveInCancelled;
	bool skipNextMoveIn;
	bool skipNextMoveOut;
	bool moveInPending;
	Coroutine routine;
	MonoBehaviour routineHost;

	void Awake()
	{
		rememberInPosition();
	}

	void rememberInPosition()
	{
		if (inPositionKnown)
			return;
		inPositionKnown = true;
		inPosition = transform.localPosition;
	}

	MonoBehaviour runner
	{
		get
		{
			if (helper != null && helper.gameObject.activeInHierarchy)
				return helper;
			if (gameObject.activeInHierarchy)
				return this;
			return GameController.instance;
		}
	}

	void stopRoutine()
	{
		if (routine != null && routineHost != null)
			routineHost.StopCoroutine(routine);
		routine = null;
		routineHost = null;
	}

	void run(IEnumerator steps)
	{
		stopRoutine();
		routineHost = runner;
		if (routineHost == null)
		{
			while (steps.MoveNext()) { }
			return;
		}
		routine = routineHost.StartCoroutine(steps);
	}

	public void suppressNextMoveIn()
	{
		skipNextMoveIn = true;
	}

	public void suppressNextMoveOut()
	{
		skipNextMoveOut = true;
	}

	internal void takeSceneState()
	{
		rememberInPosition();
		isShowing = gameObject.activeSelf;
		panelIsIn = isShowing;
	}

	internal bool consumeSuppressedMoveOut()
	{
		bool skip = skipNextMoveOut;
		skipNextMoveOut = false;
		return skip;
	}

	public void cancelMoveIn()
	{
		moveInCancelled = true;
		if (moveInPending)
		{
			moveInPending = false;
			stopRoutine();
		}
	}

	public void movePanelIn()
	{
		movePanelIn(0f);
	}

	public void movePanelIn(float delay)
	{
		if (skipNextMoveIn)
		{
			skipNextMoveIn = false;
			MDebug.Log("[PANELS] move in of " + name + " suppressed");
			return;
		}
		// Already showing or about to: moving in again would send the messages twice.
		if ((isShowing && !onTheWayOut && gameObject.activeSelf) || moveInPending)
			return;
		rememberInPosition();
		moveInPending = true;
		moveInCancelled = false;
		run(moveIn(delay));
	}

	IEnumerator moveIn(float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		moveInPending = false;

		bool wasOnTheWayOut = onTheWayOut;
		onTheWayOut = false;
		if (!wasOnTheWayOut)
			transform.localPosition = inPosition + outOffset;
		moveInCancelled = false;
		gameObject.SetActive(true);
		index = ++moveInCounter;
		BroadcastMessage("panelWillMoveIn", SendMessageOptions.DontRequireReceiver);
		if (moveInCancelled || !gameObject.activeSelf)
		{
			MDebug.Log("[PANELS] move in of " + name + " cancelled");
			moveInCancelled = false;
			isShowing = false;
			panelIsIn = false;
			transform.localPosition = inPosition;
			gameObject.SetActive(false);
			routine = null;
			yield break;
		}
		isShowing = true;
		if (!string.IsNullOrEmpty(willMoveInNotification))
			NotificationServer.instance.postNotification(willMoveInNotification, this);

		Vector3 from = transform.localPosition;
		float t = 0f;
		while (t < moveInTime)
		{
			t += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(from, inPosition, Mathf.Clamp01(t / moveInTime));
			yield return null;
		}
		transform.localPosition = inPosition;
		panelIsIn = true;
		routine = null;
		BroadcastMessage("panelDidMoveIn", SendMessageOptions.DontRequireReceiver);
	}

	public void movePanelOut()
	{
		if (consumeSuppressedMoveOut())
		{
			MDebug.Log("[PANELS] move out of " + name + " suppressed");
			return;
		}
		if (moveInPending)
		{
			moveInPending = false;
			stopRoutine();
		}
		if (!isShowing || onTheWayOut)
			return;
		run(moveOut());
	}

	IEnumerator moveOut()
	{
		onTheWayOut = true;
		panelIsIn = false;
		if (!string.IsNullOrEmpty(willMoveOutNotification))
			NotificationServer.instance.postNotification(willMoveOutNotification, this);
		BroadcastMessage("panelWillMoveOut", SendMessageOptions.DontRequireReceiver);

		Vector3 from = transform.localPosition;
		Vector3 to = inPosition + outOffset;
		float t = 0f;
		while (t < moveOutTime && gameObject.activeInHierarchy)
		{
			t += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(from, to, Mathf.Clamp01(t / moveOutTime));
			yield return null;
		}
		BroadcastMessage("panelDidMoveOut", SendMessageOptions.DontRequireReceiver);
		onTheWayOut = false;
		isShowing = false;
		transform.localPosition = inPosition;
		routine = null;
		gameObject.SetActive(false);
	}
}
