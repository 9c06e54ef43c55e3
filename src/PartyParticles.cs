using System.Collections;
using UnityEngine;

/// <summary>
/// A confetti burst: plays every particle system under it with a sound, and stops them again after
/// the given seconds.
/// </summary>
public class PartyParticles : MonoBehaviour
{
	public void explode(SoundEventType sound)
	{
		explode(sound, 0f);
	}

	public void explode(SoundEventType sound, float secs)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < systems.Length; i++)
			systems[i].Play();
		SoundController.playSoundEvent(sound);
		if (secs > 0f)
			StartCoroutine(stopAfter(systems, secs));
	}

	IEnumerator stopAfter(ParticleSystem[] systems, float secs)
	{
		yield return new WaitForSeconds(secs);
		for (int i = 0; i < systems.Length; i++)
			systems[i].Stop();
	}
}
