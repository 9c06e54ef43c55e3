/*
 * Posts "SpawnCollectableNotification" on a jittered timer. startDropping stops any running timer,
 * picks a base delay (replaced by the current terrain's configured interval when
 * useConfigIntervals is set) and sets the jitter. It then runs dropGenerator. stopDropping halts
 * the timer, and restart starts it again only if dropGenerator has run at least once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CollectableAutoDroppper : MonoBehaviour {
	public float dropDelay;
	public bool autodropperIsActive = false;
	public float delayRandomnessAmount = 0.15f;
	public bool useConfigIntervals = true;
	float delayRandomness = 0.1f;

	public void startDropping(float delay, float randomness) {
		StopAllCoroutines();
		dropDelay = delay;

		if (useConfigIntervals) {
			dropDelay = PowerupController.instance.spawnIntervalForCurrentTerrain();
		}

		// A zero or negative interval, for example from config, means no dropping; the previous
		// coroutine has already been stopped.
		if (dropDelay <= 0) {
			return;
		}

		// A delay of 4 with delayRandomnessAmount 0.15 gives a jitter of 0.6, so each wait falls
		// between 3.4 and 4.6 seconds.
		delayRandomness = dropDelay*delayRandomnessAmount;

		StartCoroutine(dropGenerator());
	}

	public void restart() {
		if (!autodropperIsActive) {
			return;
		}

		StartCoroutine(dropGenerator());
	}

	public void stopDropping() {
		StopAllCoroutines();
	}

	IEnumerator dropGenerator() {
		float delay = dropDelay + UnityEngine.Random.Range(-delayRandomness, delayRandomness);
		autodropperIsActive = true;

		yield return new WaitForSeconds(delay);

		NotificationServer.instance.postNotification("SpawnCollectableNotification");

        while (true)
        {
            // While the game is paused it polls every half second instead of counting toward a
            // drop.
            if (GameController.instance.gameIsPaused)
            {
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            delay = dropDelay + UnityEngine.Random.Range(-delayRandomness, delayRandomness);
            yield return new WaitForSeconds(delay);

			// After the first drop, later drops happen only while no daily mission is running.
			if (DailyMissionController.instance.currentDailyMission == null) {
				NotificationServer.instance.postNotification("SpawnCollectableNotification");
			}
        }
	}
}
