/*
 * Wraps one AudioSource with ducking, fades and clip playback, fetching the component lazily in
 * most methods if Awake has not set it yet. duckToVolume records the current volume in saveVolume
 * and unDuck ramps back to it, so unDuck is meant to follow a duckToVolume. All ramps run as
 * coroutines on this behaviour.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSourceController : MonoBehaviour
{

	internal AudioSource mySource;
	public bool soundIsOn;

	/// <summary>
	/// Volume captured by the last duckToVolume; it is 0 until the first duck.
	/// </summary>
	float saveVolume;

	void Awake()
	{
		if(mySource == null)
		mySource = GetComponent<AudioSource>();
	}

	public void duckToVolume(float finalVolume)
	{
		// Captured even when the source is stopped, so a later unDuck returns to this value.
		saveVolume = mySource.volume;

		if(mySource.isPlaying)
			AnimationHelper.lerpMe(this,0.2f,delegate (float lerpValue) {
				mySource.volume = Mathf.Lerp(saveVolume, finalVolume,lerpValue);
			});
	}

	public void unDuck()
	{
		if(mySource.isPlaying)
		{
			float startVolume = mySource.volume;
			AnimationHelper.lerpMe(this,0.1f,delegate (float lerpValue) {
				mySource.volume = Mathf.Lerp(startVolume, saveVolume,lerpValue);
			});
		}
	}

	public void setPitch(float newPitch)
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		mySource.pitch = newPitch;
	}

	public void fadeTo(float finalVolume, float time)
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		// Cancels any duck or fade still running on this behaviour, so two lerps never write
		// volume at once.
		StopAllCoroutines();
		float startVolume = mySource.volume;
		AnimationHelper.lerpMe(this,time,delegate (float lerpValue) {
			mySource.volume = Mathf.Lerp(startVolume, finalVolume,lerpValue);
		});
	}

	public bool isPlaying()
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		return mySource.isPlaying;
	}
	public void stopSource()
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		mySource.Stop();
	}

	public bool isLooping()
	{
		return mySource.loop;
	}

	public float clipLength()
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		return mySource.clip.length;
	}

	public void playClip(AudioClip theClip, float volume, bool loops)
	{
		playClip(theClip,volume,1f,loops);
	}
	public void playClip(AudioClip theClip, float volume, float pitch, bool loops, 
	    UnityEngine.Audio.AudioMixerGroup mixerGroup = null)
	{
		if(mySource == null)
		{
			mySource = GetComponent<AudioSource>();
		}
		// Stops the source and rewinds time to 0 so the new clip starts from its beginning; a null
		// mixerGroup leaves the output unrouted to any mixer group.
		mySource.Stop();
		mySource.pitch = pitch;
		mySource.clip = theClip;
		mySource.loop = loops;
		mySource.volume = volume;
		mySource.outputAudioMixerGroup = mixerGroup;
		mySource.time = 0;
		// With sound off, the source stays fully configured but silent.
		if(!soundIsOn)
			return;
		mySource.Play();
	}
}
