using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Ellavex;
using AppAdvisory.Marketplace;


#if UNITY_ANDROID
using GooglePlayGames; // Why can't I statically include it just for Android?
using GooglePlayGames.BasicApi; // Why can't I statically include it just for Android?
#endif


public class LeaderboardController {

	private const string iosLeaderboardID = "shootyGlobalScoreBoard";
	private const string amazonLeaderboardID = "flerg";
	private const string googleLeaderboardID = "CgkIvfn9y4MIEAIQAQ";
	private const string steamLeaderboardID = "dunno yet";

	private static LeaderboardController sharedInstance = null;

	public List<string> friendIDs = new List<string> ();
	int highScore;
	string androidStore;

    PlatformDependantLeaderboardController platformLeaderboard;

	bool hasBeenBootstrapped = false;

    public LeaderboardController () {
    }


	public static LeaderboardController instance {

		get {

			// The Leaderboard controller is based on a singleton architecture, so if you havent already created an instance of it, 
			// go ahead and create one now! I realise this isnt thread safe, but who cares?
			if (sharedInstance == null) {
				sharedInstance = new LeaderboardController ();
			}
			return sharedInstance;
		}
	}

	public bool usingInGameLeaderboard {

		get {

			// Checks to see whether or not the platform is showing you leaderboards from within the game, 
			// or if it will throw you out to the OS to show the leaderboards

            if (platformLeaderboard != null) {
                return platformLeaderboard.usesInGameLeaderboard;
			}
			return false;
		}
	}


	public void bootstrap () {
		if (hasBeenBootstrapped) {
			return;
		}
		hasBeenBootstrapped = true;

        MDebug.Log("[LEADERBOARD] Bootstrapping");

        if (EnvironmentController.boolForKey("disableLeaderboardController")) {
            if (platformLeaderboard == null) {
                MDebug.Log("[LEADERBOARD] Bootstrapping UNKNOWN/UNSUPPORTED platform");
                platformLeaderboard = new PlatformDependantLeaderboardController();
            }

            platformLeaderboard.bootstrap();
            return;
        }

        #if UNITY_ANDROID
            MDebug.Log("[LEADERBOARD] Bootstrapping ANDROID - " + EnvironmentController.marketplace());
            if (EnvironmentController.marketplace() == EnvironmentMarketplace.googlePlay) {
                platformLeaderboard = new LeaderboardControllerAndroid();
                platformLeaderboard.leaderboardID = googleLeaderboardID;
            }

            if (EnvironmentController.marketplace() == EnvironmentMarketplace.amazon) {
                platformLeaderboard = new LeaderboardControllerAmazon();
                platformLeaderboard.leaderboardID = amazonLeaderboardID;
            }
        #endif

            if (EnvironmentController.marketplace() == EnvironmentMarketplace.steam) {
                // Supported platform for leaderboards
                MDebug.Log("[LEADERBOARD] Bootstrapping STEAM");
                platformLeaderboard = new LeaderboardControllerSteam();
            }

        if (platformLeaderboard == null) {
            MDebug.Log("[LEADERBOARD] Bootstrapping UNKNOWN/UNSUPPORTED platform");
            platformLeaderboard = new PlatformDependantLeaderboardController();
        }
        platformLeaderboard.bootstrap ();
	}


	public int playerHighScore() {
		// Returns the highest score for the player, as retrieved from the leaderboard controller's base class. This information
		// is only loaded when the user authenticates

		return highScore;
	}

	public bool leaderboardsAreAvailable() {
		return platformLeaderboard.leaderboardsAreAvailable ();
	}

	public void showLeaderboards() {
		platformLeaderboard.showLeaderboards ();
	}

	public void setHighScore(int newScore) {
		platformLeaderboard.setNewHighScore (newScore);
		highScore = newScore;
	}

	public void setHighBallScore(int newScore) {
		platformLeaderboard.setNewHighBallScore (newScore);
	}

	public void loadAchievementProgress(System.Action<IAchievement[]> callback) {
		platformLeaderboard.loadAchievementProgress (callback);
	}

}
public class LeaderboardControllerAmazon : PlatformDependantLeaderboardController {

	// At time of implementation, amazon is disabled!

	public LeaderboardControllerAmazon() : base () {
	}

}
public class LeaderboardControllerAndroid : PlatformDependantLeaderboardController {

    private bool playerIsAuthenticated = false;
    private bool highScoreWaitingToBeSent = false;
    public string androidBallModeID = "CgkIvfn9y4MIEAIQDQ";
    private bool highBallScoreWaitingToBeSent = false;
    private int highScoreThatIsWaiting;
    private int highBallScoreThatIsWaiting;

    public LeaderboardControllerAndroid () : base () {
		
	}

	public override bool leaderboardsAreAvailable () {
		return playerIsAuthenticated;
	}


	public override void bootstrap () {
		#if UNITY_ANDROID

		PlayGamesPlatform.DebugLogEnabled = true;
		var configuration = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder ().EnableSavedGames ().Build ();
		PlayGamesPlatform.InitializeInstance (configuration);
		PlayGamesPlatform.Activate ();


		MDebug.LogGreen("[LEADERBOARD - Android] try to authenticate");
			
		Social.localUser.Authenticate ( (bool success) => {

			MDebug.LogGreen("[LEADERBOARD - Android] Authenticate: " + success);
			// Try to authenticate with Google
			playerIsAuthenticated = success;
			if (success) {

				if (highScoreWaitingToBeSent) {
					setNewHighScore (highScoreThatIsWaiting);
					highScoreWaitingToBeSent = false;
				}

                if (highBallScoreWaitingToBeSent) {
                    setNewHighBallScore (highBallScoreThatIsWaiting);
                    highBallScoreWaitingToBeSent = false;
                }
					
                // Now that we are authenticated, load up the scores
				loadScores();
			}
		});
        #endif
	}


	public override void showLeaderboards () {
		#if UNITY_ANDROID
		if (playerIsAuthenticated) {
			Social.ShowLeaderboardUI();
		}
		#endif // End of Android platform dependant code
	}

    public override void setNewHighBallScore (int newScore) {

		#if UNITY_ANDROID
        MDebug.LogGreen("[LEADERBOARD - Android] Set new high score: " + newScore);
        MDebug.LogGreen("[LEADERBOARD - Android] androidBallModeID: " + androidBallModeID);
        if (!playerIsAuthenticated) {
            //Store the score and set so it is to be sent when the player is authenticated
            MDebug.LogGreen("[LEADERBOARD - Android] Player is logged out, will wait till next time");
            highBallScoreThatIsWaiting = newScore;
            highBallScoreWaitingToBeSent = true;
        }else{
            Social.ReportScore((long)newScore, androidBallModeID, (bool success) => {
                if (success) {
                    MDebug.LogGreen("[Leaderboard Android] setNewBallHighScore: SUCCESS");
                } else {
                    MDebug.LogGreen("[Leaderboard Android] setNewBallHighScore: FAILED");
                    highBallScoreThatIsWaiting = newScore;
                    highBallScoreWaitingToBeSent = true;
                }
            });
        }
		#endif
    }

    public override void setNewHighScore (int newScore) {

        #if UNITY_ANDROID
        MDebug.LogGreen("[LEADERBOARD - Android] Set new high score: " + newScore);
        MDebug.LogGreen("[LEADERBOARD - Android] leaderboardID: " + leaderboardID);
        if (!playerIsAuthenticated) {
            //Store the score and set so it is to be sent when the player is authenticated
            MDebug.LogGreen("[LEADERBOARD - Android] Player is logged out, will wait till next time");
            highScoreThatIsWaiting = newScore;
            highScoreWaitingToBeSent = true;
        }else{
            Social.ReportScore((long)newScore, leaderboardID, (bool success) => {
                if (success) {
                    MDebug.LogGreen("[Leaderboard Android] setNewHighScore: SUCCESS");
                } else {
                    MDebug.LogGreen("[Leaderboard Android] setNewHighScore: FAILED");
                    highScoreThatIsWaiting = newScore;
                    highScoreWaitingToBeSent = true;
                }
            });
        }
        #endif
    }

	void loadScores () {

		#if UNITY_ANDROID
		MDebug.LogGreen("[Leaderboard Android] try to load scores: " + leaderboardID);
		ILeaderboard androidLeaderboard = Social.Active.CreateLeaderboard();
		androidLeaderboard.id = leaderboardID;

		androidLeaderboard.LoadScores ( (bool success) => {
			MDebug.LogGreen("[LEADERBOARD - Android] loaded scores?" + success);
			List<FriendScore> topScores = new List<FriendScore>();
			if (success) {
				MDebug.LogGreen("[LEADERBOARD - Android] Got " + androidLeaderboard.scores.Length + " scores");

				if (androidLeaderboard.scores.Length > 0) {
					foreach (IScore entry in androidLeaderboard.scores) {
						topScores.Add(new FriendScore(entry.userID, (int)entry.value));
						MDebug.LogGreen ("Load: " + entry.userID + " " + (int)entry.value);
					}
				}
			} else {
				MDebug.LogGreen("[LEADERBOARD - Android]  No scores to load");
			}
			// ... Process Leaderboard Scores Now
			if (topScores.Count > 0) {
				NotificationServer.instance.postNotification ("LeaderboardScoresDidLoadNotification", topScores);
			}
		});

		#endif
	}

	public override void loadAchievementProgress (System.Action<IAchievement[]> callback) {
		#if UNITY_ANDROID
		PlayGamesPlatform.Instance.LoadAchievements (callback);
		#endif
	}

}
public class LeaderboardControllerEditor : PlatformDependantLeaderboardController {

    public LeaderboardControllerEditor () : base () {
		
	}


	public override void bootstrap () {
		MDebug.LogGreen("[Leaderboard Editor] Bootstrap");
		AnimationHelper.playAfterDelay (SingletonMonobehaviour<AnimationHelper>.Instance, 2, playerFakeAuthenticated);
	}


	public override bool leaderboardsAreAvailable () {
		return true;
	}


	void playerFakeAuthenticated () {
		MDebug.LogGreen("[Leaderboard Editor] playerAuthenticatedEvent");
		AnimationHelper.playAfterDelay (SingletonMonobehaviour<AnimationHelper>.Instance, 2, fakeScoresLoaded);
	}

	void fakeScoresLoaded () {
		List<FriendScore> topScores = new List<FriendScore> ();
		MDebug.LogGreen("[Leaderboard Editor] scoresLoadedEvent");
		for(int i = 0; i < 15; i ++){
			topScores.Add(new FriendScore("fakeFriend" + i, UnityEngine.Random.Range(200 * i, (200 * i) + 250)));
		}
		if (topScores.Count > 0) {
			NotificationServer.instance.postNotification ("LeaderboardScoresDidLoadNotification", topScores);
		}
	}
}
public class LeaderboardControlleriOS : PlatformDependantLeaderboardController {

	public LeaderboardControlleriOS() : base() {
	}

}
public class LeaderboardControllerSteam : PlatformDependantLeaderboardController {

    private bool loginDidSucceed = false;
    private bool highScoreWaitingToBeSent = false;
    private bool highBallScoreWaitingToBeSent = false;
    private int highScoreThatIsWaiting;
    private int highBallScoreThatIsWaiting;
    public string steamBallModeID = "shootyGlobalBallLeaderboard";

    static Action<Dictionary<string, object>> agc;

    bool hasBooted = false;

    public LeaderboardControllerSteam () : base () {

    }


    public override bool usesInGameLeaderboard  {
        get {
            return true;
        }
    }


	void authenticationDidCompleteShowLeaderboard(bool success) {
		if (!success) {
			MDebug.LogGreen("[Leaderboard IOS] Authentication failed.");
			return;
		}
		authenticationDidComplete (success);
		showLeaderboardWithID (leaderboardID);
	}


	void authenticationDidComplete(bool success) {
		if (!success) {
			MDebug.LogGreen("[Leaderboard IOS] Authentication failed.");
			return;
		}
		loginDidSucceed = true;
		MDebug.LogGreen("[Leaderboard IOS] Authenticated successfully");

		if (highScoreWaitingToBeSent) {
			setNewHighScore (highScoreThatIsWaiting);
			highScoreWaitingToBeSent = false;
		}

        if (highBallScoreWaitingToBeSent) {
            setNewHighBallScore (highBallScoreThatIsWaiting);
            highBallScoreWaitingToBeSent = false;
        }
		// Now that we are authenticated, load up the scores
		loadFriendScores();

	}


	void showLeaderboardWithID(string boardID) {
        MDebug.Log("showing leaderboard???");
        GameController.instance.showPanelWithName("LeaderboardPanel", 0.1f);
	}

    void loadFriendScores() {

        SteamController.LoadFriendScores(leaderboardID, friendScores => {
            if (friendScores.Count == 0) {
                return;
            }
            NotificationServer.instance.postNotification ("LeaderboardScoresDidLoadNotification", friendScores);

        });

	}

    public override void bootstrap ()
    {
        if (hasBooted)
        {
            return;
        }
        
        hasBooted = true;
        MDebug.LogGreen("[Leaderboard Steam] Bootstrap");
        
    }

	public override bool leaderboardsAreAvailable() {
        return false;
	}

	public override void showLeaderboards() {
        MDebug.Log("showing leaderboard?");
        try {
            showLeaderboardWithID (leaderboardID);
        }catch (Exception e) {
            MDebug.Log("There was a problem in the LeaderboardControlleriOS:showLeaderboards " + e.ToString());
        }
	}

    public override void setNewHighBallScore (int newScore) {
        try {
            bool isBallModeOn = EconomyController.ballModeActive();
            if (isBallModeOn) {
                int ballModeScore = EconomyController.maxBallScore();
                string iconName = GameController.instance.currentCharacterKey;
                                 
                if(string.IsNullOrEmpty(iconName) || iconName == "goodguy_random" || iconName == "goodguy_random_gold") {
                    string lastHeadPlayed = EconomyController.playerStringForKey ("last loaded head key");
                    if(!string.IsNullOrEmpty(lastHeadPlayed)) {
                        iconName = lastHeadPlayed;
                    }
                }
                string iconAccessory = EconomyController.playerStringForKey ("slot item selected" );
                SteamController.UpdateLeaderboardScore(steamBallModeID, ballModeScore, iconName, iconAccessory, (ballModeScore.ToString() + iconName + "~").GetHashCode(), (int) GameController.instance.elapsedGameTime );
            } 
        }catch (Exception e) {
            MDebug.Log("There was a problem in the LeaderboardControllerSteam:setNewHighBallScore " + e.ToString());
        }
    }

    public override void setNewHighScore(int newScore) {
        try {
            bool isBallModeOn = EconomyController.ballModeActive();
            MDebug.Log("Set new high score: " + newScore);
			
			string iconName = GameController.instance.currentCharacterKey;
			if(string.IsNullOrEmpty(iconName) || iconName == "goodguy_random" || iconName == "goodguy_random_gold") {
				string lastHeadPlayed = EconomyController.playerStringForKey ("last loaded head key");
				if(!string.IsNullOrEmpty(lastHeadPlayed)) {
					iconName = lastHeadPlayed;
				}
			}
			string iconAccessory = EconomyController.playerStringForKey ("slot item selected" );
			SteamController.UpdateLeaderboardScore(SteamController.instance.leaderboardIDs[0], newScore, iconName, iconAccessory, (newScore.ToString() + iconName + "~").GetHashCode(), (int) GameController.instance.elapsedGameTime );
			if (isBallModeOn) {
				int ballModeScore = EconomyController.maxBallScore();
				SteamController.UpdateLeaderboardScore(steamBallModeID, ballModeScore, iconName, iconAccessory, (ballModeScore.ToString() + iconName + "~").GetHashCode(), (int) GameController.instance.elapsedGameTime );
			} 
        }catch (Exception e) {
            MDebug.Log("There was a problem in the LeaderboardControllerSteam:setNewHighScore " + e.ToString());
        }
    }

    //ACHIEVEMENTS

    public override void loadAchievementProgress (System.Action<IAchievement[]> callback) {
        SteamController.GetAchievementProgress(callback);
    }
		
}
public class PlatformDependantLeaderboardController {
    
    public string leaderboardID;


	public PlatformDependantLeaderboardController () {
	}


	public virtual bool usesInGameLeaderboard {
		get {
			return false;
		}
	}


	public virtual bool leaderboardsAreAvailable() {
		return false;
	}


	public virtual void bootstrap() {
	}


	public virtual void showLeaderboards () {
	}


	public virtual void setNewHighScore (int newScore) {
	}

	public virtual void setNewHighBallScore (int newScore) {
	}

	public virtual void loadAchievementProgress (Action<IAchievement[]> callback) {
	}

}
public class ScoreContextPacker {
	// Holder class

	public ScoreContextPacker () {
	}
}
