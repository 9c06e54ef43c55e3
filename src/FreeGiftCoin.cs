/*
 * Animates one reward coin or ticket from its original local position: it flies out to a random
 * spot, then homes in on a target and lands. On landing it can add its amount to the wallet, play
 * a sound and hide. reset and explode both return it to the remembered start, so the same coin can
 * be reused for every burst.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// One coin or ticket of a burst: it flies out from its start, then home to the target, and
/// disappears there. A coin told to pay puts its amount into the wallet when it lands.
/// </summary>
public class FreeGiftCoin : MonoBehaviour
{
	public float explosionTime = 0.5f;
	public float returnTime = 1f;
	public float randomDurationTweak = 0.25f;
	public float explosionRadius = 2f;
	public SoundEventType landSound = SoundEventType.none;

	/// <summary>
	/// Running total this coin has added to the wallet since the last reset.
	/// </summary>
	internal int credited;
	Vector3 startPosition;
	bool startKnown;

	void rememberStart()
	{
		// Only the first call records the position, so the start stays the original layout spot
		// even after the coin has moved.
		if (startKnown)
			return;
		startKnown = true;
		startPosition = transform.localPosition;
	}

	public void reset()
	{
		rememberStart();
		StopAllCoroutines();
		credited = 0;
		transform.localPosition = startPosition;
		gameObject.SetActive(false);
	}

	public void explode(Transform target, bool incrementWallet, bool playSound, int amountEach)
	{
		rememberStart();
		gameObject.SetActive(true);
		// On an inactive parent no coroutine can run, so the coin lands at once: it pays out
		// without sound.
		if (!gameObject.activeInHierarchy)
		{
			land(incrementWallet, false, amountEach);
			return;
		}
		// Stops any earlier flight so two animations never fight over the position.
		StopAllCoroutines();
		StartCoroutine(fly(target, incrementWallet, playSound, amountEach));
	}

	IEnumerator fly(Transform target, bool incrementWallet, bool playSound, int amountEach)
	{
		transform.localPosition = startPosition;
		// The outward offset lies in the local XY plane, up to explosionRadius on each axis.
		Vector3 outward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * explosionRadius;
		float outTime = explosionTime + Random.Range(0f, randomDurationTweak);
		// Loop progress stays below 1, so land snaps the coin back home as it hides.
		for (float t = 0f; t < outTime; t += Time.deltaTime)
		{
			transform.localPosition = Vector3.Lerp(startPosition, startPosition + outward, t / outTime);
			yield return null;
		}
		Vector3 burst = transform.position;
		float backTime = returnTime + Random.Range(0f, randomDurationTweak);
		for (float t = 0f; t < backTime; t += Time.deltaTime)
		{
			// The target is followed every frame. If it is destroyed, the coin finishes at the
			// burst point.
			Vector3 end = target != null ? target.position : burst;
			transform.position = Vector3.Lerp(burst, end, t / backTime);
			yield return null;
		}
		land(incrementWallet, playSound, amountEach);
	}

	void land(bool incrementWallet, bool playSound, int amountEach)
	{
		if (incrementWallet && amountEach > 0)
		{
			EconomyController.incrementWallet(amountEach);
			credited += amountEach;
		}
		if (playSound && landSound != SoundEventType.none)
			SoundController.playSoundEvent(landSound);
		transform.localPosition = startPosition;
		gameObject.SetActive(false);
	}
}
