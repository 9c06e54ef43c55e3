/*
 * A lazily created singleton that decides when IronSource interstitials and rewarded videos may be
 * shown, and hands all SDK work to the one IronSourceWrapper it owns. bootstrap must run first to
 * start the SDK; on PC builds, or when the "disableAds" config flag is set, the SDK is never
 * started. Interstitials are paced by interstitialCountdown, which canShowInterstitial counts
 * down. Rewarded videos are paced by lastAdTime, compared against Time.timeSinceLevelLoad and
 * configured seconds. showVideoAd reports failure through the same completion, with 0.
 * justSawVideoAd only ever becomes true here, and once set it blocks interstitials for the life of
 * the instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ellavex;


public class AdNetworkController 
{	
    /// <summary>
    /// Backing field for instance: it is created on first read and kept for the process. The class
    /// is not a MonoBehaviour, so it lives outside any scene.
    /// </summary>
    private static AdNetworkController sharedInstance = null;
    public static AdNetworkController instance {
        get {
            if( sharedInstance == null )
                sharedInstance = new AdNetworkController();
            return sharedInstance;
        }
    }
    
    /// <summary>
    /// Number of further canShowInterstitial calls that must return false. It starts at 0, so the
    /// first eligible check can pass. It can go below zero, because the unavailable path decrements
    /// it too; any value at or below 0 allows a show.
    /// </summary>
    private int interstitialCountdown;
    /// <summary>
    /// Level-clock time of the last video request. Because Time.timeSinceLevelLoad restarts on each
    /// level load, a value carried over from an earlier level can make the spacing diff negative.
    /// </summary>
    private float lastAdTime;
    private bool justSawVideoAd;
    private IronSourceWrapper ironSource = new IronSourceWrapper();
    
    //---------------Start Functions--------------------//
    
    public void bootstrap()
    {
        // Returning here means the wrapper never subscribes to IronSource events, so none of its
        // callbacks fire on these builds.
        if(EnvironmentController.isPCversion())
        {
            MDebug.Log("Desktop Shooty - disabling ads");
            return;
        }
        
        if(EnvironmentController.boolForKey("disableAds")){
            Debug.Log("AD NETWORK DISABLED RUNNING IN DEMO MODE");
            return;
        }
        
        Debug.Log("STARTING AD NETWORK!!");
        ironSource.autoStartIronSource();
    }
    
    //---------------Show Interstitials--------------------//
    
    public void showInterstitialAfterGameOver(Action completion)
    {
        MDebug.LogBlue("[IronSource] show interstitial: After gameover? Skipping");
        // Nothing is shown; completion is deferred one frame, so it never runs inside this call.
        AnimationHelper.playOnNextFrame(AnimationHelper.Instance, completion);

        // The ad timer starts even though no ad was shown.
        GameController.instance.startAdTimer(); 
    }
    
    public void showInterstitialAfterMysteryBoxBanner(Action completion)
    {
        MDebug.LogBlue("[IronSource] show interstitial: After Myster box banner? Skipping");
        AnimationHelper.playOnNextFrame(AnimationHelper.Instance, completion);

        GameController.instance.startAdTimer();
    }
    
    public void showInterstitialBeforeFitout(Action start, Action completion)
    {
        // When no interstitial is ready, completion is never called here; only start fires, after
        // the same 0.5 s delay.
        if(ironSource.isInterstitialAvailable())
        {
            // This method does not hide the backdrop itself; completion is handed to the wrapper
            // unchanged.
            GameController.instance.showPanelWithName("darkDropAds");
            Debug.Log("[IronSource] show interstitial: Yes Please!");
            if(SoundController.instance != null )
                { SoundController.instance.turnDownVolumeForAd(); }
            ironSource.showInterstitial(completion);
            // After a show, the next three canShowInterstitial calls return false.
            interstitialCountdown = 3;
            GameController.instance.startAdTimer();
        }
        else
        {
            ironSource.loadInterstitial();
            Debug.Log("[IronSource] show interstitial: Uhm, no??");
        }   

        AnimationHelper.playAfterDelay(AnimationHelper.Instance, 0.5f, start);
    }
    
    /// <summary>
    /// The exclusions (config, platform, recent video, ad removal) return without touching the
    /// countdown; only the last two branches decrement it. Trace: countdown is 3 and an ad is
    /// ready, so calls leave 2, 1, 0 and return false, and the fourth call returns true.
    /// </summary>
    public bool canShowInterstitial()
    {
        Debug.Log("[Ironsource] show interstitial: before fitout?");

        if(ConfigurationController.PaxMode)
            { return false; }
        
        if(EnvironmentController.isPCversion())
            { return false; }
        
        if(justSawVideoAd)
            { return false; }
        
        if(EconomyController.playerHasLegacyAdRemoval() || EconomyController.playerOwnsAdRemovalIAP())
            { return false; }

        if(!ironSource.isInterstitialAvailable())
        {
            // A load is requested, and this call still counts toward the countdown.
            ironSource.loadInterstitial();
            interstitialCountdown--;
            return false;
        }   
        
        else if(interstitialCountdown > 0)
        {
            interstitialCountdown--;
            return false;
        }
        
        return true;
    }
    
    public void showInterstitialNOW()
    {
        if(ironSource.isInterstitialAvailable())
        {
            MDebug.LogBlue("[IronSource] show interstitial: Yes Please!");
            // When the interstitial closes or fails to show, the "darkDropAds" panel is hidden.
            ironSource.showInterstitial(delegate{ GameController.instance.hidePanelWithName("darkDropAds"); });
            GameController.instance.startAdTimer();
        }
        else
        {
            ironSource.loadInterstitial();
        }   
    }   
    
    //---------------Force Completion--------------------//
    
    public void forceComplete()
    {
        // Hands off to the wrapper, which calls any pending video completion with the earned
        // amount, or with 0.
        ironSource.forceCompletion();
    }
    
    //---------------Show Ads--------------------//
    
    public bool adIsShowing()
    {
        return ironSource.adIsShowing();
    }
    
    public void setApplicationPause(bool isPaused)
    {
        ironSource.setApplicationPause(isPaused);
    }
    
    public void resetAdTimer()
    {
        // With 0, the next diff equals the full level time, so spacing passes once the level has
        // run longer than "seconds between ads".
        lastAdTime = 0;
    }
    
    public void updateAdStatus()
    {
        if(ironSource.isVideoAvailable())
        {
            DebugStatusController.setStatusForSystem("IronSource", "Ad Available");
        }
        else
        {
            DebugStatusController.setStatusForSystem("IronSource", "nope");
        }
    }

    public bool isVideoAvailable()
    {
        // Both the first-ad delay and the between-ads spacing apply.
        return isVideoAvailable (true, true);
    }

    /// <summary>
    /// Checks run in order: internet, PC build (false), editor (true), desktop player (true), SDK
    /// readiness, first-ad delay, spacing. Example: "seconds between ads" is 60 and lastAdTime is
    /// 100; at 130 the diff is 30, so the result is false, and at 160 it is true.
    /// </summary>
    public bool isVideoAvailable(bool checkFirstAdTime, bool checkTimeBetween = true)
    {
        if(!GameController.instance.internetIsAvailable)
            { return false; }
        
        if(EnvironmentController.isPCversion())
            { return false; }
        
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            { return true; }
        
        if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            MDebug.LogRed("isVideoAvailable : Running in Desktop build");
            return true;
        }
        
        bool isAdAvailable = ironSource.isVideoAvailable();

        MDebug.Log ("isVideoAvailable : isAdAvailable = " + isAdAvailable);

        if (isAdAvailable == false)
        {
            return false;
        }

        if (checkFirstAdTime == true)
        {
            // The delay is measured on the level clock, so it applies again after each level load.
            float secondsTilFirstAd = EnvironmentController.floatForKey ("seconds til first ad");
            
            if (Time.timeSinceLevelLoad < secondsTilFirstAd)
            {
                MDebug.LogRed("isVideoAvailable : Not enought time till first ad");
                return false;
            }
        }

        float secondsBetweenAds = EnvironmentController.floatForKey ("seconds between ads");
        
        float timeNow = Time.timeSinceLevelLoad;
        float diff = timeNow - lastAdTime;
        
        // With checkTimeBetween false only the comparison is skipped; the configured value is
        // still read.
        if(checkTimeBetween && diff < secondsBetweenAds)
        {
            MDebug.LogRed("isVideoAvailable : Not enought Time between ads : diff " + diff + " : lastAdTime " + lastAdTime + " : secondsBetweenAds " + secondsBetweenAds);
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Checks only SDK readiness, not the pacing rules in isVideoAvailable. The flag and the ad
    /// timer are set only when a video was actually sent.
    /// </summary>
    public bool showIronSourceVideoAd(System.Action<int> completion, string adPlacement)
    {   
        if(ironSource.isVideoAvailable()){
            ironSource.showVideoAd(completion, adPlacement );
            justSawVideoAd = true;
            
            GameController.instance.startAdTimer();
            
            return true;
        }
        return false;
    }

    public int videoRewardAmount
    {
        get
        {
            // Falls back to 225 coins when the remote key is absent.
            return RemoteSettings.GetInt("video_reward_coins", 225);
        }
    }

    // call this this for videos
    public void showVideoAd(System.Action<int> completion, string adPlacement = ("DefaultRewardedVideo"))
    {
        // Volume is lowered before it is known whether an ad will play; the failure branch raises
        // it again.
        SoundController.instance.turnDownVolumeForAd();
        // The timer starts at the request; a failed show puts the previous time back.
        float previousAdTime = lastAdTime;
        // The request time is recorded before the show attempt, and the earlier value is kept for
        // rollback.
        lastAdTime = Time.timeSinceLevelLoad;
        MDebug.Log ("try show ad");
        
        bool sentSomeAd = showIronSourceVideoAd(completion, adPlacement);

        if (sentSomeAd == false)
        { 
            lastAdTime = previousAdTime;
            SoundController.instance.turnUpVolumeAfterAd();
            // Failure reaches the caller synchronously, as a reward of 0.
            if (completion != null) { completion(0); }
            showHouseAd(); 
        }
    }
    
    public void showHouseAd()
    {
        
    }
    
    /// <summary>
    /// Shows the two fake-ad panels, and after 3 seconds hides them, restores volume and passes the
    /// "unity ads earned credits" config value to fakeCompletion.
    /// </summary>
    public void showFakeEditorAd(System.Action<int> fakeCompletion)
    {
        GameController.instance.showPanelWithName ("fakeAdBackdrop", 0);
        GameController.instance.showPanelWithName ("fakeAdPanel", 0.2f);
        
        AnimationHelper.playAfterDelay (AnimationHelper.Instance, 3, delegate {
            GameController.instance.hidePanelWithName ("fakeAdBackdrop");
            GameController.instance.hidePanelWithName ("fakeAdPanel");  
            
            int reward = EnvironmentController.intForKey ("unity ads earned credits");
            SoundController.instance.turnUpVolumeAfterAd();
            fakeCompletion (reward);
        });
    }

    
    /// <summary>
    /// Same as forceComplete: both forward to the wrapper.
    /// </summary>
    public void forceCompletion()
    {
        ironSource.forceCompletion();
    }

} // ends class
