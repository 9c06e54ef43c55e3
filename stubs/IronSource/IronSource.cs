// Stand-in for the IronSource ads SDK: a video or interstitial is always available; showing one raises its events in order over the next frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    static readonly IronSource agent = new IronSource();
    public static IronSource Agent { get { return agent; } }

    public void init(string appKey) { Debug.Log("[IronSource stand-in] init " + appKey); }
    public void setUserId(string userId) { Debug.Log("[IronSource stand-in] user " + userId); }
    public void onApplicationPause(bool isPaused) { }
    public void validateIntegration() { Debug.Log("[IronSource stand-in] validateIntegration: ok"); }

    public void loadInterstitial() { IronSourceRunner.Queue(() => IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdReadyEvent)); }
    public bool isInterstitialReady() { return true; }

    public void showInterstitial()
    {
        IronSourceRunner.Queue(
            () => IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdOpenedEvent),
            () => IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdShowSucceededEvent),
            () => IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdClosedEvent));
    }

    /// <summary>
    /// This always returns true in this stub; the IronSource SDK reports true only when a rewarded
    /// video has loaded.
    /// </summary>
    public bool isRewardedVideoAvailable() { return true; }

    public void showRewardedVideo(string placementName)
    {
        IronSourcePlacement placement = getPlacementInfo(placementName);
        IronSourceRunner.Queue(
            () => IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdOpenedEvent),
            () => IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdStartedEvent),
            () => IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdEndedEvent),
            () => { if (IronSourceEvents.onRewardedVideoAdRewardedEvent != null) IronSourceEvents.onRewardedVideoAdRewardedEvent(placement); },
            () => IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdClosedEvent));
    }

    /// <summary>
    /// The placement name is ignored and the reward is fixed; the SDK returns the reward configured
    /// for the named placement.
    /// </summary>
    public IronSourcePlacement getPlacementInfo(string placementName)
    {
        return new IronSourcePlacement("reward", 1);
    }
}

public static class IronSourceEvents
{
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent, onRewardedVideoAdOpenedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    /// <summary>
    /// Nothing in this stub raises the clicked or load-failed events, so handlers attached to them
    /// never run.
    /// </summary>
    public static Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;

    internal static void Raise(Action e) { if (e != null) e(); }
}

public class IronSourceError
{
    public int getCode() { return 0; }
    public string getDescription() { return null; }
}

public class IronSourcePlacement
{
    readonly string rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string rewardName, int rewardAmount) { this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
    public string getRewardName() { return rewardName; }
    public int getRewardAmount() { return rewardAmount; }
}

// Hidden runner that raises queued ad events one per frame through the frame loop.
class IronSourceRunner : MonoBehaviour
{
    static IronSourceRunner runner;
    readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

    public static void Queue(params Action[] steps)
    {
        if (runner == null)
        {
            var go = new GameObject("IronSourceRunner");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<IronSourceRunner>();
        }
        foreach (var s in steps) runner.pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, s));
    }

    void Update()
    {
        if (pending.Count > 0 && pending.Peek().Key < Time.frameCount) pending.Dequeue().Value();
    }
}
