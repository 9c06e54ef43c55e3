using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The prize machine's coin return flap: a tap pushes it in, and reset puts it back.
/// </summary>
public class CoinReturnTapController : MonoBehaviour, IPointerClickHandler
{
	public Transform flap;
	public Vector3 pressedOffset = new Vector3(0f, 0f, 0.05f);

	Vector3 restPosition;
	bool restKnown;

	Transform target { get { return flap != null ? flap : transform; } }

	void Awake()
	{
		rememberRest();
	}

	void rememberRest()
	{
		if (restKnown)
			return;
		restKnown = true;
		restPosition = target.localPosition;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		rememberRest();
		target.localPosition = restPosition + pressedOffset;
	}

	public void reset()
	{
		rememberRest();
		target.localPosition = restPosition;
	}
}
