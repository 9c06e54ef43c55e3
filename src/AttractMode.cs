/*
 * Runs a PAX-mode attract demo by starting the GameAutoplayer once a deadline passes, and pushes
 * that deadline back whenever Stop is called. bootstrap waits two seconds and then either disables
 * this object when PaxMode is off, or marks itself bootstrapped and subscribes to two
 * notifications that stop the demo for fitoutScreenWaitTime. Update starts the autoplayer half a
 * second after Time.time passes nextStartTime.
 */
using UnityEngine;

public class AttractMode : SingletonMono<AttractMode>
{
	public GameAutoplayer autoPlayer;
	public GUIStyle debugStyle;
	public Rect debugRect;

	public float fitoutScreenWaitTime = 5f;
	public float noInputWaitTime = 10f;


	public static bool started
	{
		get;
		private set;
	}

	/// <summary>
	/// Shared deadline in Time.time seconds; the demo may start only after it.
	/// </summary>
	static float nextStartTime;

	static bool bootstrapped = false;

	void bootstrap()
	{
		// wait two seconds then initialize!
		AnimationHelper.playAfterDelay(GameController.instance, 2f, delegate {			
			MDebug.Log("pax mode in env? "+EnvironmentController.boolForKey("ispaxdemo"));
			if(!ConfigurationController.PaxMode)
			{
				gameObject.SetActive(false);
				return;
			}
			bootstrapped = true;
			NotificationServer.instance.addObserver(gameObject, "ShowFitoutDidCompleteNotification",delegate() {
				Stop(fitoutScreenWaitTime);
			});
			NotificationServer.instance.addObserver(gameObject, "GameShouldLoadNotification",delegate() {
				Stop(fitoutScreenWaitTime);
			});
		});
	}

	public static void Stop()
	{
		// Calls made before bootstrap has finished are ignored.
		if(!ConfigurationController.PaxMode || !bootstrapped)
			return;
		Stop(instance.noInputWaitTime);
	}
	public static void Stop(float time)
	{
		if(!ConfigurationController.PaxMode || !bootstrapped)
			return;
		// Max keeps the later deadline. With nextStartTime 30, Time.time 22 and time 5, the result
		// stays 30 rather than dropping to 27.
		nextStartTime = Mathf.Max(nextStartTime, Time.time + time);
		started = false;
		// Also cancels a pending delayed start, because that 0.5 s delay runs as a coroutine on
		// this behaviour.
		instance.StopAllCoroutines();
		if(instance.autoPlayer.gameObject.activeSelf)
		{
			instance.autoPlayer.stopAutoplayerForAttractMode();
		}
	}

	void Update()
	{
		if(!ConfigurationController.PaxMode)
			return;
		if(!bootstrapped)
		{
			// Until bootstrap completes, the deadline keeps sliding forward, so the first start
			// comes at least fitoutScreenWaitTime later.
			nextStartTime = Time.time + fitoutScreenWaitTime;
		}
		if(bootstrapped && Time.time > nextStartTime && !started)
		{
			// Set before the delay, so only one start is scheduled per cycle.
			started = true;
			AnimationHelper.playAfterDelay(this, 0.5f, autoPlayer.startAutoplayerForAttractMode);
		}
	}
}
