/*
 * Moves the player craft from touch, controller or keyboard input, and charges a missile volley
 * while the finger is lifted. initializeMover must run first: it finds the home transforms,
 * subscribes to game notifications and reads the control-style preference. Those notifications
 * move the player between the fitout pose and the gameplay home, and ignoreInput blocks input
 * while the player is at the fitout. moveToPosition sets destinationPosition, and updateWhileAlive
 * moves toward it each frame. updateWhileAlive also builds fingerUptime, which shootFingerUpGun
 * turns into a missile count. filterPlayerPosition keeps every computed position inside the
 * TouchEventCollector's viewport bounds.
 */
using System;
using UnityEngine;
using InControl;

public class MovementTouchControl : Movement
{
    public bool relativeControlMode;
    public float zSpeed = 1f;
    public float fingerOffsetAdjust = 1.5f;
    public float fingerOffsetBase = 0.5f;
    public float stickSensitivity = 1f;
    public Vector3 relativeModeOffset = Vector3.zero;
    /// <summary>
    /// Target the player moves toward. moveToPosition, the notification handlers and the PC input
    /// branch write it; updateWhileAlive reads it.
    /// </summary>
    private Vector3 destinationPosition;
    public Transform playerHome;
    public Transform fitoutHome;
    public Transform bonusHome;
    public Transform playerGeometryMount;
    public Transform fitoutHomeExit;
    public Vector3 fitoutRotation;
    public float distanceFromHomeCutoff = 6f;
    public bool fingerDown;
    public AnimationCurve stickPowerCurve;
    public float keyboardAcceleration;
    public float keyboardMaxSpeed;

    /// <summary>
    /// Keyboard velocity carried between frames so keyboard motion ramps up and down instead of
    /// jumping.
    /// </summary>
    private Vector2 keyboardCurrVelocity;

    /// <summary>
    /// Blend weight for PC stick and keyboard input: 0 moves across the playfield plane, 1 moves
    /// relative to the camera view.
    /// </summary>
    [Range(0f, 1f)]
    public float screenVsPlayfieldMotion;

    public float minimumUptimeToShoot = 2f;
    public float uptimePerMissile = 0.5f;
    public float missileFastChargeMultiplier = 2.0f;
    /// <summary>
    /// Seconds of charge built while the finger is lifted; fast-charge modifiers can make it grow
    /// faster than real time.
    /// </summary>
    public float fingerUptime = 0f;
    public SaturnMissiles fingerUpGun;
    public Vector3 instantaneousVelocity = Vector3.zero;
    public bool ignoreInput = false;
    public bool playerIsUnbreakable = false;

    public AnimationCurve cameraShakeOnFingerUp;

    bool playerIsAtFitout = false;

    SpecialCharacterController specials;

    PlayerController thePlayer;
    /// <summary>
    /// Set by touchDown and cleared by the next relative-mode moveToPosition, so the offset is
    /// captured once per press.
    /// </summary>
    bool calculateRelativeOffset;
    /// <summary>
    /// Scratch vector reused each frame; every path that uses it sets all three axes before use.
    /// </summary>
    Vector3 pos = Vector3.zero;

    public override void initializeMover()
    {
        // Each home transform can be set in the inspector; tag lookup runs only for the ones left
        // empty.
        if (playerHome == null)
        {
            playerHome = GameObject.FindGameObjectWithTag("playerHome").transform;
        }
        if (fitoutHome == null)
        {
            fitoutHome = GameObject.FindGameObjectWithTag("fitoutHome").transform;
        }
        if (bonusHome == null)
        {
            bonusHome = GameObject.FindGameObjectWithTag("bonusHome").transform;
        }
        if (fitoutHomeExit == null)
        {
            fitoutHomeExit = GameObject.FindGameObjectWithTag("fitoutExit").transform;
        }

        MDebug.LogPink("initializeMover CAN UPDATE FALSE!!!!!!");
        canUpdate = false;

        NotificationServer.instance.addObserver(this.gameObject, "GameShouldClearNotification", gameClearNotification);
        NotificationServer.instance.addObserver(this.gameObject, "FirstPlayerInputNotification", firstPlayerInputNotification);
        NotificationServer.instance.addObserver(this.gameObject, "BonusRoundWillStartNotification", bonusRoundStart);
        NotificationServer.instance.addObserver(this.gameObject, "ContinueWillStartNotification", continueShouldStart);
        NotificationServer.instance.addObserver(this.gameObject, "TutorialWillStartNotification", tutorialRoundStart);
        NotificationServer.instance.addObserver(this.gameObject, "ControlStylePreferencesDidChangeNotification", controlPrefsDidChange);
        NotificationServer.instance.addObserver(this.gameObject, "PlayerShouldMoveToFitoutPosition", movePlayerToFitout);
        // Pausing releases a held touch and stops the charge particles and sounds, so charging
        // does not go on while paused.
        NotificationServer.instance.addObserver(this.gameObject, "PauseGameNotification", obj => {
            if (thePlayer == null)                thePlayer = GetComponent<PlayerController>();
            if (fingerDown)            thePlayer.touchUp();
            thePlayer.touchUpParticlesMax.Stop(true);
            thePlayer.touchUpParticlesBuild.Stop(true);
            stopSounds();
        }); 
        // Unpausing presses again only if the finger is still down, so state matches the finger
        // that is actually held.
        NotificationServer.instance.addObserver(this.gameObject, "UnpauseGameNotification", obj => {
            if (!fingerDown)            return;            
            if (thePlayer == null)                thePlayer = GetComponent<PlayerController>();
            thePlayer.touchDown();
        });
        NotificationServer.instance.addObserver(this.gameObject,"CameraPositionWasChanged", () => {
            if (touchCollector == null) {
                touchCollector = FindObjectOfType<TouchEventCollector>();
            }
            // Casts through the bottom-centre of the viewport onto the player input layer; the hit
            // distance feeds playerPosToScreenPoint.
            if (Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0f, 0f)), out var theHit, touchCollector.raycastDistance, touchCollector.playerInputMask)) {
                playfieldCamDistAtViewportBottom = theHit.distance;
            }
        });
        // Reads the preference once at start; later changes come through the
        // ControlStylePreferencesDidChangeNotification observer.
        controlPrefsDidChange();
    }

    void controlPrefsDidChange()
    {
        // Defaults to 1, so with no saved preference the player gets direct control
        // (relativeControlMode false).
        int directControl = PlayerPrefs.GetInt("DirectControl", 1);
        if (directControl == 1)
            relativeControlMode = false;
        else
            relativeControlMode = true;
    }

    public void continueShouldStart(object note)
    {
        // Unlike the tutorial and daily mission entries, this does not set playerIsAtFitout, so
        // the player only moves if it is already at the fitout.
        destinationPosition = bonusHome.position;
        movePlayerToGamePlay();
    }

    public void bonusRoundStart(object note)
    {
        destinationPosition = bonusHome.position;
        movePlayerToGamePlay();
    }
    
    public void tutorialRoundStart(object note)
    {
        destinationPosition = bonusHome.position;
        // Forces the guard in movePlayerToGamePlay to pass even if the player was not moved to the
        // fitout first.
        playerIsAtFitout = true;
        movePlayerToGamePlay();
    }

    public void movePlayerToGamePlay()
    {
        // Runs only once per fitout visit; the flag is cleared immediately so repeated
        // notifications do nothing.
        if (playerIsAtFitout == false)        return;

        playerIsAtFitout = false;

        // Stops any fitout exit lerp or charge-sound delay still running before snapping to
        // playerHome.
        StopAllCoroutines();

        ignoreInput = false;

        transform.position = playerHome.position;
        transform.rotation = playerHome.rotation;
        playerGeometryMount.localEulerAngles = Vector3.zero;

        if (thePlayer == null)
        {
            thePlayer = GetComponent<PlayerController>();
        }
        // Presses the player once, then releases it unless a finger is really down, so player
        // state matches the finger.
        thePlayer.touchDown();
        if (fingerDown)
        {
        }
        else
        {
            thePlayer.touchUp();
            // Eases from playerHome toward destinationPosition over 0.25 s; each step lerps from
            // the current position, so movement slows as it nears the target.
            AnimationHelper.lerpMe(this, 0.25f, lerpValue =>
            {
                transform.position = Vector3.Lerp(transform.position, destinationPosition, lerpValue);
            }, () =>
            {
            }, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.easeIn);
        }

        // Uses the default SendMessage option, so Unity reports an error if no component on this
        // object handles it, unlike the fitout message below.
        SendMessage("playerWillMoveToGameplayPosition");
    }

    public void dailyMissionStart()
    {
        destinationPosition = bonusHome.position;
        playerIsAtFitout = true;
        movePlayerToGamePlay();
    }

    public void gameClearNotification(object note)
    {
        MDebug.LogPink("gameClearNotification CAN UPDATE FALSE!!!!!!");
        canUpdate = false;
        stopSounds();
    }

    public void movePlayerToFitout(object note)
    {
        if (specials == null)
        {
            specials = SpecialCharacterController.instance;
        }

        // The Application.isPlaying guards let this run outside play mode while skipping
        // coroutines and messages.
        if (Application.isPlaying)
        {
            StopAllCoroutines();
        }

        fingerUptime = 0f;
        // Blocks touch handling and updateWhileAlive until movePlayerToGamePlay clears it.
        ignoreInput = true;
        playerIsAtFitout = true;

        string key = GameController.instance.currentCharacterKey;
        int heightForKey = specials.heightForHead(key);

        float offset = fitoutOffset(heightForKey);

        Vector3 position = fitoutHome.position;
        position.y += offset;

        transform.position = position;
        transform.rotation = fitoutHome.rotation;
        // Keeping destinationPosition at the fitout pose means later movement starts from where
        // the player is.
        destinationPosition = transform.position;

        playerGeometryMount.localEulerAngles = fitoutRotation;

        if (Application.isPlaying)
        {
            SendMessage("playerWillMoveToFitoutPosition", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Maps head height 1..6 linearly onto two configured offsets. For example, height 3 gives
    /// (3-1)/5 = 0.4 of the way from heightOne to heightSix. Mathf.Lerp clamps the fraction, so
    /// heights below 1 or above 6 give the end values.
    /// </summary>
    public float fitoutOffset(int height)
    {
        float heightOne = EnvironmentController.floatForKey("fitout offset for height 1");
        float heightSix = EnvironmentController.floatForKey("fitout offset for height 6");

        float gah = height - 1;
        gah /= 5f;

        float result = Mathf.Lerp(heightOne, heightSix, gah);

        return result;
    }

    /// <summary>
    /// In relative mode newPos is only a reference point, and the player keeps its offset from the
    /// finger. In direct mode the target is pushed forward on z by an amount that grows with
    /// screenPoint.y. With the defaults 0.5 and 1.5, y = 0 adds 0.5, y = 0.5 adds 1.25 and y = 1
    /// adds 2.0; values outside 0..1 clamp.
    /// </summary>
    public void moveToPosition(Vector3 newPos, Vector3 screenPoint)
    {
        destinationPosition = newPos;
        if (relativeControlMode)        // if relative control is on
        {
            if (calculateRelativeOffset)
            {
                // Offset taken at the first move after a press, so the player does not jump to the
                // finger.
                relativeModeOffset = transform.position - newPos;
                calculateRelativeOffset = false;
            }
        } else /* the magic that makes direct control works*/        {
            destinationPosition.z += Mathf.Lerp(fingerOffsetBase, fingerOffsetAdjust + (fingerOffsetBase), screenPoint.y);
        }
    }

    public void firstPlayerInputNotification(object note)
    {
        // Only the first input after a fitout visit triggers the exit; afterwards playerIsAtFitout
        // is false.
        if (playerIsAtFitout == false)
        {
            return;
        }

        AnimationHelper.lerpMe(this, 0.25f, lerpValue =>
        {
            // Slides from the fitout home to its exit point over 0.25 s before switching to
            // gameplay.
            transform.position = Vector3.Lerp(fitoutHome.position, fitoutHomeExit.position, lerpValue);
        }, () =>
        {
            fingerUptime = 0;

            movePlayerToGamePlay();

            DailyMission dm = SingletonMono<DailyMissionController>.instance.currentDailyMission;

            // The game-start analytics event is logged only when no daily mission is running.
            if(dm == null)
            {
                ShootySkiesAnalyticsController.instance.logEventGameStarted();
            }
        }, Ellavex.SingletonMonobehaviour<AnimationHelper>.Instance.easeIn);
    }

    /// <summary>
    /// fingerDown is set before the guards so it tracks the real finger even while input is ignored
    /// or the game is paused.
    /// </summary>
    public void touchDown() {
        // Stops the charge-up sound that started on the last finger-up.
        stopSounds();
        fingerDown = true;
        if (ignoreInput)            return;
        if (GameController.instance.gameIsPaused)        return;
        if (thePlayer == null)        thePlayer = GetComponent<PlayerController>();        
        thePlayer.touchDown();
        calculateRelativeOffset = true;
    }

    public void touchUp()
    {
        // Cleared before the guards for the same reason as in touchDown.
        fingerDown = false;
        if (ignoreInput)        return;
        if (GameController.instance.gameIsPaused)        return;
        if (thePlayer == null)        thePlayer = GetComponent<PlayerController>();
        thePlayer.touchUp();
        // Dead players release without the charge-up sound.
        if(thePlayer.isDead == false) startFingerUpSound();
    }

    public SoundEventType chargeUpSound;
    public SoundEventType chargeStartSound;
    AudioSourceController chargeSource;
    AudioSourceController chargeStartSource;
    Coroutine startChargeLoopCoroutine;

    /// <summary>
    /// Plays the charge start sound, then after its clip length starts the looping charge sound.
    /// stopSounds cancels either stage.
    /// </summary>
    void startFingerUpSound() {
        stopSounds();
        // Unity's destroyed-object check: a destroyed component compares equal to null.
        if (this == null)         return;
        if (thePlayer == null)        return;
        if (!thePlayer.chargeUpEnabled)        return;
        chargeStartSource = SoundController.playSoundEvent(chargeStartSound);
        if (chargeStartSource == null)        return;
        var duration = chargeStartSource.clipLength();
        startChargeLoopCoroutine = AnimationHelper.playAfterDelay(this, duration, () => {
            chargeStartSource = null;
            startChargeLoopCoroutine = null;
            chargeSource = SoundController.playSoundEvent(chargeUpSound);
        });
    }

    public void stopSounds() {
        // Cancels a pending switch to the loop sound so it cannot start after this stop.
        if (startChargeLoopCoroutine != null)            StopCoroutine(startChargeLoopCoroutine);
        startChargeLoopCoroutine = null;
        if (chargeSource != null)        chargeSource.stopSource();
        if (chargeStartSource != null)        chargeStartSource.stopSource();
        chargeSource = null;
        chargeStartSource = null;
    }

    public void playerDied()
    {
        stopSounds();
    }

    /// <summary>
    /// Converts charge time to missiles, rounding to nearest: 2.3 s at 0.5 s per missile gives 4.6,
    /// so 5 missiles. Uptime is reset after firing.
    /// </summary>
    public void shootFingerUpGun()
    {
        fingerUpGun.missileCount = Mathf.RoundToInt(fingerUptime / uptimePerMissile);
        fingerUpGun.gameObject.SetActive(true);
        fingerUpGun.restart();
        fingerUpGun.activateShooting(true);
        fingerUptime = 0f;
    }

    /// <summary>
    /// True while the camera is at rest; false after prepShake, meaning the camera is offset and
    /// must be reset.
    /// </summary>
    bool shakeNeedsPrep = true;

    /// <summary>
    /// Moves the player towards the finger (direct or relative touch control), charges the finger-up
    /// missile gun while the finger is lifted, and on PC applies controller or keyboard input.
    /// </summary>
    public override void updateWhileAlive() {
        if (ignoreInput)            return;
        if (GameController.instance.gameIsPaused)        return;
        // A press, or a held controller fire button, ends charging. It restores the camera if
        // shaking, fires only if more than minimumUptimeToShoot (2 s by default) was built, and
        // then clears uptime.
        if (fingerDown||ControllerSupportManager.instance.fireIsPressed) {
            if (thePlayer.chargeUpEnabled) {
                if (!shakeNeedsPrep)                resetCamera();
                shakeNeedsPrep = true;
                if (fingerUptime > minimumUptimeToShoot)                {
                    shootFingerUpGun();
                    resetCamera();
                }
                fingerUptime = 0f;
            }
        }
        if (fingerDown) {
            if (relativeControlMode) {
                // Relative mode places the player at the finger plus the stored offset straight
                // away, clamped by filterPlayerPosition.
                pos.x = destinationPosition.x + this.relativeModeOffset.x;
                pos.z = destinationPosition.z + this.relativeModeOffset.z;
                pos.y = destinationPosition.y;
                instantaneousVelocity = (pos - transform.position);
                transform.position = filterPlayerPosition(pos);
            } else {
                // Direct mode closes a fraction of the gap each frame, for example speed 10 at
                // 0.016 s moves 16% of the remaining x distance. z uses zSpeed separately and is
                // not clamped.
                pos.x = Mathf.Lerp(transform.position.x, destinationPosition.x, speed * Time.deltaTime);
                pos.z = Mathf.Lerp(transform.position.z, destinationPosition.z, zSpeed * Time.deltaTime);
                pos.y = destinationPosition.y;

                instantaneousVelocity = (pos - transform.position);
                transform.position = pos;
            }

        } else {
            if (ControllerSupportManager.instance.fireIsPressed == false) {
                if (!playerIsUnbreakable && thePlayer.chargeUpEnabled) {
                    // Stores the camera rest position once per release so shake offsets do not
                    // build on each other.
                    if (shakeNeedsPrep) {
                        prepShake();
                        shakeNeedsPrep = false;
                    }

                    // Shake strength follows the curve over charge time, so it grows as the volley
                    // grows.
                    shakeCamera(cameraShakeOnFingerUp.Evaluate(fingerUptime));

                    fingerUptime += Time.deltaTime;

                    DailyMissionController dmc = DailyMissionController.instance;
                    if (dmc && dmc.ModifierIsActive("MissilesFastCharge")) {
                        // Adds the extra above normal rate: a multiplier of 2 adds one more
                        // deltaTime, doubling the charge speed.
                        fingerUptime += Time.deltaTime * (missileFastChargeMultiplier - 1.0f);
                    }

                    VerticalProgressionController vpc = VerticalProgressionController.instance;
                    if (vpc && vpc.isAbilityActive(AbilityType.FastChargingMissiles)) {
                        float value = vpc.stackedMagnitudeForActiveAbility(AbilityType.FastChargingMissiles);
                        // The ability magnitude is a percentage: 50 adds half a deltaTime per
                        // frame, on top of any other fast charge.
                        fingerUptime += Time.deltaTime * (value / 100);
                    }

                    int evaluatedMissiles = Mathf.RoundToInt(fingerUptime / uptimePerMissile);

                    // Starts the max-charge particles once the rounded missile count reaches the
                    // gun's threshold.
                    if (evaluatedMissiles >= fingerUpGun.minMissilesForMaxVaccuum)
                    {
                        if (thePlayer == null) {
                            thePlayer = GetComponent<PlayerController>();
                        }

                        if (thePlayer.touchUpParticlesMax != null) {
                            thePlayer.touchUpParticlesMax.gameObject.SetActive(true);
                            thePlayer.touchUpParticlesMax.Play(true);
                        }
                    }
                }

                instantaneousVelocity = Vector3.zero;
            }
        }
        #region  even without can use the destinationposition to lerp towards
        // On PC, stick or keyboard input moves destinationPosition directly, without needing a
        // touch.
        if (EnvironmentController.isPCversion()) {
            float sensitivity = EconomyController.playerFloatForKey("controllerSensitivity", 1f);
            var flyVector = ControllerSupportManager.instance.PlayerActions.Fly.Vector;
            if (ControllerSupportManager.instance.LastInputType == ControllerSupportManager.InputType.Controller && !ControllerSupportManager.instance.lastFlyWasDiscrete) {
                var mag = flyVector.magnitude;
                if (mag > 0) {
                    // Rescales the stick vector to the curve's output while keeping its direction:
                    // magnitude 0.5 with curve(0.5) = 0.25 gives a vector of length 0.25.
                    flyVector *= stickPowerCurve.Evaluate(mag) / mag;
                }
                adjustedInputVector = flyVector * this.stickSensitivity * Time.deltaTime * sensitivity;
            } else {
                var targetVelocity = Vector2.ClampMagnitude(flyVector, 1) * keyboardMaxSpeed * sensitivity;
                // keyboardAcceleration is the most velocity can change in one frame; it is not
                // scaled by deltaTime.
                var nextVelocity = Vector2.MoveTowards(keyboardCurrVelocity, targetVelocity, keyboardAcceleration);
                adjustedInputVector = (keyboardCurrVelocity = nextVelocity) * Time.deltaTime;
            }
            // Mouse or touch is handled by the touch path, so this movement runs only for
            // controller or keyboard.
            if (ControllerSupportManager.instance.LastInputType != ControllerSupportManager.InputType.MouseOrTouch) {
                // Candidate one moves across the playfield plane; it is clamped to the playable
                // bounds.
                var directionalVector = destinationPosition + new Vector3(adjustedInputVector.x, 0f, adjustedInputVector.y);
                directionalVector = filterPlayerPosition(directionalVector);           // clamp final position
                // Candidate two moves relative to the camera from the bottom-of-view reference
                // distance; it is clamped as well.
                var screenPointPosition = playerPosToScreenPoint(destinationPosition) + Camera.main.transform.TransformPoint(new Vector3(adjustedInputVector.x, adjustedInputVector.y, 0f));
                screenPointPosition = filterPlayerPosition(screenPointPosition);
                destinationPosition = Vector3.Lerp(directionalVector, screenPointPosition, this.screenVsPlayfieldMotion);

                // Uses the same per-axis smoothing as direct touch control.
                pos.x = Mathf.Lerp(transform.position.x, destinationPosition.x, speed * Time.deltaTime);
                pos.z = Mathf.Lerp(transform.position.z, destinationPosition.z, zSpeed * Time.deltaTime);
                pos.y = destinationPosition.y;

                instantaneousVelocity = (pos - transform.position);
                transform.position = pos;
            }
        }
        #endregion
    }
    /// <summary>
    /// prepShake, shakeCamera and resetCamera share cameraOriginalPosition; prepShake must run
    /// before shaking so the rest position is known.
    /// </summary>
    public void prepShake() {
        cameraOriginalPosition = Camera.main.transform.localPosition;
    }

    public void shakeCamera(float camShakeDistance) {
        Camera.main.transform.localPosition = cameraOriginalPosition + UnityEngine.Random.onUnitSphere * camShakeDistance;
    }

    public void resetCamera() {
        Camera.main.transform.localPosition = cameraOriginalPosition;
    }

    private Vector2 adjustedInputVector;
    private Vector3 cameraOriginalPosition;

    /// <summary>
    /// Gives the point at the bottom-of-view hit distance from the camera, in the direction of
    /// playerPos.
    /// </summary>
    private Vector3 playerPosToScreenPoint(Vector3 playerPos) {
        return (playerPos - Camera.main.transform.position).normalized * this.playfieldCamDistAtViewportBottom;
    }

    private float playfieldCamDistAtViewportBottom;

    TouchEventCollector touchCollector;
    Ray raycastRay;
    RaycastHit theHit;

    /// <summary>
    /// Clamps a world position to the collector's viewport rectangle, then projects it back onto
    /// the collector surface along a camera ray. A point at viewport x 1.2 with max 0.95 comes back
    /// at x 0.95. If the ray misses, or hits another object first, the unclamped original is
    /// returned.
    /// </summary>
    Vector3 filterPlayerPosition(Vector3 original) {

        if(touchCollector == null) {
            touchCollector = FindObjectOfType<TouchEventCollector>();
        }

        Vector3 uniformVector = GameController.instance.mainCamera.WorldToViewportPoint(original);

        if(uniformVector.x > touchCollector.screenPointMax.x) {
            uniformVector.x = touchCollector.screenPointMax.x;
        }

        if(uniformVector.y > touchCollector.screenPointMax.y) {
            uniformVector.y = touchCollector.screenPointMax.y;
        }

        if(uniformVector.x < touchCollector.screenPointMin.x) {
            uniformVector.x = touchCollector.screenPointMin.x;
        }

        if(uniformVector.y < touchCollector.screenPointMin.y) {
            uniformVector.y = touchCollector.screenPointMin.y;
        }

        raycastRay = GameController.instance.mainCamera.ViewportPointToRay(uniformVector);

        if(Physics.Raycast(raycastRay, out theHit, touchCollector.raycastDistance, touchCollector.playerInputMask)) {
            if(theHit.transform.gameObject != touchCollector.gameObject) return original;

            return theHit.point;
        }
        else {
            return original;
        }
    }
}
