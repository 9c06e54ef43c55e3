/*
 * Lets any MonoBehaviour call playAfterDelay on itself, passing straight through to
 * AnimationHelper.playAfterDelay.
 */
using System;
using UnityEngine;

namespace UI.Helpers {

	public static class MonoBehaviourExtensions {

		public static Coroutine playAfterDelay(this MonoBehaviour m, float delay, Action cb) {
			return AnimationHelper.playAfterDelay(m, delay, cb);
		}
	}
}
