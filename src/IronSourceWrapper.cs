/*
 * Adapts the IronSource SDK for AdNetworkController. autoStartIronSource sets the user id,
 * initializes the SDK, subscribes the event handlers and schedules the first interstitial load
 * after 0.25 s. An interstitial completion is stored by showInterstitial and run once, on close or
 * on show failure. Every close queues a reload. For rewarded videos, showVideoAd stores the
 * completion and sets adStarted, and the reward event records the amount. The close handler, after
 * 0.1 s, or forceCompletion then passes the amount when both flags are set, otherwise 0, and
 * clears the flags.
 */
using System;
using Ellavex;
using UnityEngine;


public class IronSourceWrapper
{
    Action<int> adCompletionAction;
    Action interstitialCompletionAction;
    
    /// <summary>
    /// True from showVideoAd until the close handler or forceCompletion resets it; adIsShowing
    /// reports this flag.
    /// </summary>
    bool adStarted;
    bool adRewarded;
    string rewardName;
    /// <summary>
    /// Never reset, but it is passed on only while adRewarded is true.
    /// </summary>
    int rewardAmount;
    
    public void autoStartIronSource()
    {
        Debug.Log("[IronSource] Starting IronSource... " );
        string deviceID 	= SystemInfo.deviceUniqueIdentifier;
        string appID 		= EnvironmentController.stringForKey("supersonicAppID");
        
        // The device's unique identifier serves as the IronSource user id.
        IronSource.Agent.setUserId(deviceID);
        IronSource.Agent.init(appID);
        
        //rewards
        IronSourceEvents.onRewardedVideoAdRewardedEvent += rewardedVideoAdRewardedEvent;
        
        //video events
        IronSourceEvents.onRewardedVideoAdClosedEvent += rewardedVideoAdClosedEvent; 
        IronSourceEvents.onRewardedVideoAdOpenedEvent += rewardedVideoAdOpenedEvent;
        
        IronSourceEvents.onRewardedVideoAdStartedEvent += videoStartEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += videoEndEvent;
        
        //interstitial events
        IronSourceEvents.onInterstitialAdReadyEvent += interstitialReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += interstitialLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += interstitialShowSuccessEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += interstitialShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += interstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += interstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += interstitialAdClosedEvent;
        
        adStarted = false;
        adRewarded = false;
        
        AnimationHelper.playAfterDelay(AnimationHelper.Instance, 0.25f, delegate {
            loadInterstitial();
        });
    }

    public void setApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    public bool adIsShowing()
    {
        return adStarted;
    }
    
    //------------------------------Interstitial-------------------------------
    
    public void interstitialLoadFailedEvent(IronSourceError error){
        Debug.Log( "[IronSource] InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());  
    }
    
    public void interstitialShowSuccessEvent(){
        MDebug.Log( "[IronSource] InterstitialShowSuccessEvent");  
    }
    
    public void interstitialShowFailEvent(IronSourceError error){
        Debug.Log( "[IronSource] InterstitialShowFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());  
        
        // A failed show releases the waiting caller the same way a close does.
        if(interstitialCompletionAction != null)
            { interstitialCompletionAction();}
        interstitialCompletionAction = null;
    }
    
    public void interstitialReadyEvent(){
        MDebug.Log( "[IronSource] interstitialReadyEvent");  
    }
    
    public void interstitialAdClickedEvent(){
        MDebug.Log( "[IronSource] interstitialAdClickedEvent");  
    }
    
    public void interstitialAdOpenedEvent(){
        MDebug.Log( "[IronSource] interstitialAdOpenedEvent");  
        GameController.instance.stopAdTimer();
    }
    
    public void interstitialAdClosedEvent(){
        MDebug.Log( "[IronSource] interstitialAdClosedEvent");  
        // The reload is queued before the caller's completion runs.
        AnimationHelper.playAfterDelay (AnimationHelper.Instance, 0.25f, delegate {
            loadInterstitial();
        });
        if(interstitialCompletionAction != null)
            { interstitialCompletionAction();}
        interstitialCompletionAction = null;
    }

    public void loadInterstitial()
    {
        IronSource.Agent.loadInterstitial ();
    }
    
    public bool isInterstitialAvailable()
    {
        if(EnvironmentController.isPCversion())
        {
            return false;
        }
        
        MDebug.Log("[IronSource] isInterstitialReady " + IronSource.Agent.isInterstitialReady());
        
        return IronSource.Agent.isInterstitialReady ();
    }

    public void showInterstitial(Action completion)
    {
        IronSource.Agent.showInterstitial ();
        // Replaces any earlier pending completion, which will then never be called.
        interstitialCompletionAction = completion;
    }
    
    
    //------------------------------Video-------------------------------
    
    public bool isVideoAvailable()
    {
        if(EnvironmentController.isPCversion())
        {
            return false;
        }
        return IronSource.Agent.isRewardedVideoAvailable ();
    }

    public int videoRewardAmount
    {
		get
        {
            IronSourcePlacement placementInfo = IronSource.Agent.getPlacementInfo("DefaultRewardedVideo");
            if(placementInfo == null){
                // Reads the "DefaultRewardedVideo" placement regardless of which placement was
                // shown.
                return -66;
            }else{
                return placementInfo.getRewardAmount();
            }
        }
    }

    public void showVideoAd(Action<int> completion, string adPlacement)
    {
        MDebug.Log("[IronSource] showVideoAd " + IronSource.Agent.isRewardedVideoAvailable() );

        adCompletionAction = completion;
        adStarted = true;
        IronSource.Agent.showRewardedVideo(adPlacement);
    }

    void rewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        // Logged before assignment, so it shows the previous reward's values.
        MDebug.Log("[IronSource] rewardedVideoAdRewardedEvent : name = " + rewardName + ", amount = " + rewardAmount);
        
        rewardName = ssp.getRewardName();
        rewardAmount  = ssp.getRewardAmount();
        adRewarded = true;
    }

    /// <summary>
    /// Gives the close handler's outcome synchronously. Example: started and rewarded with 50,
    /// completion gets 50; started but not rewarded, it gets 0. The completion is cleared either
    /// way.
    /// </summary>
    public void forceCompletion()
    {
        if(adStarted && adRewarded)
        {
            MDebug.Log("[IronSource] forceCompletion : name = " + rewardName + ", amount = " + rewardAmount);
            if(this.adCompletionAction != null){
                adCompletionAction(rewardAmount);
            }

            adCompletionAction = null;
        }else{
            MDebug.Log("[IronSource] forceCompletion : fail : adStarted = " + adStarted + ", adRewarded = " + adRewarded);
            if(this.adCompletionAction != null)
                { adCompletionAction(0); }
            
            adCompletionAction = null;
        }
        
        adStarted = false;
        adRewarded = false;
    }
    
    void rewardedVideoAdClosedEvent(){
        SoundController.instance.turnUpVolumeAfterAd();
        // If forceCompletion runs during this 0.1 s delay, the block finds a null action and only
        // resets the flags.
        AnimationHelper.playAfterDelay (AnimationHelper.Instance, 0.10f, delegate {
            if(adStarted && adRewarded)
            {
                MDebug.Log("[IronSource] rewardedVideoAdClosedEvent : name = " + rewardName + ", amount = " + rewardAmount);
                if(this.adCompletionAction != null){
                    adCompletionAction(rewardAmount);
                }
                adCompletionAction = null;
            }else{
                MDebug.Log("[IronSource] rewardedVideoAdClosedEvent : fail : adStarted = " + adStarted + ", adRewarded = " + adRewarded);
                if(this.adCompletionAction != null)
                    { adCompletionAction(0); }
                
                adCompletionAction = null;
            }
            adStarted = false;
            adRewarded = false;
        });
    }
    
    void rewardedVideoAdOpenedEvent(){
        MDebug.Log ("[IronSource] rewardedVideoAdOpenedEvent");
        GameController.instance.stopAdTimer();
    }
    
    void videoStartEvent(){
        MDebug.Log("[IronSource] Video Start event");
    }
    
    void videoEndEvent(){
        MDebug.Log ("[IronSource] VideoEndEventt : adStarted = " + adStarted + ", adRewarded = " + adRewarded);
    }
}
