/*
 * Every move goes through jumpTo or slideTo, and both reset the bob's rest position. Update bobs
 * around that rest only while animation is requested and no slide is running. The backdrop fades
 * through one coroutine that always ends in setBackdropAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the title logo between off screen, the centre and the top, and fades its backdrop. While
/// asked to animate (LogoShouldAnimateNotification) the logo bobs gently.
/// </summary>
public class LogoMover : MonoBehaviour
{
	public Transform logo;
	public Image backdrop;
	public Vector3 centerPosition = Vector3.zero;
	public Vector3 topPosition = new Vector3(0f, 500f, 0f);
	public Vector3 offscreenPosition = new Vector3(0f, 1500f, 0f);
	public float moveTime = 0.5f;
	public float fadeTime = 0.35f;
	public float bobHeight = 10f;
	public float bobSpeed = 2f;

	/// <summary>
	/// The point the bob oscillates around. Each move sets it to the move's destination, so bobbing
	/// resumes at the new place.
	/// </summary>
	Vector3 restPosition;
	bool animating;
	Coroutine moveRoutine;
	Coroutine fadeRoutine;

	Transform target { get { return logo != null ? logo : transform; } }

	void Awake()
	{
		restPosition = target.localPosition;
	}

	void Start()
	{
		NotificationServer.instance.addObserver(gameObject, "LogoShouldAnimateNotification", (object note) => { animating = true; });
		NotificationServer.instance.addObserver(gameObject, "LogoShouldNotAnimateNotification", (object note) => { animating = false; });
	}

	void Update()
	{
		// A running slide owns the position, so bobbing pauses until the slide finishes. With
		// bobHeight 10, the logo swings between rest-10 and rest+10.
		if (!animating || moveRoutine != null)
			return;
		target.localPosition = restPosition + Vector3.up * (Mathf.Sin(Time.time * bobSpeed) * bobHeight);
	}

	void jumpTo(Vector3 position)
	{
		stopMove();
		restPosition = position;
		target.localPosition = position;
	}

	void slideTo(Vector3 position)
	{
		stopMove();
		restPosition = position;
		// Coroutines can't start on an inactive object, so the move is applied at once instead.
		if (!gameObject.activeInHierarchy)
		{
			target.localPosition = position;
			return;
		}
		moveRoutine = StartCoroutine(slide(target.localPosition, position));
	}

	System.Collections.IEnumerator slide(Vector3 from, Vector3 to)
	{
		// Steps t by frame time, then snaps to the end, so the final position is exact even when
		// the last frame overshoots moveTime.
		for (float t = 0f; t < moveTime; t += Time.deltaTime)
		{
			target.localPosition = Vector3.Lerp(from, to, t / moveTime);
			yield return null;
		}
		target.localPosition = to;
		moveRoutine = null;
	}

	void stopMove()
	{
		if (moveRoutine != null)
			StopCoroutine(moveRoutine);
		moveRoutine = null;
	}

	public void goToOffscreenStart()
	{
		jumpTo(offscreenPosition);
	}

	public void goToScreenCenter(bool animated)
	{
		if (animated)
			slideTo(centerPosition);
		else
			jumpTo(centerPosition);
	}

	public void moveIn(bool animated)
	{
		goToScreenCenter(animated);
	}

	public void moveOut()
	{
		// Stops the bob first, so it won't keep pulling the logo once the slide ends off screen.
		animating = false;
		slideTo(offscreenPosition);
	}

	public void moveToTopScreen()
	{
		slideTo(topPosition);
	}

	public void jumpToTop()
	{
		jumpTo(topPosition);
	}

	public void moveInAtTop()
	{
		// Starts the slide from off screen unless the logo is already at the top, in which case
		// the slide has zero length.
		if (target.localPosition != topPosition)
			target.localPosition = offscreenPosition;
		slideTo(topPosition);
	}

	public void showBackdrop()
	{
		setBackdropAlpha(1f);
	}

	public void hideBackdrop()
	{
		setBackdropAlpha(0f);
	}

	public void fadeInBackdrop()
	{
		fadeBackdrop(1f);
	}

	public void fadeOutBackdrop()
	{
		fadeBackdrop(0f);
	}

	void setBackdropAlpha(float alpha)
	{
		if (backdrop == null)
			return;
		if (fadeRoutine != null)
			StopCoroutine(fadeRoutine);
		fadeRoutine = null;
		Color c = backdrop.color;
		c.a = alpha;
		backdrop.color = c;
		// The backdrop object is disabled when fully transparent and enabled otherwise.
		backdrop.gameObject.SetActive(alpha > 0f);
	}

	void fadeBackdrop(float alpha)
	{
		if (backdrop == null)
			return;
		if (!gameObject.activeInHierarchy)
		{
			setBackdropAlpha(alpha);
			return;
		}
		if (fadeRoutine != null)
			StopCoroutine(fadeRoutine);
		// Enabled before fading, so a fade-in from a hidden backdrop is visible. The fade starts
		// from the current alpha, so an interrupted fade continues smoothly.
		backdrop.gameObject.SetActive(true);
		fadeRoutine = StartCoroutine(fade(backdrop.color.a, alpha));
	}

	System.Collections.IEnumerator fade(float from, float to)
	{
		for (float t = 0f; t < fadeTime; t += Time.deltaTime)
		{
			Color c = backdrop.color;
			c.a = Mathf.Lerp(from, to, t / fadeTime);
			backdrop.color = c;
			yield return null;
		}
		fadeRoutine = null;
		// Finishes through setBackdropAlpha, so the exact target alpha is set and a fade to 0
		// disables the backdrop.
		setBackdropAlpha(to);
	}
}
