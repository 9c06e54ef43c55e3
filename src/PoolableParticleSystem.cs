/*
 * Pooled particle effect that scales itself to the explosion quality setting. When it leaves the
 * pool it rechecks the setting, and if that changed it turns every child emitter back on and then
 * switches a share of them off. startSystem plays it unless quality is Off, and fires its sound
 * event either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolableParticleSystem : MonoBehaviourThatPools
{
	public ParticleSystem theSystem;
	public SoundEventType soundEvent;
	public bool resetPosition;
	LODController.DeviceQualityLevel quality = LODController.DeviceQualityLevel.High;
	List<GameObject> turnedOffEmmitters = new List<GameObject>();
	
	void turnOnSubEmmitters()
	{
		for (int i = 0; i < turnedOffEmmitters.Count; i++)
		{
			turnedOffEmmitters[i].SetActive(true);
		}
		turnedOffEmmitters.Clear();
	}
	
	/// <summary>
	/// Draws indices from 0 to numberToTurnOff-1 and never switches off this object's own system. A
	/// repeated draw records the same object again, which re-enabling handles. Nothing is switched
	/// off with one system or fewer.
	/// </summary>
	void turnOffSubEmmitters(int numberToTurnOff, ParticleSystem[] particles)
	{
		int count = 0;
		if (particles.Length > 1)
		{
		for (count = 0; count < numberToTurnOff; count ++)
		{
			int index = Random.Range(0, numberToTurnOff);
			if (particles[index].gameObject != gameObject)
			{
				turnedOffEmmitters.Add (particles[index].gameObject);
				particles[index].gameObject.SetActive(false);
			}
		}
		}
	}
	
	void setQuality()
	{
		quality = LODController.instance.ExplosionQuality;
		// Re-enabling must come first: GetComponentsInChildren without includeInactive skips
		// inactive objects, so emitters switched off earlier would not be counted.
		turnOnSubEmmitters();

		if (quality == LODController.DeviceQualityLevel.Off || quality == LODController.DeviceQualityLevel.High)
		{
			return;
		}
		
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		int numberToTurnOff = 0;
		
		if (quality == LODController.DeviceQualityLevel.Low)
		{
			// Integer division: with 7 systems, Low switches off 7/3*2 = 4 and Medium switches off
			// 7/2 = 3.
			numberToTurnOff = particles.Length/3;
			numberToTurnOff *= 2;
		}
		else if (quality == LODController.DeviceQualityLevel.Medium)
		{
			particles = GetComponentsInChildren<ParticleSystem>();
			numberToTurnOff = particles.Length/2;
		}
		
		turnOffSubEmmitters(numberToTurnOff, particles);
	}
	
	public override void OnEnterPool(MonoBehaviourObjectPool pool)
	{
		theSystem.Stop ();
		if (resetPosition)
		{
			transform.position = Vector3.zero;
		}
	}
	
	public override void OnExitPool(MonoBehaviourObjectPool pool)
	{
		if (resetPosition)
		{
			transform.position = Vector3.zero;
		}

		if (quality != LODController.instance.ExplosionQuality)
		{
			setQuality();
		}
		
		if (quality == LODController.DeviceQualityLevel.Off)
		{
			theSystem.Stop ();
		}
	}
	
	public void startSystem()
	{
		if (LODController.instance.ExplosionQuality != LODController.DeviceQualityLevel.Off)
		{
			theSystem.Play(true);
		}
		SoundController.playSoundEvent(soundEvent);
	}
}
