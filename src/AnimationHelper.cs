/*
 * Schedules callbacks after a delay or after some frames, and runs per-frame interpolations that
 * report a 0-to-1 progress to a step callback. Each public method picks a MonoBehaviour with
 * runner and starts one private iterator on it. It returns the Coroutine so the caller can stop
 * it. The curve fields are shapes that callers can pass in as the curve argument.
 */
using System;
using System.Collections;
using UnityEngine;
using Ellavex;

// Every helper runs as a coroutine on the MonoBehaviour it is given (the shared instance when that is null),
// so stopping that behaviour's coroutines cancels it.
public class AnimationHelper : SingletonMonobehaviour<AnimationHelper> {

	public AnimationCurve easeIn = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));
	public AnimationCurve easeOut = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));
	public AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	/// <summary>
	/// Rises past 1 to 1.1 at 70% of the time and then settles back to 1, so a value driven by this
	/// curve passes its target before it lands.
	/// </summary>
	public AnimationCurve overshoot = new AnimationCurve(new Keyframe(0f, 0f, 3f, 3f), new Keyframe(0.7f, 1.1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

	/// <summary>
	/// Unity's == also treats a destroyed owner as null, so work given a destroyed owner moves onto
	/// the shared instance.
	/// </summary>
	private static MonoBehaviour runner(MonoBehaviour owner) {
		if (owner == null) {
			return Instance;
		}
		return owner;
	}

	public static Coroutine playAfterDelay(MonoBehaviour instance, float delay, Action callback) {
		return runner(instance).StartCoroutine(afterDelay(delay, callback));
	}

	public static Coroutine playOnNextFrame(MonoBehaviour instance, Action callback) {
		return runner(instance).StartCoroutine(afterFrames(1, callback));
	}

	/// <summary>
	/// When frames is 0 or less, the callback runs at once, inside this call; when frames is 1, it
	/// runs on the next frame.
	/// </summary>
	public static Coroutine playAfterFrames(MonoBehaviour instance, int frames, Action callback) {
		return runner(instance).StartCoroutine(afterFrames(frames, callback));
	}

	/// <summary>
	/// Without a curve, the step receives the raw linear progress elapsed / duration.
	/// </summary>
	public static Coroutine lerpMe(MonoBehaviour owner, float duration, Action<float> step, Action done = null, AnimationCurve curve = null) {
		return runner(owner).StartCoroutine(lerp(duration, curve, step, done));
	}

	public static Coroutine lerpMe(MonoBehaviour owner, float duration, AnimationCurve curve, Action<float> step, Action done = null) {
		return runner(owner).StartCoroutine(lerp(duration, curve, step, done));
	}

	/// <summary>
	/// There is no clamping, so a t outside 0 to 1 extrapolates: a = 0, b = 10 and t = 1.1, the
	/// overshoot peak, gives 11.
	/// </summary>
	public static Vector3 lerpNoClamp(Vector3 a, Vector3 b, float t) {
		return a + (b - a) * t;
	}

	private static IEnumerator afterDelay(float delay, Action callback) {
		// WaitForSeconds follows scaled time, so a time scale of 0 holds the callback back.
		yield return new WaitForSeconds(delay);
		if (callback != null) callback();
	}

	private static IEnumerator afterFrames(int frames, Action callback) {
		for (int i = 0; i < frames; i++) {
			yield return null;
		}
		if (callback != null) callback();
	}

	// step gets the curve-shaped progress each frame; the last call is exactly 1, then done runs.
	private static IEnumerator lerp(float duration, AnimationCurve curve, Action<float> step, Action done) {
		float elapsed = 0f;
		// The first step runs with t = 0 before the first yield, which means it runs during the
		// start call itself. When duration is 0 or less, the loop is skipped and step(1) and done
		// follow at once. For 1 s of animation at 0.25 s frames, t runs 0, 0.25, 0.5, 0.75 and
		// then 1.
		while (elapsed < duration) {
			float t = elapsed / duration;
			if (step != null) step(curve != null ? curve.Evaluate(t) : t);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (step != null) step(1f);
		if (done != null) done();
	}
}
