/*
 * Holds a static gate, filterAnalytics, and static tracking entry points for custom, resource,
 * progression, transaction and heatmap events, each taking plain strings and numbers.
 */
using UnityEngine;

public class AnalyticsIntegration
{
	public AnalyticsIntegration()
	{
	}

	/// <summary>
	/// Returns true only when the disableGameAnalytics flag is off, the wallet is between 0 and
	/// 20000 inclusive and the score is at most 8000. For example, a wallet of 20001 or -1, or a
	/// score of 8001, returns false.
	/// </summary>
	public static bool filterAnalytics() {
		if (EnvironmentController.boolForKey("disableGameAnalytics")) {
			return false;
		}
		// playerWallet is read twice, once for each bound.
		if (EconomyController.playerWallet() > 20000) {
			return false;
		}
		if (EconomyController.playerWallet() < 0) {
			return false;
		}
		if (EconomyController.playerScore() > 8000) {
			return false;
		}
		return true;
	}

	// Track custom events

	public static void trackEvent (string customEventName)
	{
	}

	public static void trackEventWithFloat (string customEventName, float customEventFloat)
	{
	}

	public static void trackEventWithInt (string customEventName, int customEventInt)
	{
	}
	// Track Resources Events

	public static void trackResourceEvent (string flowType, string currency, float amount, string itemType, string itemId)
	{
	}

	// Track Progression Events

	public static void trackProgressionEventStart (string progress1, string progress2, string progress3, int amount)
	{
	}

	public static void trackProgressionEventComplete (string progress1, string progress2, string progress3, int amount)
	{
	}

	public static void trackProgressionEventFail (string progress1, string progress2, string progress3, int amount)
	{
	}

	// Track Transaction Events

	public static void trackTransaction (string currency, int amount, string itemType, string itemId, string cartType, string receipt)
	{
	}

	// Track Heatmaps events

	public static void trackHeatmapEvent (string eventName, Vector3 v) {
	}
	/// <summary>
	/// The overloads take a 2D or 3D position, with or without a time value.
	/// </summary>
	public static void trackHeatmapEvent (string eventName, Vector2 v) {
	}
	public static void trackHeatmapEvent (string eventName, Vector3 v, float time) {
	}
	public static void trackHeatmapEvent (string eventName, Vector2 v, float time) {
	}
}
