/*
 * Coordinates the whole game session from scene start to game over: it runs the boot chain, starts
 * and ends normal runs, tutorials and daily missions, handles app focus and pausing, computes the
 * gameplay speed, positions the culling bounds, fits camera fields of view and pays out video-ad
 * rewards. Boot is a strict chain in which each step schedules the next: Start, loadConfigs, the
 * cloud-config callback, finishStarting, bootstrap, bootstrapTimeSpacer,
 * checkForEconomyCompletion, postBoot, postBootStep2 and postBootStep3. After that, the
 * head-building notification calls configDidComplete, which calls startGame. Most coordination
 * with other controllers goes through NotificationServer notifications, so a renamed notification
 * string silently breaks the link. The run flags playerIsActive, gameIsPaused, showCountdownOnAway
 * and continuesAvailable are shared by the run-start, death, continue and fit-out paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-wide controller reached through the static instance property; the static camera and
/// culling helpers further down also read their settings through it.
/// </summary>
public class GameController : MonoBehaviour
{
    public ConfigurationController configController;
    public PowerupController powerups;

    public static float playFieldHeight = 1.0f;
    public GameAutoplayer autoPlayer;
    public SpecialCharacterController specials;
    public GameObject buildTimeConfigObject;
    public MenuController menuController;
    public PrizeController prizes;

    /// <summary>
    /// Each object here receives a "bootstrap" message during boot and a "bootstrapDidComplete"
    /// message after postBootStep2, in array order; SendMessage does not require a receiver, so
    /// objects without those methods are skipped quietly.
    /// </summary>
    public GameObject[] bootstrapObjects;

    public LogoMover logoMover;

    public bool internetIsAvailable;

    public GameObject shareControllerPrefab;
    public ShareController shareControllerInstance;

    public Transform playerTarget;
    public PlayerController player;
    public RectTransform gameUIRect;

    public PanelHelper interfacePanels;

    public Transform enemyContainer;
    public Transform bossAnchor;
    public Transform walletAnchor;
    public Transform objectiveCounterAnchor;
    public Transform enemyColliderWaypointAnchor;
    public Transform upperCullingTransform;
    public Transform lowerCullingTransform;
    public Transform rightCullingTransform;
    public Transform leftCullingTransform;
    
    /// <summary>
    /// Holds a concrete character ID for the current run. The saved "character selected" string may
    /// hold the placeholders "goodguy_random" or "goodguy_random_gold", and checkRandomCharacters
    /// swaps those for a real ID.
    /// </summary>
    public string currentCharacterKey;
    /// <summary>
    /// The run is treated as frozen while this is true: Update stops adding to elapsedGameTime. The
    /// pause and unpause notifications set it, and so do focus changes and the continue methods.
    /// </summary>
    public bool gameIsPaused;
    /// <summary>
    /// Set only by the PauseGameNotification handler and cleared by UnpauseGameNotification. It
    /// keeps the game paused when the app regains focus, so returning from the background never
    /// unpauses a game the player paused deliberately.
    /// </summary>
    bool pausedByPlayer;

    public AnimationCurve countVsTimeScale;
    public Camera mainCamera;
    public Text earnedCoinsText;

    public bool debugBoot;

    /// <summary>
    /// True while a run or continue is in progress. On regaining focus it makes OnApplicationPause
    /// show the three-two-one countdown panel instead of resuming at once. Death and mission end
    /// clear it.
    /// </summary>
    bool showCountdownOnAway;
    
    /// <summary>
    /// Cached scene instance. The instance getter fills it on first use.
    /// </summary>
    private static GameController sharedInstance;
    /// <summary>
    /// Set to true after the first lookup whether or not a GameController was found, so later calls
    /// skip the scene search and return whatever was cached.
    /// </summary>
    private static bool isAlive = false;

    PlaylistController playlist;

    /// <summary>
    /// The last pause state that was acted on. Repeated callbacks with the same value are ignored,
    /// so analytics and saving run once per real change.
    /// </summary>
    bool lastKnownPauseState;

    /// <summary>
    /// Guards against overlapping connectivity checks. It is set before the download helper is
    /// called and cleared by both the success and the failure callback.
    /// </summary>
    bool currentlyChecking = false;

    public bool hasGameRestartedFromDeath = false;
    public int gameDeathSessionCount = 0;
    public string secretUnlockID;

    public System.DateTime gameStartedTime;
    public SoundEventType unlockSecretCharacterEvent;
    public SoundEventType playerContinueSoundEvent;
    public ShootyDevice currentShootyDevice;
    public bool goldMode;

    public float elapsedGameTime { get; private set; }

    /// <summary>
    /// Lazy singleton accessor. The first call searches the scene with FindObjectOfType and logs an
    /// error if no GameController exists; every later call returns the cached reference without
    /// searching.
    /// </summary>
    public static GameController instance
    {
        get {
            if (isAlive)
            {
                return sharedInstance;
            }
            if (sharedInstance == null) {
                // Locate our instance if we aren't already linked to one
                sharedInstance = FindObjectOfType<GameController>();
                isAlive = true;
                if (sharedInstance == null) {
                    MDebug.LogError("Could not locate a GameController object. You have to have exactly one GameController in the scene.");
                    return null;
                }
            }
            return sharedInstance;
        }
    }

    /// <summary>
    /// Selects which playlist difficulty count feeds the countVsTimeScale curve in globalTimeScale.
    /// </summary>
    public DifficultyCountType timeScaleCountType = DifficultyCountType.questCount;
    /// <summary>
    /// Continues left for the current run. showFitOutScreen, missionOver and missionFailed reset it
    /// to 1, startTutorial sets it to 0, and a death during the tutorial forces it back to 1.
    /// </summary>
    int continuesAvailable = 1;

    /// <summary>
    /// Replaced in configDidComplete by the "player post death time" environment value, so the
    /// inspector value only lasts until boot finishes.
    /// </summary>
    public float postDeathTime = 2f;
    /// <summary>
    /// Stays true until finalEndGamePanels runs. Until then startScoreMachine shows no high-score
    /// or good-score screens, so a session's first run never opens with one.
    /// </summary>
    bool isPlayerFirstRunOfSession = true;

    /// <summary>
    /// Divisor for the good-score test in startScoreMachine: a score counts as good when score /
    /// factor reaches the high score. With 0.85 and a high of 1000, a score of 850 qualifies (850 /
    /// 0.85 = 1000) and 800 does not (about 941).
    /// </summary>
    public float goodScoreFactor = 0.85f;
    public float deathShotDelay = 0.25f;
    public bool needsLoading = true;
    bool progressBarEnabled = true;
    public bool gotGoodScore;

    /// <summary>
    /// Static so that other code can set it before the first input arrives. While it is true,
    /// firstPlayerInputNotification starts the run without starting the main playlist.
    /// </summary>
    public static bool delayStartingPlaylist = false;

    public static Color goldUIElementColor = new Color(1f, 0.85f, 0f, 1f);

    #region Gameplay Speed
    [Header("Gameplay Speed now gets adjusted by the difficulty controller")]
    public float gamePlaySpeed = 1.0f;
    public float normalSpeed = 1.0f;
    public float difficultyHighSpeed = 1.8f;

    /// <summary>
    /// Lowest viewport y, from 0 at the bottom to 1 at the top, at which positionIsInFiringRange
    /// still accepts a target. At 0.3 the bottom 30% of the screen is out of range.
    /// </summary>
    public float canShootBackstop = 0.3f;

    public float accelerationModSpeedFactor = 1.2f;

    /// <summary>
    /// Multiplier applied to gameplay speed while pro mode is active. proModeDidChange copies it
    /// into currentProModeTimeScale.
    /// </summary>
    public float proModeTimeScale = 2.0f;
    /// <summary>
    /// Effective pro-mode multiplier: proModeTimeScale when pro mode is on, otherwise 1. It feeds
    /// both GetGamePlaySpeed and ProModeTimeBulletScale.
    /// </summary>
    float currentProModeTimeScale = 1.0f;
    /// <summary>
    /// Sets both the baseline and the current speed. GetGamePlaySpeed replaces gamePlaySpeed on its
    /// next call, but normalSpeed stays, and ClearGame, showFitOutScreen and startTutorial restore
    /// it.
    /// </summary>
    public void setGameSpeed(float newSpeed)
    {
        normalSpeed = newSpeed;
        gamePlaySpeed = normalSpeed;
    }

    /// <summary>
    /// The returned speed is the difficulty speed, reduced by the FastReflexes ability, times the
    /// curve-based global scale, the pro-mode scale, TimeCat's factor and the daily-mission
    /// acceleration factor. For example, a difficulty speed of 1.5 with a 20% ability gives 1.2;
    /// with a global scale of 1, pro mode at 2, TimeCat at 1 and acceleration at 1.2, the result is
    /// 2.88.
    /// </summary>
    public float GetGamePlaySpeed()
    {
        gamePlaySpeed = DifficultyController.instance.gameplaySpeed();
        
        if (VerticalProgressionController.instance.isAbilityActive(AbilityType.FastReflexes))
        {
            float amount = VerticalProgressionController.instance.stackedMagnitudeForActiveAbility(AbilityType.FastReflexes);
            // amount is a float, so this division keeps fractions. A stacked magnitude of 20 on a
            // base speed of 1.5 removes 0.3.
            float delta = (gamePlaySpeed * (amount / 100)); 
            gamePlaySpeed -= delta;            
        }

        // The "DifficultyAcceleration" daily-mission modifier speeds play up by
        // accelerationModSpeedFactor; when it is inactive the factor is 1.
        float accel = 
            DailyMissionController.instance.ModifierIsActive("DifficultyAcceleration")
            ? this.accelerationModSpeedFactor : 1.0f;

        return gamePlaySpeed * globalTimeScale() * currentProModeTimeScale * TimeCat.currentTimeFactor * accel;
    }

    /// <summary>
    /// Scales bullets down more steeply than play speeds up: 1 / scale^1.5 gives 1 when pro mode is
    /// off and about 0.354 at a pro scale of 2.
    /// </summary>
    public float ProModeTimeBulletScale()
    {
        return 1.0f / Mathf.Pow(currentProModeTimeScale, 1.5f);
    }

    /// <summary>
    /// Starts at the lowest float, so the first globalTimeScale call sees a changed count and
    /// evaluates the curve.
    /// </summary>
    private float pCount = -3.402823E+38f;
    private float cacheTimeValue = 1.0f;
    #endregion

    /// <summary>
    /// Maps the playlist's current difficulty count through countVsTimeScale. The
    /// PlaylistController is found lazily on first use, and the curve is evaluated again only when
    /// the count changes, otherwise the cached value is returned.
    /// </summary>
    public float globalTimeScale()
    {
        if (playlist == null)
        {
            playlist = (PlaylistController)FindObjectOfType<PlaylistController>();
        }

        float curCount = playlist.difficultyForCountType(timeScaleCountType);

        if (!Ellavex.MathfExtensions.Approximately(curCount, pCount))
        {
            pCount = curCount;
            cacheTimeValue = countVsTimeScale.Evaluate(curCount);
        }
        return cacheTimeValue;
    }

    #region Pause Control

    /// <summary>
    /// Unity focus callback: pausing records end-of-session analytics and saves the economy.
    /// Resuming starts new session analytics and then either stays paused (player pause), shows a
    /// countdown (mid-run) or resumes and checks the internet again.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        // ignore status change from startup
        if (Time.frameCount == 0)
        {
            pauseStatus = false;
        }

        // Unity can report the same state more than once; only a real change goes on to post
        // notifications, save or count a session.
        if (lastKnownPauseState == pauseStatus)
        {
            return;
        }

        // Posted on every real change, both when focus is lost and when it returns.
        NotificationServer.instance.postNotification("AppLostFocus");

        lastKnownPauseState = pauseStatus;
        
        // The ad layer is told before any of the branches below can return early.
        AdNetworkController.instance.setApplicationPause(pauseStatus);
        

        if (pauseStatus)
        {
            endOfSessionAnalytics();
            EconomyController.save();
        }
        else
        {
            startOfSessionAnalytics();
            
            if (AdNetworkController.instance.adIsShowing())
            {
                Debug.Log("I think an ad is showing?");
            }
            
            // A player-initiated pause survives the trip to the background; the player has to
            // unpause explicitly.
            if (pausedByPlayer)
            {
                gameIsPaused = true;
                return;
            }

            // During a run the game stays paused behind the countdown panel instead of resuming
            // under the player's finger.
            if (showCountdownOnAway)
            {
                gameIsPaused = true;
                showPanelWithName("ThreeTwoOneCountdown", 0.0f);
                return;
            }

            // Outside a run nothing is waiting, so play resumes and connectivity is rechecked,
            // since it may have changed while away.
            gameIsPaused = false;
            checkInternet();
        }
    }
    
    #endregion

    /// <summary>
    /// Updates internetIsAvailable asynchronously. The "disableinternet" flag and demo builds force
    /// it to false without any network call, and a check already in progress makes later calls
    /// return until one of its callbacks clears currentlyChecking.
    /// </summary>
    private void checkInternet()
    {
        
        if (EnvironmentController.boolForKey("disableinternet"))
        {
            internetIsAvailable = false;
            return;
        }
        
        if (isDemoBuild())
        {
            internetIsAvailable = false;
            return;
        }

        if (currentlyChecking)
        {
            return;
        }

        MDebug.LogGreen("[GAMECONTROL] Check Network Availability...");
        currentlyChecking = true;
        
        System.Action onSuccess;
        System.Action onFailure;

        onSuccess = () =>
        {
            internetIsAvailable = true;
            currentlyChecking = false;
            MDebug.LogGreen("[GAMECONTROL] Network Available");
        };

        onFailure = () =>
        {
            internetIsAvailable = false;
            currentlyChecking = false;
            MDebug.LogGreen("[GAMECONTROL] Network unreachable");
        };

        DownloadHelper.checkInternetConnection(this, onSuccess, onFailure);
    }

    /// <summary>
    /// Unity entry point and first link of the boot chain. The panels are bootstrapped before the
    /// pregame load screen is shown, because showing a panel goes through the panel helper, and
    /// loadConfigs continues the chain.
    /// </summary>
    void Start()
    {
        checkInternet();
        
        gameIsPaused = false;
        pausedByPlayer = false;
        needsLoading = true;

        MDebug.SetLogFormat(MDebug.LogFormat.SHORT);
        
        // The menu controller is looked up in the scene here, replacing any inspector reference.
        menuController = (MenuController) FindObjectOfType(typeof(MenuController));

        if (terrain == null)
        {
            terrain = (TerrainMachine) FindObjectOfType(typeof(TerrainMachine));
        }
        
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] starting game...");
        }

        interfacePanels.bootstrap();
        menuController.showPanelWithName("PregameLoadScreen", 0);
        this.logoMoverGoToCenter();
        this.loadConfigs();
    }

    /// <summary>
    /// elapsedGameTime only grows during an active, unpaused run.
    /// </summary>
    void Update()
    {
        if (isInGameMode() && !gameIsPaused) 
        {
            // MAX UPDATE STEP FOR THIS VALUE
            elapsedGameTime += Mathf.Min(Time.deltaTime, 0.1f);
        }
    }

    /// <summary>
    /// Boots the build-time config object, then asks for the cloud config. Localization loading and
    /// finishStarting both run inside the completion callback, so the rest of boot waits for that
    /// callback.
    /// </summary>
    public void loadConfigs()
    {
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] loading build time config ...");
        }

        buildTimeConfigObject.SendMessage("bootstrap", SendMessageOptions.DontRequireReceiver);

        // activate if we have cloud config
        ConfigurationController.instance.getLatestConfigFromCloud(() =>
        {
            LocalizationController.instance.loadConfiguration();
            this.finishStarting();
        });
    }

    /// <summary>
    /// Wires the notification observers and finds the enemy container by its "enemyContainer" tag,
    /// then defers bootstrap by one frame. The tag lookup runs here, so the container is still null
    /// before this point, and gameShouldClearNotification returns early in that case.
    /// </summary>
    public void finishStarting()
    {
        enemyContainer = GameObject.FindGameObjectWithTag("enemyContainer").transform;

        NotificationServer.instance.addObserver(gameObject, "NotEnoughCoinsNotification", this.notEnoughCoinsNotification);
        NotificationServer.instance.addObserver(gameObject, "GameShouldClearNotification", this.gameShouldClearNotification);

        NotificationServer.instance.addObserver(gameObject, "FirstPlayerInputNotification", this.firstPlayerInputNotification);

        NotificationServer.instance.addObserver(gameObject, "ProModePreferencesDidChangeNotification", this.proModeDidChange);
        NotificationServer.instance.addObserver(gameObject, "GoldModePreferencesDidChangeNotification", this.goldModeDidChange);

        // These two handlers are the only places that change pausedByPlayer, which
        // OnApplicationPause reads when focus returns.
        NotificationServer.instance.addObserver(gameObject, "PauseGameNotification", (note) =>
        {
            gameIsPaused = true;
            pausedByPlayer = true;
        });
        NotificationServer.instance.addObserver(gameObject, "UnpauseGameNotification", (note) =>
        {
            pausedByPlayer = false;
            gameIsPaused = false;
        });
        
        AnimationHelper.playOnNextFrame(this, delegate ()
        {
            bootstrap();
        });
    }

    /// <summary>
    /// Empties the command registry before the bootstrap objects run. The shared and game commands
    /// are registered afterwards in postBoot, just before the "bootstrap" script is run.
    /// </summary>
    private void bootstrap()
    {
        CommandDispatch.dispatcher.clearCommandRegistry();
        
        MDebug.LogBlue("[GAMECONTROL] preboot complete, bootstrapping...");

        StartCoroutine(this.bootstrapTimeSpacer());
    }

    /// <summary>
    /// Sends "bootstrap" to the objects in batches spread over frames. count starts at 3 and the
    /// coroutine yields once it drops below 0, which happens after four objects, so ten objects
    /// finish over three frames as 4, 4 and 2.
    /// </summary>
    IEnumerator bootstrapTimeSpacer()
    {
        int numberToProcessInFrame = 3;
        int count = numberToProcessInFrame;
        for (int i = 0; i < this.bootstrapObjects.Length; i++)
        {
            MDebug.LogBlue("[GAMECONTROL] bootstrap: " + this.bootstrapObjects[i].name);
            this.bootstrapObjects[i].SendMessage("bootstrap", SendMessageOptions.DontRequireReceiver);

            count -= 1;
            if (count < 0)
            {
                count = numberToProcessInFrame;
                yield return null;    
            }
        }

        // Only after every object has had its bootstrap call does the coroutine start polling the
        // economy.
        StartCoroutine(checkForEconomyCompletion());
    }

    /// <summary>
    /// Waits one frame, then checks once per frame whether the economy has finished booting, up to
    /// 600 frames, about ten seconds at 60 fps. When it has, postBoot runs once and the coroutine
    /// ends; if the budget runs out, the loop exits without calling postBoot.
    /// </summary>
    IEnumerator checkForEconomyCompletion()
    {
        yield return null;
        int watchdog = 600;
        while (watchdog > 0)
        {
            watchdog -= 1;
            if (EconomyController.instance.economyControllerHasFinishedBooting())
            {
                postBoot();
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Registers the shared and game-control commands first, because the "bootstrap" command script
    /// run on the next frame may use them, for example showPanel, hidePanel or wait. postBootStep2
    /// follows in the same deferred callback.
    /// </summary>
    private void postBoot()
    {
        SharedCommands.registerSharedCommands();
        this.registerGameControlCommands();
        
        MDebug.LogBlue("[GAMECONTROL] running bootstrap config script...");
        AnimationHelper.playOnNextFrame(this, () =>
        {
            CommandDispatch.run("bootstrap");
            this.postBootStep2();
        });
    }

    /// <summary>
    /// Initializes achievements, the cloud clock and the ad networks, tells the build-time config
    /// that bootstrap is done and subscribes to the head-building notification that later triggers
    /// configDidComplete. On the next frame it broadcasts "bootstrapDidComplete" to the bootstrap
    /// objects and moves on to postBootStep3.
    /// </summary>
    private void postBootStep2()
    {
        MDebug.LogBlue("[GAMECONTROL] starting ad networks..");

        SingletonMono<AchievementController>.instance.InitializeAchievements();
        
        // The cloud clock gets three NTP server names and an HTTP fallback endpoint, all read from
        // environment keys.
        CloudTime.Bootstrap(
            new List<string>()
            {
                EnvironmentController.stringForKey("CloudTimeNTPServer1"), 
                EnvironmentController.stringForKey("CloudTimeNTPServer2"), 
                EnvironmentController.stringForKey("CloudTimeNTPServer3")
            }, 
            EnvironmentController.stringForKey("CloudTimeHTTPFallbackEndpoint")); 

        AdNetworkController.instance.bootstrap();

        // Read after CloudTime.Bootstrap has been given its servers, and converted to local time.
        gameStartedTime = CloudTime.UtcTime().ToLocalTime();
        
        buildTimeConfigObject.SendMessage("bootstrapDidComplete", SendMessageOptions.DontRequireReceiver);

        NotificationServer.instance.addObserver(gameObject, "spaceOutCharacterHeadBuildingDidComplete", this.caroselDidFinish);

        AnimationHelper.playOnNextFrame(this, () =>
        {
            for (int i = 0; i < bootstrapObjects.Length; i++)
            {
                bootstrapObjects[i].SendMessage("bootstrapDidComplete", SendMessageOptions.DontRequireReceiver);
            }
            
            this.postBootStep3();
        });
    }

    /// <summary>
    /// Becomes true only at the very end of postBootStep3.
    /// </summary>
    public bool gameIsLoaded { get; private set; }
    /// <summary>
    /// Last boot step. It creates the share controller, posts BootstrapDidCompleteNotification,
    /// increments the load counter, applies the saved pro-mode and gold-mode settings, fits the
    /// cameras, starts billing and cloud save, refreshes remote settings, positions the culling
    /// bounds and only then marks the game as loaded.
    /// </summary>
    private void postBootStep3()
    {
        // setup Share Controller singleton
        shareControllerInstance = Instantiate(shareControllerPrefab).GetComponent<ShareController>();
        shareControllerInstance.bootstrap();


        LocalizationController.instance.checkForPatch();        

        NotificationServer.instance.postNotification("BootstrapDidCompleteNotification");

        // Counts app loads, which differs from the per-focus session count kept in
        // startOfSessionAnalytics. A missing key reads as 0 and becomes 1; a stored 4 becomes 5.
        int sessionCount = EconomyController.playerIntForKey("playerGameLoadCount",0);
        sessionCount++;
        EconomyController.setPlayerIntForKey("playerGameLoadCount",sessionCount);

        // Called directly rather than through its notification, so the saved pro-mode scale is in
        // place before any run starts.
        proModeDidChange();

        adjustAllCameras();

        MDebug.LogBlue("[GAMECONTROL] starting biller...");
        EconomyController.instance.startBiller(() =>
        {
            MDebug.LogBlue("[GAMECONTROL] biller complete...");
        });

        // Runs the ad SDK's integration validation only when the "runSupersonicValidation"
        // environment flag is set.
        if (EnvironmentController.boolForKey("runSupersonicValidation"))
        {
            MDebug.LogBlue("[GAMECONTROL] runSupersonicValidation");
            IronSource.Agent.validateIntegration();
        }

        PlatformSpecificCloudSave.instance.cloudDidUpdateAction();
        PlatformSpecificCloudSave.instance.loadedFromCloud = true;

        // Gold mode is stored in PlayerPrefs as 1 for on; a missing key or any other value means
        // off. goldModeDidChange reads it the same way.
        goldMode = PlayerPrefs.GetInt("GoldModeEnabled", 0) == 1;
        
        // update remote settings after game boot before showing a loading screen
        RemoteSettings.ForceUpdate();
        this.setCullPositions();

        gameIsLoaded = true;

        VideoOptions.BootApplyVideoPrefs();
    }

    /// <summary>
    /// Scene-authored cull positions, captured on the first setCullPositions call and used as the
    /// minimum extent from then on.
    /// </summary>
    Vector3? defaultLeftCullPos = null;
    Vector3? defaultRightCullPos = null;
    
    
    /// <summary>
    /// Widens the left and right culling bounds to the visible area. Rays through viewport points
    /// just outside the top corners (x of -0.1 and 1.1, y of 1) hit a horizontal plane at the cull
    /// transforms' height. A bound only ever moves outward from its scene default: with a default
    /// left x of -10, a computed -12 is used, while a computed -8 leaves it at -10.
    /// </summary>
    public void setCullPositions()
    {
        // The defaults are captured only once, because later calls move these transforms and
        // reading their positions again would lose the authored values.
        if (!defaultLeftCullPos.HasValue)
        {
            defaultLeftCullPos = this.leftCullingTransform.position;
            defaultRightCullPos = this.rightCullingTransform.position;
            MDebug.Log("Default left cull point: " + defaultLeftCullPos.Value);
            MDebug.Log("Default right cull point: " + defaultRightCullPos.Value);
        }

        // A horizontal plane through the left cull transform. A ray that never crosses it, such as
        // one parallel to it, keeps the default point.
        var cullPlane = new Plane(Vector3.up, this.leftCullingTransform.position);
        
        var leftCullPoint = defaultLeftCullPos.Value;
        var rightCullPoint = defaultRightCullPos.Value;
        float distance;

        var leftRay = Camera.main.ViewportPointToRay(new Vector3(-0.1f, 1f, 1f));
        if (cullPlane.Raycast(leftRay, out distance))
        {
            leftCullPoint = leftRay.GetPoint(distance);
            MDebug.Log("Calculated left cull point: " + leftCullPoint);
        }

        // Moves only further left: a point with a larger x would shrink the culling area, so the
        // default is kept.
        this.leftCullingTransform.position = leftCullPoint.x < defaultLeftCullPos.Value.x ? leftCullPoint : defaultLeftCullPos.Value;

        var rightRay = Camera.main.ViewportPointToRay(new Vector3(1.1f, 1f, 1f));
        if (cullPlane.Raycast(rightRay, out distance))
        {
            rightCullPoint = rightRay.GetPoint(distance);
            MDebug.Log("Calculated right cull point: " + rightCullPoint);
        }

        // Mirror of the left rule: the right bound only moves to a larger x.
        this.rightCullingTransform.position = rightCullPoint.x > defaultRightCullPos.Value.x ? rightCullPoint : defaultRightCullPos.Value;
    }

    public void calculateNextAdAvailability()
    {
    }

    /// <summary>
    /// Handler for the head-building notification subscribed in postBootStep2; it hands control to
    /// configDidComplete, which starts the first game.
    /// </summary>
    public void caroselDidFinish()
    {
/// call config complete whether we bootstrap or not because the bootstrap loads config
        this.configDidComplete(null);
    }

    /// <summary>
    /// Runs each time the app regains focus after boot. It increments the lifetime session counter
    /// and zeroes the per-session ad, round, continue, boost and mystery-box counters. Before
    /// hasBooted is set in configDidComplete it does nothing, so focus changes during boot are not
    /// counted.
    /// </summary>
    public void startOfSessionAnalytics()
    {
        if (!this.hasBooted)
        {
            return;
        }

        int sessionCount = EconomyController.playerIntForKey("playerSessionCount",0);
        sessionCount++;
        EconomyController.setPlayerIntForKey("playerSessionCount",sessionCount);

        EconomyController.setPlayerIntForKey("playerSessionAdCount", 0);
        EconomyController.setPlayerIntForKey("playerSessionRoundCount", 0 );

        EconomyController.setPlayerIntForKey("playerContinuePurchasedCount", 0);
        EconomyController.setPlayerIntForKey("playerContinueWithAdCount", 0);

        EconomyController.setPlayerIntForKey("playerBoostPurchasedCount", 0);
        EconomyController.setPlayerIntForKey("playerBoostWithAdCount", 0);

        EconomyController.setPlayerIntForKey("playerMysteryBoxPurchasedCount", 0);
    }
    public void endOfSessionAnalytics()
    {
        if (!this.hasBooted)
        {
            return;
        }
    }

    /// <summary>
    /// Set by startTutorial so that the tutorial's first input only swaps the score display and
    /// resets upgrades, without starting a normal run; ClearGame and showFitOutScreen clear it.
    /// </summary>
    bool ignoreFirstInput;

    UpgradeController upgradeController;
    
    /// <summary>
    /// High-score snapshots taken at run start. startScoreMachine compares them with the end-of-run
    /// values to decide whether a new record was set.
    /// </summary>
    int highScoreAtBegin = 0;
    int highBallScoreAtBegin = 0;

    bool hasBooted;
    /// <summary>
    /// The only state behind isInGameMode. It is set when a run, tutorial or continue starts and
    /// cleared on death or at mission end.
    /// </summary>
    bool playerIsActive;

    /// <summary>
    /// Starts a normal run on the player's first input. The upgrade reset is deferred a frame, and
    /// the score swap always runs. Unless ignoreFirstInput is set, it records the high scores,
    /// hides the fit-out UI, starts the terrain and the main playlist, and shows the in-run panels
    /// on staggered delays.
    /// </summary>
    public void firstPlayerInputNotification(object note)
    {
        MDebug.LogYellow("FIRST PLAYER INPUT NOTIFICATION");

        AnimationHelper.playOnNextFrame(this, () =>
        {
            // Found in the scene on first use and cached for later runs.
            if (upgradeController == null)
            {
                upgradeController = (UpgradeController) FindObjectOfType(typeof(UpgradeController));
            }

            upgradeController.resetUpgrade();            
        });

        // Runs before the ignoreFirstInput check, so the score display swaps in the tutorial too.
        this.menuController.swapTopScoreForScore();
        if (ignoreFirstInput)
        {
            return;
        }

        playerIsActive = true;
        progressBarEnabled = true;

        // Despite its name, this flag is set at the start of each run and cleared again by
        // playerDidDie and endOfDailyMission.
        hasGameRestartedFromDeath = true;
        this.logoMover.moveOut();
        highScoreAtBegin = EconomyController.playerHighScore();
        highBallScoreAtBegin = EconomyController.maxBallScore();
        
        this.hideFitOutScreen();
        this.showPanelWithName("PauseButtonPanel",1);

        if (SingletonMono<ObjectiveController>.instance.currentObjective)
        {
            MDebug.LogChatreuse("Showing objective score panel");
            showPanelWithName("ObjectiveScorePanel", 0.5f);
        }

        startGameTerrain();
        // Resets TimeCat's factor, which GetGamePlaySpeed multiplies in, so a factor left over
        // from the previous run does not carry into this one.
        TimeCat.currentTimeFactor = 1.0f;

        // Restarts the run clock that Update advances.
        elapsedGameTime = 0.0f;

        // THIS IS USED TO INITIALIZE GAME TUTORIALS
        // WHICH NEED TO RUN PRIOR TO STARTING A PLAYLIST
        // BUT AFTER STARTING OTHER GAMEPLAY ENTITIES
        // SUCH AS TERRAIN MACHINE
        if (!delayStartingPlaylist)
        {
            var playlistController = FindObjectOfType<PlaylistController>();

            playlistController.startMainPlaylist(null);

            NotificationServer.instance.postNotification("PlaylistShouldRestartNotification");    
        }
        
        // needsLoading makes the next parameterless showFitOutScreen take the loading path;
        // showCountdownOnAway makes a focus loss during this run come back with a countdown.
        needsLoading = true;
        showCountdownOnAway = true;
        SoundController.playSoundEvent(SoundEventType.engineStart);
        
        // progressBarEnabled is read when the delay fires, so a command script that disables the
        // progress bar within that 0.1 s still suppresses the banner.
        AnimationHelper.playAfterDelay(this, 0.1f, () =>
        {
            if (progressBarEnabled)
            {
                this.showPanelWithName("QuestProgressBanner", 0.5f);    
            }
        });

        showPanelWithName("BouncingBallController", 2.0f);
        
        showPanelWithName("BallModeScorePanel", 2.0f);
        showPanelWithName("BallModeHighScorePanel", 2.0f);

        // In pax mode with reversed fire, a touch-down is simulated after the configured delay so
        // that firing starts automatically.
        if (ConfigurationController.PaxMode && ControllerSupportManager.instance.fireIsReversed)
        {
            AnimationHelper.playAfterDelay(this, ControllerSupportManager.instance.autoFireStartDelay, this.player.touchDown );
        }
        
        
        // Recomputed at every run start, so the culling bounds follow the current camera.
        setCullPositions();
    }

    /// <summary>
    /// Final boot step, reached through caroselDidFinish. It reads the environment settings,
    /// optionally starts the autoplayer, applies the demo overrides, resolves the starting
    /// character and language, posts the load notifications, marks the game as booted and calls
    /// startGame before hiding the pregame load screen.
    /// </summary>
    private void configDidComplete(object note)
    {
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] clearing load screen, starting game.");
        }

        NotificationServer.instance.postNotification("GameWillBeginNotification");
        this.postDeathTime = EnvironmentController.floatForKey ("player post death time");
        
        bool shouldAutoStart = EnvironmentController.boolForKey("startAutoPlayerAutomatically");
        
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] check for autoplay: " + shouldAutoStart);
        }
        
        if (shouldAutoStart)
        {
            if (debugBoot)
            {
                MDebug.LogBlue("[GAMECONTROL] Start Autoplayer");
            }
            autoPlayer.startAutoplayer();
        }

        // The demo overrides mark the tutorial as seen, so they have to run before startGame's
        // shouldShowTutorial check.
        if (this.isDemoBuild())
        {
            this.setDemoSpecialCases();
        }

        // The forced value is written to the saved key and then read straight back on the next
        // line, so it goes through the same validation as a saved choice.
        if (EnvironmentController.boolForKey("forceRandomCharacterAtStart"))
        {
            currentCharacterKey = "goodguy_random";
            EconomyController.setPlayerStringForKey("character selected", currentCharacterKey);
        }

        // Saved choice, then validation (an unknown ID becomes "goodguy_random"), then resolution
        // of the random placeholders into a concrete ID; checkRandomCharacters relies on this
        // order.
        currentCharacterKey = EconomyController.playerStringForKey("character selected", null);
        checkForValidCharacterID();
        checkRandomCharacters();

        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] current character: " + currentCharacterKey);
        }

        if (EnvironmentController.boolForKey("forceRandomLanguageAtStart"))
        {
            // The integer form of Random.Range excludes its upper bound, so the index falls
            // between 0 and Count - 1.
            var randomLanguage =  Random.Range(0, LocalizationController.instance.supportedLanguages.Count);
            MDebug.LogBlue("[GAMECONTROL] force random language index: " + randomLanguage);
            var languageName = LocalizationController.instance.supportedLanguages[randomLanguage];
            MDebug.LogBlue("[GAMECONTROL] force random language: " + languageName);
            LocalizationController.instance.setLanguage(languageName);
        }

        if (currentCharacterKey == "goodguy_random")
        {
            currentCharacterKey = specials.randomCharacterID();
            NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");
        }
        
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] posting: GameShouldLoadNotification");
        }
        NotificationServer.instance.postNotification("GameShouldLoadNotification");
        
        NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");
        
        // Set before startGame so that focus changes from now on produce session analytics.
        hasBooted = true;
        this.startGame();
        
        menuController.hidePanelWithName("PregameLoadScreen");
    }

    /// <summary>
    /// Logo helpers pair a backdrop change with a logo movement: moving out fades the backdrop,
    /// moving in fades it back, centring shows it at once and moving to the top fades it out.
    /// </summary>
    public void logoMoverMoveOut()
    {
        logoMover.fadeOutBackdrop();
        logoMover.moveOut();
    }
    
    public void logoMoverMoveIn()
    {
        logoMover.fadeInBackdrop();
        logoMover.moveIn(true);
    }

    public void logoMoverGoToCenter()
    {
        logoMover.showBackdrop();
        logoMover.goToScreenCenter(true);
    }

    public void logoMoverMoveToTop()
    {
        logoMover.fadeOutBackdrop();
        logoMover.moveToTopScreen();
    }

    /// <summary>
    /// True unless the "hasSeenTutorial" player string parses as true. startTutorial writes "NO"
    /// and tutorialDidComplete writes "YES", so the tutorial keeps being offered until one is
    /// finished.
    /// </summary>
    public bool shouldShowTutorial()
    {
        var firstPlayString = EconomyController.playerStringForKey("hasSeenTutorial", null);

        if (Ellavex.MathfExtensions.parseBool(firstPlayString))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts the tutorial: it marks the tutorial as unseen, records when the game was first
    /// started, sets ignoreFirstInput, allows no continues and then runs a timed sequence. The game
    /// is cleared at 0.4 s; at 0.8 s it restarts with the terrain running, and then either shows
    /// the input intro on PC, where hideTutorialInputIntro continues, or starts the tutorial
    /// playlist at once.
    /// </summary>
    public void startTutorial()
    {
        NotificationServer.instance.addObserver(
            gameObject, "TutorialDidCompleteNotification", 
            this.tutorialDidComplete);
        
        EconomyController.setPlayerStringForKey("hasSeenTutorial", "NO");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 0);
        var time1 = CloudTime.UtcTime().ToLocalTime();
        // The first-start time comes from the cloud clock, converted to local time, and is stored
        // as a string.
        EconomyController.setPlayerStringForKey("time_game_first_started", time1.ToString());

        ignoreFirstInput = true;
        gamePlaySpeed = normalSpeed;
        playerIsActive = true;
        progressBarEnabled = true;
        continuesAvailable = 0;

        AnimationHelper.playAfterDelay(this, 0.4f, delegate()
        {
            NotificationServer.instance.postNotification("GameShouldClearNotification");            
        });

        AnimationHelper.playAfterDelay(this, 0.8f, delegate()
        {
            logoMoverMoveOut();

            NotificationServer.instance.postNotification("GameShouldRestartNotification");
            NotificationServer.instance.postNotification("TutorialWillStartNotification");
            this.startGameTerrain();
            
            if (EnvironmentController.isPCversion())
            {
                showTutorialInputIntro();
            }
            else
            {
                this.startTutorialPlaylist();
            }
        });
    }

    void showTutorialInputIntro()
    {
        this.showPanelWithName("TutorialInputIntroPanel", 0.01f);
        this.showPanelWithName("PinkBackdrop", 0.1f);
    }

    /// <summary>
    /// Where the PC tutorial continues after the input intro panel: it hides the intro and its
    /// backdrop and then starts the tutorial playlist.
    /// </summary>
    public void hideTutorialInputIntro()
    {
        this.hidePanelWithName("TutorialInputIntroPanel");
        this.hidePanelWithName("PinkBackdrop");
        this.startTutorialPlaylist();
    }
    
    /// <summary>
    /// Starts the tutorial playlist and run state. The progress banner waits 4.5 s here, longer
    /// than the 0.5 s used in normal runs.
    /// </summary>
    void startTutorialPlaylist()
    {
        menuController.showGameHUD(false);
        showPanelWithName("PauseButtonPanel",1);

        PlaylistController theController = (PlaylistController) FindObjectOfType(typeof(PlaylistController));
        theController.startTutorial();

        needsLoading = true;
        showCountdownOnAway = true;
        SoundController.playSoundEvent(SoundEventType.engineStart);

        AnimationHelper.playAfterDelay(this, 0.1f, () =>
        {                
            if (progressBarEnabled)
            {
                this.showPanelWithName("QuestProgressBanner", 4.5f);  
            }
        });
    }

    /// <summary>
    /// Prepares the in-run UI for a daily mission and subscribes to objective completion and
    /// failure; those two subscriptions are removed again by playerDidCompleteDailyhMission and
    /// playerDidFailDailyMission.
    /// </summary>
    public void setupPlayerForDailyMission()
    {
        addDailyMissionObservers();
        
        logoMoverMoveOut();
        menuController.showGameHUD(false);
        showPanelWithName("PauseButtonPanel", 1);

        if (progressBarEnabled)
        {
            this.showPanelWithName("QuestProgressBanner", 0.5f);  
        }
        this.showPanelWithName("ObjectiveScorePanel", 0.5f);
        
        if (EnvironmentController.boolForKey("showQAPanel"))
        {
            this.showPanelWithName("DailyMissionDebugButtons", 1);
        }
        
        SegmentController.setPlayerInSegment(PlayerSegment.dailyMissionsPlayer);
        this.showPanelWithName("GameTouchControlPanel", 0);
    }

    /// <summary>
    /// The mission itself starts after the "secondsBeforeStartingMissionOnPlay" delay, but the
    /// start event is logged straight away with the mission date formatted as day/month/two-digit
    /// year.
    /// </summary>
    public void startDailyMission(DailyMission mission)
    {
        MDebug.LogGreen("GameController.startDailyMission()");
        
        float missionDelay = EnvironmentController.floatForKey("secondsBeforeStartingMissionOnPlay");
        AnimationHelper.playAfterDelay(this, missionDelay, () =>
        {
            MDebug.LogGreen("GameController.startDailyMission() lambda");
            player.playerWillMoveToDailyMissionPosition();
            mission.Start();
            // Upgrade status is shown again once the mission has actually begun.
            UpgradeController.suppressUpgradeStatus = false;
        });

        ShootySkiesAnalyticsController.instance.logEventMissionStarted(mission.quest, mission.date.ToString("dd/MM/yy"));
    }

    void addDailyMissionObservers()
    {
        NotificationServer.instance.addObserver(gameObject, "ObjectiveWasCompleted", playerDidCompleteDailyhMission);
        NotificationServer.instance.addObserver(gameObject, "ObjectiveWasFailed", playerDidFailDailyMission);
    }


    void removeDailyMissionObservers()
    {
        NotificationServer.instance.removeObserver(gameObject, "ObjectiveWasCompleted");
        NotificationServer.instance.removeObserver(gameObject, "ObjectiveWasFailed");
    }
    
    /// <summary>
    /// Moves all panels out and shows the loading logo before starting the tutorial again, which
    /// marks it as unseen.
    /// </summary>
    public void restartTutorial()
    {
        this.moveOutAllPanels();
        this.showLoadingScreen();
        this.startTutorial();
    }

    /// <summary>
    /// Unsubscribes from the completion notification and marks the tutorial as seen, so
    /// shouldShowTutorial is false from then on, then saves straight away so the flag survives a
    /// quit.
    /// </summary>
    public void tutorialDidComplete()
    {
        NotificationServer.instance.removeObserver(gameObject, "TutorialDidCompleteNotification");
        EconomyController.setPlayerStringForKey("hasSeenTutorial", "YES");
        this.showPanelWithName("QuestProgressBanner", 0.5f);
        EconomyController.save();

    }

    /// <summary>
    /// Submits both the run score and the best ball score to the leaderboard. startScoreMachine can
    /// call this twice in one game over, once for each record.
    /// </summary>
    public void newHighScore()
    {
        LeaderboardController.instance.setHighScore(EconomyController.playerScore());

        LeaderboardController.instance.setHighBallScore(EconomyController.maxBallScore());
        
        NotificationServer.instance.postNotification("PlayerDidGetHighScoreNotification");
        MDebug.Log("new high score: " + EconomyController.playerScore());
    }

    public bool isInGameMode()
    {
        return playerIsActive;
    }

    /// <summary>
    /// Pax mode always counts as a demo; otherwise the "isappstoredemo" environment flag decides.
    /// </summary>
    public bool isDemoBuild()
    {
        if (ConfigurationController.PaxMode)
        {
            return true;
        }
        
        return EnvironmentController.boolForKey("isappstoredemo");
    }


    /// <summary>
    /// Demo setup: the tutorial is marked as seen with its panel counter at 100, 500 coins are
    /// added to the wallet and everything is unlocked.
    /// </summary>
    public void setDemoSpecialCases()
    {     
        MDebug.Log("demo special cases");
        
        EconomyController.setPlayerStringForKey("hasSeenTutorial", "YES");
        EconomyController.setPlayerIntForKey("numberOfTutorialPanelsSeen", 100);
        EconomyController.incrementWallet(500);
        EconomyController.unlockEverything();
    }

    /// <summary>
    /// Starts the first game after boot. If the tutorial is due, it starts the tutorial instead,
    /// deleting every PlayerPrefs key first on iPhone. Otherwise it clears the game at 0.1 s and,
    /// at 0.2 s, moves the logo and player into fit-out, runs the fit-out menu, posts the pro-mode
    /// and restart notifications and clears needsLoading.
    /// </summary>
    public void startGame()
    {
        if (shouldShowTutorial())
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PlayerPrefs.DeleteAll();
            }
            
            if (debugBoot)
            {
                MDebug.LogBlue("[GAMECONTROL] Starting Tutorial!");
            }
            this.startTutorial();
            return;
        }

        AnimationHelper.playAfterDelay(this, 0.1f, () =>
        {
            if (debugBoot)
            {
                MDebug.LogBlue("[GAMECONTROL] rebuild playlist.");
            }

            NotificationServer.instance.postNotification("GameShouldClearNotification");
            
            if (debugBoot)
            {
                MDebug.LogBlue("[GAMECONTROL] rebuild playlist complete.");
            }
        });

        AnimationHelper.playAfterDelay(this, 0.2f, () =>
        {
            if (debugBoot)
            {
                MDebug.LogBlue("[GAMECONTROL] moving player into fitout position");
            }
            
            this.logoMoverMoveToTop();
            this.movePlayerToFitoutPosition();

            this.menuController.runFitOut();

            NotificationServer.instance.postNotification("ProModePreferencesDidChangeNotification");
            NotificationServer.instance.postNotification("GameShouldRestartNotification");
            
            needsLoading = false;
        });
    }

    /// <summary>
    /// Runs the score machine as the completion of the game-over interstitial, so end-of-game
    /// panels appear only after the ad step finishes.
    /// </summary>
    public void gameOver()
    {
        AdNetworkController.instance.showInterstitialAfterGameOver(this.startScoreMachine);
        LootDropTableController.instance.resetBossesSeen();
    }

    /// <summary>
    /// Mission success: the complete screen shows at once, the sound plays a second later, and the
    /// continue allowance goes back to 1 for the next play.
    /// </summary>
    public void missionOver()
    {
        AnimationHelper.playAfterDelay(this, 1.0f, () =>
        {
            SoundController.playSoundEvent(SoundEventType.missionComplete);
        });
        
        this.menuController.showDailyMissionCompleteScreen();
        continuesAvailable = 1;
        LootDropTableController.instance.resetBossesSeen();
    }

    public void missionFailed()
    {
        AnimationHelper.playAfterDelay(this, 1.0f, () =>
        {
            SoundController.playSoundEvent(SoundEventType.missionFail);
        });
        
        this.menuController.showDailyMissionFailedScreen();
        continuesAvailable = 1;
        LootDropTableController.instance.resetBossesSeen();
    }

    /// <summary>
    /// End-of-game scoring. It records play time and rounds, logs analytics for runs longer than 10
    /// on the playlist timer and submits new records. Outside pax mode it then shows at most one
    /// screen (high score, good score, level up or the final panels) and returns. In pax mode the
    /// high-score and good-score cases only set flags on the menu controller and processing
    /// continues.
    /// </summary>
    public void startScoreMachine()
    {
        MDebug.LogPurple("Starting score machine");
        LootDropTableController.instance.resetBossesSeen();

        // The high scores read here already include this run, which is why they are compared with
        // the snapshots taken at run start.
        int currentHigh = EconomyController.playerHighScore();
        int currentBallHigh = EconomyController.maxBallScore();
        
        int minHighScoreForUINotification = EnvironmentController.intForKey("minHighScoreForUINotification");

        EconomyController.incremenTotalPlaySeconds(PlaylistController.instance.timer);
        EconomyController.incrementRoundsPerSession();
        
        if (PlaylistController.instance.timer > 10)
        {
            PlaylistController.instance.endOfGameAnalytics();
        }

        hidePanelWithName("BouncingBallController");
        
        MDebug.LogYellow("GameController.instance.currentCharacterKey: " + GameController.instance.currentCharacterKey);
        MDebug.LogYellow("EconomyController string 'character selected': " + EconomyController.playerStringForKey("character selected",null));
        MDebug.LogYellow("EconomyController string 'last loaded head key': " + EconomyController.playerStringForKey("last loaded head key",null));

        if (currentBallHigh > highBallScoreAtBegin)
        {
            newHighScore();
        }
        
        if (currentHigh > highScoreAtBegin)
        {
            newHighScore();
            
            // note that high score for pax mode does not matter
            if (!isPlayerFirstRunOfSession && (currentHigh > minHighScoreForUINotification))
            {
                gotGoodScore = true;
                
                if (ConfigurationController.PaxMode)
                {
                    this.menuController.paxModeShowHighScore = true;
                }
                else
                {
                    this.menuController.showHighScore();
                    return;                    
                }
            }
        }
        
        
        // Local copy of goodScoreFactor used in the test below.
        float goodScorePrevFactor = this.goodScoreFactor;

            
        int curScore = EconomyController.playerScore();
        
        // NOTE THIS CHEAT: pressing s makes "good score"
        bool isDebugCheatStyle = UnityEngine.Application.isEditor && Input.GetKey(KeyCode.S);
        
        // Grouped as (score / factor >= high and no pax high-score pending) or the editor S key.
        // With a high of 2000 and a factor of 0.85, a score of 1700 qualifies (1700 / 0.85 =
        // 2000); so does any score that just set the record, unless a pax high-score flag is
        // pending.
        if ((curScore) / goodScorePrevFactor >= currentHigh && !this.menuController.paxModeShowHighScore || isDebugCheatStyle)
        {
            if (!isPlayerFirstRunOfSession ||  isDebugCheatStyle)
            {
                MDebug.LogYellow( "minHighScoreForImage: " + minHighScoreForUINotification);

                if ( currentHigh > minHighScoreForUINotification || isDebugCheatStyle)
                {
                    gotGoodScore = true;

                    NotificationServer.instance.postNotification("PlayerDidGetGoodScoreNotification");
                    
                    if (ConfigurationController.PaxMode)
                    {
                        this.menuController.paxModeShowGoodScore = true;
                    }
                    else
                    {
                        // NOTE THIS IS A CARPET BOMB SOLUTION, BUT SEEMS HISTORICALLY TO WORK?
                        this.menuController.showGoodScore();
                        return;
                    }
                }
            }
        }


        // The level-up panel takes precedence and returns without finalEndGamePanels, so
        // isPlayerFirstRunOfSession stays set until finalEndGamePanels runs.
        if (VerticalProgressionController.instance.shouldLevelUp())
        {
            this.showPanelWithName("EndOfGame LevelUpPanel", 0.1f);
            return;
        }
        else
        {
            this.finalEndGamePanels();
        }
    }

    /// <summary>
    /// Last end-of-game panels: the mystery-box banner, plus the death polaroid in pax mode.
    /// Clearing the first-run flag here lets later games in the session show score screens.
    /// </summary>
    public void finalEndGamePanels()
    {
        
        menuController.showMysteryBoxBanner(true);

        isPlayerFirstRunOfSession = false;
        
        if (ConfigurationController.PaxMode)
        {
            showPanelWithName("DeathPolaroidBanner", 0.5f);
        }
    }

    /// <summary>
    /// Death handler. It saves, ends the run state, posts GameOverNotification and then decides
    /// what comes next. A finished or failed daily mission ends at once. A mission in progress
    /// either offers a continue, if one is left, the objective allows it and enough of the goal is
    /// done, or fails. A normal run offers a continue when one is left outside pax mode, otherwise
    /// it goes to game over.
    /// </summary>
    public void playerDidDie()
    {
        if (EnvironmentController.boolForKey("developmentBuild"))
        {
            DebugStatusController.pushConsoleLine("[PLAYER] Death");
        }

        this.hidePanelWithName("PauseButtonPanel");

        if (EnvironmentController.boolForKey("showQAPanel"))
        {
            this.hidePanelWithName("DailyMissionDebugButtons");
        }
        EconomyController.save();
        showCountdownOnAway = false;
        playerIsActive = false;
        hasGameRestartedFromDeath = false;
        
        menuController.showNewOffers = true;
        
        gameDeathSessionCount += 1;
        
        // Stops coroutines this component started, including a running timeOutTheAd.
        StopAllCoroutines();

        NotificationServer.instance.postNotification("GameOverNotification");
        
        // Computed once and captured by the delayed continue check below, so the decision uses the
        // tutorial state at the moment of death.
        bool stillInTutorial = shouldShowTutorial();
        if (stillInTutorial)
        {
            // In the tutorial a continue is always available, and the branch below does not use it
            // up.
            continuesAvailable = 1;
        }

        var objective = SingletonMono<ObjectiveController>.instance.currentObjective;
        
        if (SingletonMono<ObjectiveController>.instance.playState == ObjectivePlayState.Completed)
        {
            playerDidCompleteDailyhMission();
            return;
        }
        
        if (SingletonMono<ObjectiveController>.instance.playState == ObjectivePlayState.Failed)
        {
            playerDidFailDailyMission();
            return;
        }
        
        if (SingletonMono<ObjectiveController>.instance.playState == ObjectivePlayState.Playing && objective != null)
        {
            // Posted before the mission is inspected so that progress listeners can update the
            // mission's state first.
            NotificationServer.instance.postNotification("DailyMissionsProgressControllerGrabInfo");
            
            var mission = SingletonMono<DailyMissionController>.instance.currentDailyMission;
            
            if (mission != null && mission.isCompleted)
            {
                playerDidCompleteDailyhMission();
                ShootySkiesAnalyticsController.instance.logEventMissionCompleted(mission.quest, mission.date.ToString("dd/MM/yy"), true);
                return;
            }

            if (continuesAvailable > 0 && objective.allowContinue)
            {
                continuesAvailable -= 1;
                float waitTime = EnvironmentController.floatForKey("game over continue wait time");
                AnimationHelper.playAfterDelay(this, waitTime, () =>
                {
                    float percentil = EnvironmentController.floatForKey("percentageObjectiveToContinue");
                    int goal = objective.goalScore;
                    int score = SingletonMono<ObjectiveController>.instance.objectiveCurrentScore;
                    // Fraction of the objective reached. With a goal of 200, a score of 120 gives
                    // 0.6, which passes a required fraction of 0.5 and offers the continue; 80
                    // gives 0.4 and fails the mission.
                    float percentScore = ((float) score) / ((float) goal);

                    if (percentScore < percentil)
                    {
                        this.playerDidFailDailyMission();
                        ShootySkiesAnalyticsController.instance.logEventMissionCompleted(mission.quest,
                            mission.date.ToString("dd/MM/yy"), false);
                        return;
                    }
                    this.menuController.showDailyMissionContinue();
                    ShootySkiesAnalyticsController.instance.logEventMissionContinueOffered(mission.quest, mission.date.ToString("dd/MM/yy"));
                });
            }
            else
            {
                this.playerDidFailDailyMission();
                ShootySkiesAnalyticsController.instance.logEventMissionCompleted(mission.quest, mission.date.ToString("dd/MM/yy"), false);
                LootDropTableController.instance.resetBossesSeen();
            }

            return;
        }
        
        // Pax mode never offers continues; normal runs use up one, but the tutorial does not.
        if (continuesAvailable > 0 && !ConfigurationController.PaxMode)
        {
            if (!stillInTutorial)
            {
                continuesAvailable -= 1;
            }

            float waitTime = EnvironmentController.floatForKey("game over continue wait time");
            AnimationHelper.playAfterDelay(this, waitTime, () =>
            {
                int minScore = EnvironmentController.intForKey("minimum score for continue");

                // Outside the tutorial, a score below "minimum score for continue" goes straight
                // to game over instead of offering a continue.
                if ((EconomyController.playerScore() < minScore) && !stillInTutorial)
                {
                    this.gameOver();
                }
                else
                {
                    this.menuController.showContinue(stillInTutorial);
                }
            });
        }
        else
        {
            this.gameOver();
        }
    }

    /// <summary>
    /// Unsubscribes from the objective notifications at once, then a second later ends the run
    /// state, closes the mission and shows the success screen. playerDidFailDailyMission follows
    /// the same sequence but ends with the failure screen.
    /// </summary>
    public void playerDidCompleteDailyhMission()
    {
        AnimationHelper.playAfterDelay(this, 1, () =>
        {
            player.endedDailyMission();
            endOfDailyMission();
            SingletonMono<DailyMissionController>.instance.EndCurrentDailyMission();
            missionOver();            
        });
        removeDailyMissionObservers();
    }

    public void playerDidFailDailyMission()
    {
        AnimationHelper.playAfterDelay(this, 1, () =>
        {
            player.endedDailyMission();
            endOfDailyMission();
            SingletonMono<DailyMissionController>.instance.EndCurrentDailyMission();
            missionFailed();                        
        });
        removeDailyMissionObservers();
    }

    /// <summary>
    /// Mission version of the run teardown in playerDidDie: it does not raise the death counter,
    /// and showNewOffers is set to false instead of true.
    /// </summary>
    void endOfDailyMission()
    {
        hidePanelWithName("PauseButtonPanel");

        if (EnvironmentController.boolForKey("showQAPanel"))
        {
            this.hidePanelWithName("DailyMissionDebugButtons");
        }
        EconomyController.save();
        showCountdownOnAway = false;
        playerIsActive = false;
        hasGameRestartedFromDeath = false;

        menuController.showNewOffers = false;
        
        StopAllCoroutines();

        NotificationServer.instance.postNotification("GameOverNotification");
    }

    
    #region Button Commands

    public void shareSuppliedPolaroid(SharePolariod thePolaroid)
    {
        shareControllerInstance.shareThisImage(thePolaroid);
    }
    

    public void showOptionsMenu()
    {
        menuController.showOptions();
    }
    
    public void showDebugStatus()
    {
        this.moveOutAllPanels();
        CommandDispatch.run("debugStatus");
    }

    /// <summary>
    /// Chooses the loading or the direct fit-out path from needsLoading, which run starts set and
    /// the fit-out transitions clear.
    /// </summary>
    public void showFitOutScreen()
    {
        this.showFitOutScreen(needsLoading);
    }

    /// <summary>
    /// Outside play mode there is no notification server or animation to run, so the logo is placed
    /// at the top directly.
    /// </summary>
    public void showLoadingScreen()
    {
        if (!Application.isPlaying)
        {
            logoMover.jumpToTop();
            return;
        }
        NotificationServer.instance.postNotification("LogoShouldAnimateNotification");
        this.logoMoverMoveIn();
    }
    
    /// <summary>
    /// The continue starts paused, so play resumes only when the player unpauses.
    /// </summary>
    public void startContinueFromPause()
    {
        startContinue();
        gameIsPaused = true;
    }

    /// <summary>
    /// Resumes the run after a continue: it restores touch controls, restarts the terrain and
    /// continues the playlist, makes the player unbreakable for 4.5 s and restores the progress
    /// banner unless the boss health banner is showing.
    /// </summary>
    public void startContinue()
    {
        MDebug.Log("startContinue!");
        showPanelWithName("GameTouchControlPanel",0);
        SoundController.playSoundEvent(playerContinueSoundEvent);
        
        NotificationServer.instance.postNotification("PlayerShouldContinueNotification");
        NotificationServer.instance.postNotification("ContinueWillStartNotification");
        this.startGameTerrain();

        PlaylistController theController = (PlaylistController) FindObjectOfType(typeof(PlaylistController));
        theController.continuePlaylist();

        showCountdownOnAway = true;
        playerIsActive = true;
        player.unbreakableForSeconds(4.5f);

        AnimationHelper.playAfterDelay(this, 0.1f, () =>
        {     
            if (progressBarEnabled)
            {
                if (this.interfacePanels.panelIsShowing("BossHealthBanner"))
                {
                    return;
                }
                
                this.showPanelWithName("QuestProgressBanner", 0.35f);                
            }
        });
    }

    /// <summary>
    /// Daily-mission version of startContinue: it also hides the six continue and mission banners
    /// first, and it starts paused unless told otherwise.
    /// </summary>
    public void startContinueDailyMission(bool startFromPause = true)
    {
        gameIsPaused = startFromPause;

        MDebug.Log("startContinue!");
        this.hidePanelWithName("DailyMissionContinueBannerThermometer");
        this.hidePanelWithName("ContinueQuestProgressBanner");
        this.hidePanelWithName("ContinueBannerDailyMissionAd");
        this.hidePanelWithName("ContinueBannerDailyMissionsCoins");
        this.hidePanelWithName("DailyMissionProgressBanner");
        this.hidePanelWithName("DailyMissionsContinueBanner");
        
        showPanelWithName("GameTouchControlPanel",0);
        SoundController.playSoundEvent(playerContinueSoundEvent);
        
        NotificationServer.instance.postNotification("PlayerShouldContinueNotification");
        NotificationServer.instance.postNotification("ContinueWillStartNotification");
        startGameTerrain();

        PlaylistController theController = (PlaylistController) FindObjectOfType(typeof(PlaylistController));
        theController.continuePlaylist();

        showCountdownOnAway = true;
        playerIsActive = true;
        player.unbreakableForSeconds(4.5f);

        AnimationHelper.playAfterDelay(this, 0.1f, () =>
        {     
            if (progressBarEnabled)
            {
                if (this.interfacePanels.panelIsShowing("BossHealthBanner"))
                {
                    return;
                }
                
                this.showPanelWithName("QuestProgressBanner", 0.35f);                
            }
        });
    }

    public void moveOutAllPanels()
    {
        interfacePanels.moveOutAll();
    }

    /// <summary>
    /// Command-script form of moveOutAllPanels, registered as "hidePanels".
    /// </summary>
    private void moveOutAllPanels(Command theCommand)
    {
        interfacePanels.moveOutAll();
    }

    /// <summary>
    /// Script command "hidePanel": argument 1 is the panel name.
    /// </summary>
    void hidePanel(Command theCommand)
    {
        hidePanelWithName(theCommand[1]);
    }

    /// <summary>
    /// Script command "showPanel": argument 1 is the panel name and argument 2 the float passed on
    /// as the time parameter of moveInPanelWithName.
    /// </summary>
    void showPanel(Command theCommand)
    {
        showPanelWithName(theCommand[1], theCommand.floatForArg(2));
    }

    /// <summary>
    /// Sets the banner slot first when the panel has a BannerSlot component; a panel without one is
    /// still shown and the slot is only logged.
    /// </summary>
    public void showPanelWithName(string name, float time, float slot)
    {
        PanelMover mover = this.interfacePanels.panelWithName(name);
        var bannerSlot = mover.GetComponent<BannerSlot>();
        if (bannerSlot != null)
        {
            bannerSlot.setBannerSlot(slot);    
        }
        else
        {
            MDebug.Log("GameController.showPanelWithName() called with slot argument but " + name + " has no banner slot");
        }
        

        showPanelWithName(name, time);
    }
    
    public void showPanelWithName(string name, float time = 0)
    {
        interfacePanels.moveInPanelWithName(name, time);
    }

    public void hidePanelWithName(string name)
    {
        interfacePanels.moveOutPanelWithName(name);
    }

    /// <summary>
    /// Ends a character trial by restoring the saved pre-trial selection and marking the trial key
    /// as "none". currentCharacterKey is not touched here; the next showFitOutScreen reads the
    /// restored selection.
    /// </summary>
    public void resetTryCharacter()
    {
        string previousCharacter = EconomyController.playerStringForKey("previousToTryCharacter",null);
        EconomyController.setPlayerStringForKey("character selected", previousCharacter);
        EconomyController.setPlayerStringForKey("currentTryCharacterKey", "none");
    }

    /// <summary>
    /// Starts a character trial: the current selection is remembered, the trial character is
    /// selected and a countdown of 3 is set, which decrementTryCharacter uses up.
    /// </summary>
    public void tryCharacter(string characterID)
    {
        // remember the characater that was previously selected
        EconomyController.setPlayerStringForKey(
            "previousToTryCharacter", EconomyController.playerStringForKey("character selected",null));
        
        // remember the test character that was last selected
        // XP sink runs while the test character it enabled, after the number of levels enabled test character is reset to previous
        EconomyController.setPlayerStringForKey("currentTryCharacterKey", characterID);
        EconomyController.setPlayerStringForKey("character selected", characterID);
        
        // set the number of levels through which the player can use the special character
        EconomyController.setPlayerIntForKey("tryCharacterCountdown", 3);

        currentCharacterKey = characterID;
    }

    /// <summary>
    /// Called on each ClearGame and showFitOutScreen. If no trial is running it does nothing; if
    /// the player has switched away from the trial character, the trial is dropped. Otherwise the
    /// countdown goes down and the trial ends once it drops below 0, so a countdown of 3 gives 2,
    /// 1, 0 and then resets on the fourth call.
    /// </summary>
    void decrementTryCharacter()
    {
        string currentTestCharacter = EconomyController.playerStringForKey("currentTryCharacterKey", null);
        // An absent, empty or "none" trial key, in any letter case, means no trial is running.
        if (currentTestCharacter == null || currentTestCharacter.Length == 0 || currentTestCharacter.ToLower() == "none")
        {
            return;
        }
        
        if (currentTestCharacter != currentCharacterKey)
        {
            EconomyController.setPlayerStringForKey("currentTryCharacterKey", "none");
            return;
        }

        int currentCount = EconomyController.playerIntForKey("tryCharacterCountdown", 0);
        currentCount--;
        EconomyController.setPlayerIntForKey("tryCharacterCountdown", currentCount);

        if (currentCount < 0)
        {
            resetTryCharacter();
        }
    }

    /// <summary>
    /// Replays the current daily mission, or the last one if none is active. It clears the game,
    /// then a second later sets the mission up and posts FirstPlayerInputNotification to start a
    /// run through firstPlayerInputNotification, and 0.1 s after that configures and starts the
    /// mission.
    /// </summary>
    public void replayMission()
    {
        var mission = SingletonMono<DailyMissionController>.instance.currentDailyMission;
        if (mission == null)
        {
            mission = SingletonMono<DailyMissionController>.instance.lastDailyMission;
        }
        
        if (mission == null)
        {
            return;
        }
        
        PlayerController.suppressHeadReset = true;
        ClearGame();
        showPanelWithName("GameTouchControlPanel", 0f);

        AnimationHelper.playAfterDelay(this, 1, () =>
        {
            mission.setupMission();
            NotificationServer.instance.postNotification("FirstPlayerInputNotification");
            // This delay is scheduled on the EconomyController instance rather than on this
            // component.
            AnimationHelper.playAfterDelay(EconomyController.instance, 0.1f, () =>
            {
                setupPlayerForDailyMission();
                startDailyMission(mission);
            });
        });
    }

    /// <summary>
    /// Resets for a new game without entering fit-out: it ends any mission, resets the round wallet
    /// and saves, advances the character trial, restores the base speed and hides all panels, then
    /// posts the clear notification at 0.4 s and the restart at 0.8 s.
    /// </summary>
    public void ClearGame()
    {
        MDebug.LogLtBlue("GameController.ClearGame()");
        
        SingletonMono<DailyMissionController>.instance.EndCurrentDailyMission();
        EconomyController.resetRoundWallet();
        EconomyController.save();
        gotGoodScore = false;
        decrementTryCharacter();
        ignoreFirstInput = false;
        gameIsPaused = false;
        gamePlaySpeed = normalSpeed;
        this.moveOutAllPanels();

        AnimationHelper.playAfterDelay(this, 0.4f, delegate()
        {
            NotificationServer.instance.postNotification("GameShouldClearNotification");            
        });

        AnimationHelper.playAfterDelay(this, 0.8f, delegate()
        {
            NotificationServer.instance.postNotification("GameShouldRestartNotification");            
        });
    }

    /// <summary>
    /// Returns to the fit-out (pre-run) screen. It performs the same resets as ClearGame, reloads
    /// and resolves the selected character, restores continues and speed and hides prizes. With
    /// showLoading it goes through the animated loading sequence (panels out at 0.1 s, clear at 0.4
    /// s, fit-out and restart at 0.8 s); otherwise it sets up fit-out at once.
    /// </summary>
    public void showFitOutScreen(bool showLoading)
    {
        NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
        
        SingletonMono<DailyMissionController>.instance.EndCurrentDailyMission();
        EconomyController.resetRoundWallet();
        EconomyController.save();
        gotGoodScore = false;
        decrementTryCharacter();
        ignoreFirstInput = false;
        gameIsPaused = false;
        currentCharacterKey = EconomyController.playerStringForKey("character selected", null);
        checkForValidCharacterID();

        MDebug.LogPink("checkRandomCharacters: currentCharacterKey = " + currentCharacterKey);
        checkRandomCharacters();

        // Only a non-empty resolved key is stored as the last loaded head.
        if (!string.IsNullOrEmpty(currentCharacterKey))
        {
            EconomyController.setPlayerStringForKey("last loaded head key", currentCharacterKey);
        }
        
        MDebug.LogPink("Have checkRandomCharacters: currentCharacterKey = " + currentCharacterKey);
        
        if (debugBoot)
        {
            MDebug.LogBlue("[GAMECONTROL] setting head: " + currentCharacterKey);
        }
        continuesAvailable = 1;
        prizes.hidePrizes();
        // The golden ticket machine is optional; its prizes are hidden only if one exists.
        if (PrizeController.goldenTicketMachine)
        {
            PrizeController.goldenTicketMachine.hidePrizes();
        }
        gamePlaySpeed = normalSpeed;
        elapsedGameTime = 0.0f;

        if (showLoading)
        {
            this.moveOutAllPanels();
            this.showLoadingScreen();
            // The head is updated during the loading animation, before fit-out is revealed at 0.8
            // s.
            NotificationServer.instance.postNotification("GameShouldLoadNotification");
            NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");

            AnimationHelper.playAfterDelay(this, 0.1f, delegate()
            {
                this.moveOutAllPanels();
            });

            AnimationHelper.playAfterDelay(this, 0.4f, delegate()
            {
                NotificationServer.instance.postNotification("GameShouldClearNotification");            
            });

            AnimationHelper.playAfterDelay(this, 0.8f, () =>
            {
                NotificationServer.instance.postNotification("TerrainLightsNeedUpdateNotification");
                logoMoverMoveToTop();
                menuController.runFitOut();
                NotificationServer.instance.postNotification("GameShouldRestartNotification");
                needsLoading = false;
                NotificationServer.instance.postNotification("ShowFitoutDidCompleteNotification");
            });
        }
        else
        {
            this.moveOutAllPanels();
            NotificationServer.instance.postNotification("TerrainLightsNeedUpdateNotification");
            NotificationServer.instance.postNotification("LogoShouldNotAnimateNotification");
            NotificationServer.instance.postNotification("CharacterHeadShouldUpdate");
            menuController.runFitOut();
            logoMover.moveInAtTop();
            needsLoading = false;
            NotificationServer.instance.postNotification("ShowFitoutDidCompleteNotification");
        }
        // Runs on both paths, immediately, even while the loading path's delayed steps are still
        // pending.
        this.movePlayerToFitoutPosition();
        player.swapper.startAnimation();
        
        
    }

    void hideFitOutScreen()
    {
        hidePanelWithName("FitoutMiddleButtons");
        hidePanelWithName("FitoutBottomButtons");
        hidePanelWithName("FingerAnimation");
        hidePanelWithName("DevBuildPanel");
        hidePanelWithName("FitoutTopButtons");
    }
    
    #endregion

    #region Terrain Machine

    /// <summary>
    /// Reverses the terrain for fit-out, swaps the terrain loop sounds for the fit-out loop and
    /// asks the player to move to its fit-out spot.
    /// </summary>
    void movePlayerToFitoutPosition()
    {
        if (terrain == null)
        {
            terrain = (TerrainMachine) FindObjectOfType(typeof(TerrainMachine));
        }
        terrain.setMovementDirection(false);
        terrain.stopLoopSounds();
        this.startFitoutLoopSound();

        NotificationServer.instance.postNotification("PlayerShouldMoveToFitoutPosition");
    }

    /// <summary>
    /// Non-null only while the fit-out loop is playing; startFitoutLoopSound returns early while it
    /// is set, so the loop is never started twice.
    /// </summary>
    AudioSourceController loopController;
    public void startFitoutLoopSound()
    {
        if (loopController != null)
        {
            return;
        }
        loopController = SoundController.instance.playFitoutLoop();
        // Lowers the mixer's "CharactersVolume" to -40 dB during fit-out; stopFitoutLoopSound sets
        // it back to 0 dB.
        SoundController.instance.library.charGroup.audioMixer.SetFloat("CharactersVolume", -40.0f);
    }

    public void stopFitoutLoopSound()
    {
        if (loopController != null)
        {
            loopController.stopSource();
        }
        loopController = null;
        SoundController.instance.library.charGroup.audioMixer.SetFloat("CharactersVolume", 0.0f);
    }

    TerrainMachine terrain;
    /// <summary>
    /// Sets the terrain moving forward for play and swaps the fit-out loop for the terrain loop
    /// sounds. Like the other terrain helpers, it finds the TerrainMachine lazily.
    /// </summary>
    public void startGameTerrain()
    {
        if (terrain == null)
        {
            terrain = (TerrainMachine) FindObjectOfType(typeof(TerrainMachine));
        }
        terrain.setMovementDirection(true);
        this.stopFitoutLoopSound();
        terrain.startLoopSounds();
    }
    
    public string currentTerrainTag()
    {
        if (terrain == null)
        {
            terrain = (TerrainMachine) FindObjectOfType(typeof(TerrainMachine));
        }
        return terrain.currentTerrainTag;
    }
    
    #endregion

    #region Enemy Propagation
    
    /// <summary>
    /// Lists the enemy container's children that have an EnemyController, are not killed and are
    /// active themselves. Children without the component are skipped.
    /// </summary>
    public List<Transform> currentlyActiveEnemies()
    {
        List<Transform> returnList = new List<Transform>();

        for (int i = 0; i < enemyContainer.childCount; i++)
        {
            EnemyController eComponent = enemyContainer.GetChild(i).gameObject.GetComponent(typeof(EnemyController)) as EnemyController;

            if (eComponent != null)
            {
                if (eComponent.killed)
                {
                    continue;
                }
                
                if (enemyContainer.GetChild(i).gameObject.activeSelf)
                {
                    returnList.Add(enemyContainer.GetChild(i));
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Like currentlyActiveEnemies, but it filters with canBeTargeted instead of the active flag
    /// and returns the controllers.
    /// </summary>
    public List<EnemyController> currentlyTargetableEnemyControllers()
    {
        List<EnemyController> returnList = new List<EnemyController>();

        for (int i = 0; i < enemyContainer.childCount; i++)
        {
            EnemyController eComponent = enemyContainer.GetChild(i).gameObject.GetComponent(typeof(EnemyController)) as EnemyController;

            if (eComponent != null)
            {
                if (eComponent.killed)
                {
                    continue;
                }
                
                if (eComponent.canBeTargeted())
                {
                    returnList.Add(eComponent);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Picks a uniformly random targetable enemy; the integer form of Random.Range keeps the index
    /// below Count. Returns null when none can be targeted.
    /// </summary>
    public Transform randomEnemyTarget()
    {
        List<EnemyController> enemies = currentlyTargetableEnemyControllers();
        if (enemies.Count == 0 || enemies == null)
        {
            return null;
        }

        int randomIndex = Random.Range(0, enemies.Count);

        EnemyController chosenEnemy = enemies[randomIndex];
        if (chosenEnemy == null)
        {
            return null;
        }
        
        GameObject randomEnemyObject = chosenEnemy.gameObject;
        if (randomEnemyObject == null)
        {
            return null;
        }
        return randomEnemyObject.transform;
    }

    #endregion

    #region Camera Handling

    /// <summary>
    /// A position counts as on screen when its viewport x and y both lie within 0 to 1 inclusive;
    /// the depth value is not checked.
    /// </summary>
    public static bool isOnScreen(Vector3 worldPosition)
    {
        var viewportPos = GameController.instance.mainCamera.WorldToViewportPoint(worldPosition);

        if (viewportPos.x < 0f)
        {
            return false;
        }
        if (viewportPos.x > 1f)
        {
            return false;
        }
        if (viewportPos.y < 0f)
        {
            return false;
        }
        if (viewportPos.y > 1f)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Shorthand for the lower-bound test only: no upper, left or right checks.
    /// </summary>
    public static bool positionIsOutsideCullingBounds(Vector3 position)
    {
        return positionIsOutsideCullingBounds(position, false, false);
    }

    public static bool positionIsInViewFrustrum(Vector3 position)
    {
        Vector2 position2D = (Vector2) GameController.instance.mainCamera.WorldToViewportPoint(position);

        if (position2D.x < 0)
        {
            return false;
        }

        if (position2D.y < 0)
        {
            return false;
        }

        if (position2D.x > 1)
        {
            return false;
        }

        if (position2D.y > 1)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Like positionIsInViewFrustrum, but with the bottom limit raised from 0 to canShootBackstop.
    /// </summary>
    public static bool positionIsInFiringRange(Vector3 position)
    {
        Vector2 position2D = (Vector2) GameController.instance.mainCamera.WorldToViewportPoint(position);

        if (position2D.x < 0)
        {
            return false;
        }

        if (position2D.y < GameController.instance.canShootBackstop)
        {
            return false;
        }

        if (position2D.x > 1)
        {
            return false;
        }

        if (position2D.y > 1)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Each edge is tested only when its flag is set: z against the lower and upper cull
    /// transforms, x against the left and right ones. It returns true as soon as one tested edge is
    /// crossed.
    /// </summary>
    public static bool positionIsOutsideCullingBounds(Vector3 position, bool checkUpper, bool checkLeft, bool checkRight, bool checkLower)
    {

        if (checkLower)
        {
            if (position.z < GameController.instance.lowerCullingTransform.position.z)
            {
                return true;
            }
        }

        if (checkUpper)
        {
            if (position.z > GameController.instance.upperCullingTransform.position.z)
            {
                return true;
            }
        }

        if (checkRight)
        {
            if (position.x > GameController.instance.rightCullingTransform.position.x)
            {
                return true;
            }
        }

        if (checkLeft)
        {
            if (position.x < GameController.instance.leftCullingTransform.position.x)
            {
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// The lower z bound is always tested here; the upper bound is tested only with
    /// checkUpperBounds and both sides only with checkLeftAndRight. The sides use the positions set
    /// by setCullPositions.
    /// </summary>
    public static bool positionIsOutsideCullingBounds(Vector3 position, bool checkUpperBounds, bool checkLeftAndRight)
    {
        if (position.z < GameController.instance.lowerCullingTransform.position.z)
        {
            return true;
        }

        if (checkUpperBounds)
        {
            if (position.z > GameController.instance.upperCullingTransform.position.z)
            {
                return true;
            }            
        }

        if (!checkLeftAndRight)
        {
            return false;
        }

        if (position.x > GameController.instance.rightCullingTransform.position.x)
        {
            return true;
        }

        if (position.x < GameController.instance.leftCullingTransform.position.x)
        {
            return true;
        }

        return false;
    }
    
    #endregion
    
    #region Parameter Preference Changes

    /// <summary>
    /// Registered as the pro-mode preference observer and also called directly during post-boot;
    /// switches the play-speed multiplier between proModeTimeScale and 1.
    /// </summary>
    void proModeDidChange()
    {
        currentProModeTimeScale = EconomyController.proModeActive() ? proModeTimeScale : 1.0f;
    }

    void goldModeDidChange()
    {
        goldMode = PlayerPrefs.GetInt("GoldModeEnabled", 0) == 1;
    }

    #endregion
    
    #region Graphics configuration

    void deactivateShadows()
    {
        var renderers = FindObjectsOfType<MeshRenderer>();

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderers[i].receiveShadows = false;
        }
    }
    
    /// <summary>
    /// Sets each configured camera's field of view from the UI rect's width-to-height ratio.
    /// InverseLerp clamps to 0–1, so with aspects 1.5–2.0 and FOVs 20–30, a ratio of 1.75 gives 25,
    /// and any ratio below 1.5 gives 20.
    /// </summary>
    public void adjustAllCameras()
    {
        // reminders about default values for min/max values - 
        // old - 1.777778, 2.068966, min fov = 16, max = 16.5,
        // ipad - 1.33~, 1.333333, min fov = 29.3, max =31.9
        
        var aspect = gameUIRect.rect.width / gameUIRect.rect.height;
        var cameras = FindObjectsOfType<Camera>();

        for (var i = 0; i < cameras.Length; i++)
        {
            // Keys are built from the camera GameObject's name; a camera without a "camera min
            // aspect" entry is left unchanged.
            if (EnvironmentController.stringForKey("camera min aspect " + cameras[i].name) == null)
            {
                continue;
            }

            var minAspect = EnvironmentController.floatForKey("camera min aspect " + cameras[i].name);
            var maxAspect = EnvironmentController.floatForKey("camera max aspect " + cameras[i].name);
            
            var minFOV = EnvironmentController.floatForKey("camera min fov " + cameras[i].name);
            var maxFOV = EnvironmentController.floatForKey("camera max fov " + cameras[i].name);
            
            var interpolant = Mathf.InverseLerp(minAspect, maxAspect, aspect);
            var fov = Mathf.Lerp(minFOV, maxFOV, interpolant);
            
            cameras[i].fieldOfView = fov;
        }
    }

    #endregion

    /// <summary>
    /// Runs a named command script through CommandDispatch.
    /// </summary>
    public void hookScript(string scriptName)
    {
        MDebug.Log("HOOK SCRIPT!!! " + scriptName);
        CommandDispatch.run(scriptName);
    }

    /// <summary>
    /// Script commands provided by this controller. They have to be registered after the clear in
    /// bootstrap and before the "bootstrap" script runs, which postBoot ensures.
    /// </summary>
    void registerGameControlCommands()
    {
        CommandDispatch.dispatcher.registerFunction("hidePanel", hidePanel);
        CommandDispatch.dispatcher.registerFunction("hidePanels", moveOutAllPanels);
        CommandDispatch.dispatcher.registerFunction("showPanel", showPanel);
            
        CommandDispatch.dispatcher.registerFunction("wait", delayCommands);

        CommandDispatch.dispatcher.registerFunction("enableProgressBar", enableProgressBar);
        CommandDispatch.dispatcher.registerFunction("disableProgressBar", disableProgressBar);
    }

    /// <summary>
    /// Script commands that gate the progress banner; the delayed banner callbacks read the flag
    /// when they fire, not when they were scheduled.
    /// </summary>
    private void enableProgressBar(Command theCommand)
    {
        progressBarEnabled = true;
    }

    private void disableProgressBar(Command theCommand)
    {
        progressBarEnabled = false;
    }

    public void clearAdCache()
    {
        this.menuController.hideAdCacheConfirmation();
    }

    bool useRemoteSettingsRewardAmount;
    
    /// <summary>
    /// Parameterless entry point: the flag makes videoAdDidComplete replace the reported amount
    /// with the ad controller's configured videoRewardAmount.
    /// </summary>
    public void showVideoAd()
    {
        useRemoteSettingsRewardAmount = true;
        this.showVideoAd(videoAdDidComplete);
    }

    /// <summary>
    /// Shows the dark ad backdrop, plus the pregame load screen while autoplay is active, then asks
    /// the ad controller for a rewarded video; completion receives the coin amount.
    /// </summary>
    public void showVideoAd(System.Action<int> completion)
    {
        MDebug.Log("trying to show ad...");
        NotificationServer.instance.postNotification("VideoAdWillShowNotification");
        menuController.showPanelWithName("darkDropAds", 0.0f);

        if (EnvironmentController.boolForKey("autoplay is active"))
        {
            menuController.showPanelWithName("PregameLoadScreen", 0.0f);
        }

        AdNetworkController.instance.showVideoAd(completion, "DefaultRewardedVideo");
    }

    public FreeGiftDisplay freeGiftDisplay;
    /// <summary>
    /// Completion handler for rewarded videos. It removes the ad overlays, applies the configured
    /// amount when requested and, for a positive reward, applies the bonuses, updates segments,
    /// plays the coin display, posts a localized earned message and shows offers. For zero or less
    /// it only shows offers and posts a null message.
    /// </summary>
    public void videoAdDidComplete(int currencyEarned)
    {
        menuController.hidePanelWithName("darkDropAds");
        
        if (EnvironmentController.boolForKey("autoplay is active"))
        {
            menuController.hidePanelWithName("PregameLoadScreen");
        }
        
        MDebug.Log("DID SHOW AD, AND IT WAS GOOD? " + currencyEarned);

        if (this.useRemoteSettingsRewardAmount)
        {
            currencyEarned = AdNetworkController.instance.videoRewardAmount;
            // Reset after use, so a later ad shown through the overload that takes a completion
            // keeps its own amount.
            this.useRemoteSettingsRewardAmount = false;
        }
        
        NotificationServer.instance.postNotification("VideoAdWasCompletedNotification");

        if (currencyEarned > 0)
        {
            // A reward of exactly 76 is doubled to 152 before any ability bonus.
            if (currencyEarned == 76)
            {
                currencyEarned *= 2;
            }

            if (SingletonMono<VerticalProgressionController>.instance && SingletonMono<VerticalProgressionController>.instance.isAbilityActive(AbilityType.MediaSavvy))
            {
                float amount = SingletonMono<VerticalProgressionController>.instance.stackedMagnitudeForActiveAbility(AbilityType.MediaSavvy);

                // The MediaSavvy magnitude is a percentage and the cast truncates: 100 coins at
                // 25% give 125, and 99 at 15% give 113 (from 113.85).
                currencyEarned = (int) (currencyEarned * (1.0f + amount / 100));
            }
            
            SegmentController.setPlayerInSegment(PlayerSegment.earnCoinsAdWatcher);
            SegmentController.watchedEarnCoinsAd();
            
            MDebug.LogPink("ECONOMY_02:ADS:EARN_COINS " + EconomyController.playerWallet());
            EconomyController.incrementAdsPerSession();
            
            string message = LocalizationController.stringForKey("EARNED_CURRENCY");
            // The localized string's "<1>" placeholder receives the coin count.
            message = message.Replace("<1>", currencyEarned.ToString());
            
            freeGiftDisplay.show(false);
            freeGiftDisplay.onlyExplodeCoinsForAdReward(currencyEarned);
            // Set to the current wallet plus this reward.
            EconomyController.instance.soonToBeGiftWalletAmount = EconomyController.playerWallet() + currencyEarned;

            NotificationServer.instance.postNotification("ShowEarnedCoinsNotification", message);

            menuController.showOffersFromEarnCoins();
            
            
            return;
        }

        
        menuController.showOffersFromEarnCoins();
        NotificationServer.instance.postNotification("ShowEarnedCoinsNotification", null);
    }


    /// <summary>
    /// Shows the earned-coins message for a quest gift and sets the expected wallet total, then
    /// opens the quest-gift offers through a delayed Invoke by method name 3 s later.
    /// </summary>
    public void questGiftHasEarntCoins(int currencyEarned)
    {
        MDebug.LogGreen("QUEST GIFT HAS GIVEN " + currencyEarned + " COINS");
        
        string message = LocalizationController.stringForKey("EARNED_CURRENCY");
            message = message.Replace("<1>", currencyEarned.ToString());
            
        NotificationServer.instance.postNotification("ShowEarnedCoinsNotification", message);
        
            
        EconomyController.instance.soonToBeGiftWalletAmount = EconomyController.playerWallet() + currencyEarned;
            
        menuController.Invoke("showOffersFromQuestGift", 3.0f);
    }

    public void questGiftHasUnlockedBoost(string boostToUnlock)
    {
        MDebug.LogGreen("IF I WAS BETTER YOU'D HAVE A BOOST NOW");
        
        NotificationServer.instance.postNotification("BoostShouldUnlockNotification", boostToUnlock);
    }


    public void showGameOverWithOffers()
    {
        menuController.showGameOverWithOffers();
    }
    
    /// <summary>
    /// Script command "wait": argument 1 is the delay in seconds. Delays under 0.001 are ignored.
    /// Otherwise queue processing is stopped, and after the delay it is restarted and the queued
    /// commands are processed.
    /// </summary>
    void delayCommands(Command theCommand)
    {
        float delayTime = theCommand.floatForArg(1);

        if (delayTime < 0.001)
        {
            return;
        }
        
        CommandDispatch.dispatcher.stopProcessing();

        AnimationHelper.playAfterDelay(this, delayTime, () =>
        {
            CommandDispatch.dispatcher.startProcessing();
            CommandDispatch.dispatcher.processCommandQueue();
        });
    }

    
    /// <summary>
    /// Returns every child of the enemy container to the object pool. The children are collected
    /// into a list first, so the loop never depends on what returning them does to the hierarchy.
    /// Before finishStarting has found the container it does nothing.
    /// </summary>
    void gameShouldClearNotification(object note)
    {
        List<GameObject> objectCache = new List<GameObject>();
        if (enemyContainer == null)
        {
            return;
        }
        for (int i = 0; i < enemyContainer.childCount; i++)
        {
            objectCache.Add(enemyContainer.GetChild(i).gameObject);
        }

        ObjectFactory.instance.returnPooledObjects(objectCache);
    }

    /// <summary>
    /// Opens the get-more-coins panel immediately when a purchase lacks coins.
    /// </summary>
    public void notEnoughCoinsNotification(object note)
    {
        interfacePanels.moveInPanelWithName("GetMoreCoinsPanel", 0);
    }


    /// <summary>
    /// Adds 10000 coins and unlocks everything.
    /// </summary>
    public void unlockAllButtonWasPressed()
    {
        EconomyController.incrementWallet(10000);
        EconomyController.unlockEverything();
    }

    /// <summary>
    /// Replaces an ID that the character selector rejects with "goodguy_random", both in memory and
    /// in the saved selection, so the random resolution step runs next.
    /// </summary>
    void checkForValidCharacterID()
    {
        CharacterSelectionController selector = (CharacterSelectionController) FindObjectOfType(typeof(CharacterSelectionController));
        if (selector.idIsValid(currentCharacterKey))
        {
            return;
        }

        MDebug.LogGreen("character ID is not valid, choosing random");
        EconomyController.setPlayerStringForKey("character selected", "goodguy_random");
        currentCharacterKey = "goodguy_random";
    }

    /// <summary>
    /// Resolves only the in-memory key; the saved selection keeps the placeholder, so each load or
    /// fit-out rolls a new random character.
    /// </summary>
    void checkRandomCharacters()
    {
        if (currentCharacterKey == "goodguy_random")
        {
            currentCharacterKey = specials.randomCharacterID();
        }

        if (currentCharacterKey == "goodguy_random_gold")
        {
            currentCharacterKey = specials.randomGoldCharacterID();
        }
    }

    /// <summary>
    /// Started and stopped by name, since StopCoroutine with a string only stops coroutines that
    /// were started with that string.
    /// </summary>
    public void startAdTimer()
    {
        StartCoroutine("timeOutTheAd");
    }

    public void stopAdTimer()
    {
        StopCoroutine("timeOutTheAd");
    }

    /// <summary>
    /// Counts frame time up to "adTimeOutSeconds" and then forces the ad to complete. With an 8 s
    /// timeout, completion is forced on the first frame at which at least 8 s have passed, unless
    /// stopAdTimer or StopAllCoroutines stops it first.
    /// </summary>
    IEnumerator timeOutTheAd()
    {
        float timeOut = EnvironmentController.floatForKey("adTimeOutSeconds");

        float timer = 0;
        
        MDebug.LogCarnation("Sam: hello the ad timeout should be " + timeOut);
        
        while (timer < timeOut)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        
        AdNetworkController.instance.forceCompletion();
    }
}
