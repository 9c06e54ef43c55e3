/*
 * Plays the game unattended by faking a finger. Each checkForNextEvent pass looks at which named
 * panels are showing, runs the first matching handler, and otherwise makes a random drag. Handlers
 * press a named or weighted-random button by moving a puppet graphic onto it and sending a submit
 * event. Presses and waits end in waitAndCheck, which lifts the finger and schedules the next
 * pass, so the loop keeps itself going. Gameplay touches reach the game through the
 * TouchEventCollector's fake-input fields and its touchDown, pointerDidMove and touchUp calls.
 * lastDown and fingerIsDown carry the drag state between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Ellavex;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameAutoplayer : MonoBehaviour
{
	static GameAutoplayer sharedInstance;

	public TouchEventCollector eventCollector;
	public RectTransform mainRootCanvas;
	public GameObject puppetHolder;
	public Health playerHealth;
	public PanelHelper panels;
	public Vector2 shipCenter;
	public Vector2 playButton;
	public CharacterSelectionController characters;
	public SlotItemController items;
	public RectTransform fingerPuppet;
	bool fingerIsDown;
	public float menuChance = 0.65f;
	public float playChance = 0.45f;

	/// <summary>
	/// Lazily finds and caches the scene's autoplayer; when none exists it logs an error, returns
	/// null and searches again next time.
	/// </summary>
	public static GameAutoplayer instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = (GameAutoplayer)FindObjectOfType (typeof(GameAutoplayer));
				if (sharedInstance == null) {
					MDebug.LogError ("Could not locate a GameAutoplayer object. You have to have exactly one GameAutoplayer in the scene.");
					return null;
				}
			}
			return sharedInstance;
		}
	}

	/// <summary>
	/// The backquote key removes the game-over observer, stops this component's coroutines and
	/// lifts the finger.
	/// </summary>
	public void Update ()
	{
		if (Input.GetKeyDown (KeyCode.BackQuote)) {
			MDebug.LogGreen ("[AUTOPLAYER] Manually deactivating autoplayer with [`] key...");
			NotificationServer.instance.removeObserver (gameObject, "GameOverNotification");
			StopAllCoroutines ();
			fingerUp ();
		}
	}

	/// <summary>
	/// Unlocks all content and sets headSpam, which changes how checkForNextEvent treats the fitout
	/// and character-select screens.
	/// </summary>
	public void startHeadSpam ()
	{
		EconomyController.unlockEverything ();
		headSpam = true;
	}

	/// <summary>
	/// When set, fitout always presses PilotButton after 2 seconds and character select always
	/// presses PlayButton, with a 20% chance of first moving to a random character.
	/// </summary>
	bool headSpam;
	bool hasRunConfig;

	/// <summary>
	/// Order decides behaviour: panels.handleAutoPlay gets the first chance, then headSpam, then
	/// the handlers in sequence, and the first one that returns true ends the pass. Each handler
	/// must keep the loop running itself, either through pressButton or waitAndCheck, or through a
	/// delayed action as in handleFitoutScreen.
	/// </summary>
	public void checkForNextEvent ()
	{
		MDebug.LogGreen ("[AUTOPLAYER] checking for next event...");
		if (panels.handleAutoPlay ()) {
			return;
		}
		if (headSpam) {
			if (panels.panelIsShowing ("FitoutMiddleButtons")) {
				AnimationHelper.playAfterDelay (this, 2, () => {
					pressButtonWithName ("PilotButton");
				});
				return;
			}

			if (panels.panelIsShowing ("CharacterSelectBackButton")) {
				MDebug.LogGreen ("[AUTOPLAYER] Found characters... ");
				if (Random.value < 0.2f) {
					characters.moveToRandomItem ();
				}
				pressButtonWithName ("PlayButton");
				return;
			}
		}

		if (handleLoadScreen ()) {
			return;
		}
		if (handleFakeAdScreen ()) {
			return;
		}
		if (handleContinueScreen ()) {
			return;
		}
		if (handleContinueNoTouchScreen ()) {
			return;
		}
		if (handleFitoutScreen ()) {
			return;
		}
		if (handleOptionsMenu ()) {
			return;
		}
		if (handleItemsMenu ()) {
			return;
		}
		if (handleDetailScreen ()) {
			return;
		}
		if (handleUnlockMenu ()) {
			return;
		}
		if (handleCharacterMenu ()) {
			return;
		}
		if (handleInfoPanelShop ()) {
			return;
		}
		if (handleCreditsMenu ()) {
			return;
		}
		if (handleOtherPrizeMenu ()) {
			return;
		}
		if (handleBoostMenu ()) {
			return;
		}
		if (handlePrizeMenu ()) {
			return;
		}
		if (handlePauseScreen ()) {
			return;
		}
		if (handleGameOverMenu ()) {
			return;
		}
		if (handleCoinShop ()) {
			return;
		}
		if (handleLanguageMenu ()) {
			return;
		}
		if (handleFreeGiftMenu ()) {
			return;
		}
		if (handleDeathPhotos ()) {
			return;
		}
		if (handleCharacterCreditsPanel ()) {
			return;
		}
		if (handleGoldenTicketShop ()) {
			return;
		}
		if (handleTutorialIntroPanel ()) {
			return;
		}
		if (handleIntensityOrFireModePanel ()) {
			return;
		}
		// Reached only when no handler claimed the screen.
		MDebug.LogGreen ("[AUTOPLAYER] nothing special, just drag around a bit...");
		fakePlay ();
	}

	public void waitAndCheck ()
	{
		waitAndCheck (1.0f);
	}

	/// <summary>
	/// In PaxMode an inactive object returns here without lifting the finger or scheduling a check,
	/// which ends the loop. Otherwise the finger is lifted first and the next pass runs after the
	/// given delay; the parameterless overload uses 1 second.
	/// </summary>
	public void waitAndCheck (float time)
	{
		MDebug.LogGreen ("[AUTOPLAYER] Fake finger up and wait ...");
		if (ConfigurationController.PaxMode) {
			if (!gameObject.activeSelf) {
				return;
			}
		}
		fingerUp ();
		AnimationHelper.playAfterDelay (this, time, () => {
			checkForNextEvent ();
		});
	}

	public bool handleLoadScreen ()
	{
		if (!panels.panelIsShowing ("PregameLoadScreen")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Pre Game Load...");
		// Only waits, for 1.75 seconds, and checks again until the load screen is gone.
		waitAndCheck (1.75f);
		return true;
	}

	public bool handleCharacterCreditsPanel ()
	{
		if (!panels.panelIsShowing ("CharacterCreditsPanel")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found CharacterCreditsPanel...");
		pressButtonWithName ("creditsCloseButton");
		return true;
	}

	public bool handleGoldenTicketShop ()
	{
		if (!panels.panelIsShowing ("GoldenTicketShop")) {
			return false;
		}
		// Half the time the shop is left through its back button. Otherwise an entry is picked,
		// with Random.Range's integer upper bound excluded so the index stays within 0 to Count-1.
		if (Random.value < 0.5f) {
			pressButtonWithName ("TicketShopBackButton");
		} else {
			List<Selectable> theItems = GoldenTicketShop.instance.entryButtons;
			int randomIndex = Random.Range (0, theItems.Count);
			Button randomButton = theItems [randomIndex] as Button;
			pressButton (randomButton);
		}
		return true;
	}

	public bool handleTutorialIntroPanel ()
	{
		if (!panels.panelIsShowing ("TutorialInputIntroPanel")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found TutorialInputIntroPanel...");
		pressButtonWithName ("dismiss button");
		return true;
	}

	public bool handleIntensityOrFireModePanel ()
	{
		// Either panel is enough, and both get a weighted random press.
		if (!panels.panelIsShowing ("DifficultyPanel") && !panels.panelIsShowing ("FireModePanel")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found difficulty or fire mode panel...");
		pressRandomButton ();
		return true;
	}

	public bool handleCoinShop ()
	{
		if (!panels.panelIsShowing ("CoinShopTitle")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Coin shop...");
		// 40% weighted random press, 60% back.
		if (Random.value < 0.4f) {
			pressRandomButton ();
		} else {
			pressButtonWithName ("CoinShopBack");
		}
		return true;
	}

	public bool handleInfoPanelShop ()
	{
		if (!panels.panelIsShowing ("InfoPanelBackButton")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Info panel...");
		pressRandomButton ();
		return true;
	}

	public bool handlePauseScreen ()
	{
		if (!panels.panelIsShowing ("PausedGamePanel")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Paused Game!");
		// Unpauses through the menu controller rather than pressing a button, then waits the
		// default second.
		GameController.instance.menuController.unpauseGame ();
		waitAndCheck ();
		return true;
	}

	public bool handleContinueNoTouchScreen ()
	{
		if (!panels.panelIsShowing ("ContinueBannerNoTouch")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found ContinueBannerNoTouch!");
		pressRandomButton ();
		return true;
	}

	public bool handleContinueScreen ()
	{
		if (!panels.panelIsShowing ("ContinueBanner")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Continue!");
		pressRandomButton ();
		return true;
	}

	public bool handleFakeAdScreen ()
	{
		if (!panels.panelIsShowing ("fakeAdPanel")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Fake Ad, just wait a bit");
		waitAndCheck ();
		return true;
	}

	public bool handleFitoutScreen ()
	{
		if (!panels.panelIsShowing ("FitoutMiddleButtons")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found fitout... wait; then start game");
		// After 2 seconds the loot table result is read. "startgame" begins gameplay and any other
		// result is treated as a button name. The loop then continues from startGameplay or from
		// the press, since nothing else is scheduled here.
		AnimationHelper.playAfterDelay (this, 2, () => {
			string result = LootDropTableController.instance.dropLoot ("autoplay_fitout_button_table");
			if (result == "startgame") {
				startGameplay ();
			} else {
				pressButtonWithName (result);
			}
		});
		return true;
	}

	public bool handleGameOverMenu ()
	{
		if (!panels.panelIsShowing ("GameOverMenu")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found gameover... ");
		// In PaxMode this always restarts; otherwise it is 50/50 between a random button and
		// Restart.
		if (UnityEngine.Random.value < 0.5f && !ConfigurationController.PaxMode) {
			pressRandomButton ();
		} else {
			pressButtonWithName ("Restart");
		}
		return true;
	}

	public bool handleFreeGiftMenu ()
	{
		if (!panels.panelIsShowing ("FreeGiftButtons")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found free gift... ");
		pressRandomButton ();
		return true;
	}

	public bool handleShareScreen ()
	{
		if (!panels.panelIsShowing ("DeathPolaroidBanner")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found DeathPolaroidBanner... ");
		pressRandomButton ();
		return true;
	}

	public bool handleLanguageMenu ()
	{
		if (!panels.panelIsShowing ("LanguageBackButton")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found languages... ");
		pressButtonWithName ("LanguageBack");
		return true;
	}

	public bool handleOptionsMenu ()
	{
		// Either back-button variant marks the options screen.
		if (!(panels.panelIsShowing ("OptionsBackButton") || panels.panelIsShowing ("OptionsBackButtonToFitout"))) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found options... ");
		// While MoreGamesPanel is showing it always goes back; otherwise 50% random press and 50%
		// back.
		if (!panels.panelIsShowing ("MoreGamesPanel")) {
			if (UnityEngine.Random.value < 0.5) {
				pressRandomButton ();
				return true;
			}
		}
		pressButtonWithName ("backbutton");
		return true;
	}

	public bool handleDeathPhotos ()
	{
		if (panels.panelIsShowing ("SkipDeathPhoto") || panels.panelIsShowing ("SkipDeathPhotoHighScore")) {
			MDebug.LogGreen ("[AUTOPLAYER] Found death photos... ");
			pressButtonWithName ("skip");
			return true;
		}
		return false;
	}

	public bool handleBoostMenu ()
	{
		if (!panels.panelIsShowing ("ItemSelectFromBoostBackButton")) {
			return false;
		}

		MDebug.LogGreen ("[AUTOPLAYER] Found boosts... ");
		pressRandomButton ();

		return true;
	}

	public bool handleItemsMenu ()
	{
		if (!panels.panelIsShowing ("ItemSelectBackButton")) {
			return false;
		}

		// Both the back button and the panel name must be showing, or the pass continues to later
		// handlers.
		if (!panels.panelIsShowing ("ItemSelectPanelName")) {
			return false;
		}

		MDebug.LogGreen ("[AUTOPLAYER] Found items... ");
		items.moveToRandomItem ();
		// PaxMode always starts play after picking an item; otherwise it presses a weighted random
		// button.
		if (!ConfigurationController.PaxMode) {
			pressRandomButton ();
		} else {
			pressButtonWithName ("PlayButton");
		}

		return true;
	}

	public bool handleUnlockMenu ()
	{
		if (!panels.panelIsShowing ("UnlockDisplayButtons")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found UnlockDisplayButtons... ");
		// 65% PlayButton, 35% nameButton.
		float value = Random.value;
		if (value < 0.65f) {
			pressButtonWithName ("PlayButton");
		} else {
			pressButtonWithName ("nameButton");
		}

		return true;
	}

	public bool handleDetailScreen ()
	{
		if (!panels.panelIsShowing ("CharacterDetailButtons")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found CharacterDetailButtons... ");
		pressRandomButton ();
		return true;
	}

	public bool handleCharacterMenu ()
	{
		if (!panels.panelIsShowing ("CharacterSelectBackButton")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found characters... ");
		characters.moveToRandomItem ();
		// One roll drives every choice. Below 0.1 the selection moves a second time. Outside
		// PaxMode, below 0.2 presses a random button and below 0.4 presses nameButton; everything
		// else presses PlayButton. For example, 0.15 moves twice and then presses at random, while
		// in PaxMode it moves twice and plays.
		float value = Random.value;
		if (value < 0.1f) {
			characters.moveToRandomItem ();
		}
		if (value < 0.2f && !ConfigurationController.PaxMode) {
			pressRandomButton ();
		} else if (value < 0.4f && !ConfigurationController.PaxMode) {
			pressButtonWithName ("nameButton");
		} else {
			pressButtonWithName ("PlayButton");
		}

		return true;
	}

	public bool handleCreditsMenu ()
	{
		if (!panels.panelIsShowing ("CreditsBackButton")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found Credits... ");
		pressButtonWithName ("backbutton");
		return true;
	}

	public bool handlePrizeMenu ()
	{
		if (!panels.panelIsShowing ("WinAPrizeBackButton") && !panels.panelIsShowing ("WinAPrizeBackButtonToFitout")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found PrizeMachine... ");
		// 25% weighted random press, 75% BuyPrize; the same split is used in handleOtherPrizeMenu.
		float value = Random.value;
		if (value < 0.25f) {
			pressRandomButton ();
		} else {
			pressButtonWithName ("BuyPrize");
		}

		return true;
	}

	public bool handleOtherPrizeMenu ()
	{
		if (!panels.panelIsShowing ("PrizeBackButton")) {
			return false;
		}
		MDebug.LogGreen ("[AUTOPLAYER] Found PrizeMachine... ");
		float value = Random.value;
		if (value < 0.25f) {
			pressRandomButton ();
		} else {
			pressButtonWithName ("BuyPrize");
		}

		return true;
	}

	/// <summary>
	/// Runs the autoplay config command on every start, activates the object and makes the first
	/// check after 4 seconds.
	/// </summary>
	public void startAutoplayer ()
	{
		MDebug.LogGreen ("[AUTOPLAYER] Starting Autoplayer ");
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		CommandDispatch.run ("autoplayConfig");
		gameObject.SetActive (true);
		waitAndCheck (4.0f);
	}

	public void startAutoplayerForAttractMode ()
	{
		MDebug.LogGreen ("[AUTOPLAYER] Starting Autoplayer ");
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The config command runs only on the first attract-mode start; later starts only set the
		// "autoplay is active" environment value back to YES.
		if (!hasRunConfig) {
			CommandDispatch.run ("autoplayConfig");
			MDebug.Log ("Running autoplay config");
			hasRunConfig = true;
		} else {
			// we need to reset this value anyhow
			EnvironmentController.addEnvironmentValueForKey ("YES", "autoplay is active");
		}
		gameObject.SetActive (true);
		// Gives the player a full one-point shield while attract mode runs;
		// stopAutoplayerForAttractMode sets both values back to zero.
		playerHealth.maxShield = 1;
		playerHealth.shield = 1.0f;
		waitAndCheck (0.5f);
	}

	public void stopAutoplayerForAttractMode ()
	{
		// Clears the active flag, stops pending coroutines and lifts the finger before the object
		// is deactivated.
		MDebug.LogGreen ("[AUTOPLAYER] Stopping Autoplayer");
		EnvironmentController.addEnvironmentValueForKey ("NO", "autoplay is active");
		StopAllCoroutines ();
		fingerUp ();
		gameObject.SetActive (false);
		playerHealth.maxShield = 0;
		playerHealth.shield = 0.0f;
	}

	public void autoplayButton ()
	{
		startAutoplayer ();
	}

	/// <summary>
	/// Stopping coroutines first cancels any pending check so it cannot interleave with play.
	/// lastDown is set to the ship so the first drag starts there, and after 2 seconds the finger
	/// goes down on the ship and dragging begins.
	/// </summary>
	void startGameplay ()
	{
		StopAllCoroutines ();
		playerHealth.maxShield = 1;
		playerHealth.shield = 1.0f;
		puppetHolder.SetActive (true);
		lastDown = shipCenter;
		AnimationHelper.playAfterDelay (this, 2, () => {
			fingerDown (shipCenter);
			fakePlay ();
		});

	}

	/// <summary>
	/// In 20% of passes it just waits 1.2 seconds. Otherwise it drags to a random normalised point
	/// with x in 0.05–0.95 and y in 0.04–0.4, over 0.99 seconds. The next check is scheduled 1
	/// second out, just after the drag ends.
	/// </summary>
	void fakePlay ()
	{
		if (Random.value < 0.2f) {
			waitAndCheck (1.2f);
			return;
		}
		Vector2 randomPos = new Vector2 (Random.Range (0.05f, 0.95f), Random.Range (0.04f, 0.4f));
		dragTo (randomPos, 0.99f);
		MDebug.LogGreen ("[AUTOPLAYER] Fake Drag ...");
		waitAndCheck (); 
	}   

	Vector2 lastDown;

	/// <summary>
	/// startPos is captured at call time, so the drag interpolates from the last real touch point
	/// to the target.
	/// </summary>
	void dragTo (Vector2 normalizedPosition, float time)
	{
		Vector2 startPos = lastDown;
		AnimationHelper.lerpMe (this, time, (float lerpValue) => {
			fingerDown (Vector2.Lerp (startPos, normalizedPosition, lerpValue));
		});
	}

	/// <summary>
	/// Converts normalised to pixel coordinates, so (0.5, 0.2) on a 1920×1080 screen gives (960,
	/// 216). The puppet moves even when the touch panel is hidden, but then no input is sent and
	/// lastDown is left unchanged. The first call after fingerUp sends touchDown, and later calls
	/// send moves.
	/// </summary>
	void fingerDown (Vector2 normalizedPosition)
	{
		Vector3 screenPosition = Vector3.zero;
		screenPosition.x = normalizedPosition.x * Screen.width;
		screenPosition.y = normalizedPosition.y * Screen.height;

		placePuppet (normalizedPosition);
		if (!panels.panelIsShowing ("GameTouchControlPanel")) {
			return;
		}
		lastDown = normalizedPosition;
		eventCollector.fakeInputDown = true;
		eventCollector.fakeScreenPosition = screenPosition;
		if (!fingerIsDown) {
			puppetHolder.SetActive (true);
			eventCollector.touchDown ();
			fingerIsDown = true;
		} else {
			eventCollector.pointerDidMove ();
		}
	}

	/// <summary>
	/// Maps normalised coordinates to canvas-local ones centred on the canvas. On a 1080-wide
	/// canvas, x 0.25 gives 0.25×1080 − 540 = −270, and 0.5 gives 0.
	/// </summary>
	public void placePuppet (Vector3 normalizedPosition)
	{
		Vector3 resultPosition = normalizedPosition;
		resultPosition.x = (normalizedPosition.x * mainRootCanvas.rect.size.x) - (mainRootCanvas.rect.size.x / 2);
		resultPosition.y = normalizedPosition.y * mainRootCanvas.rect.size.y - (mainRootCanvas.rect.size.y / 2);
		fingerPuppet.localPosition = resultPosition;
	}

	/// <summary>
	/// Weighted pick across all Buttons in the scene, skipping two ad buttons. Options, share and
	/// score buttons get one entry, restart gets two and every other button gets five. For example,
	/// with only Restart and Back showing, Back is chosen 5 times in 7. With nothing to press it
	/// waits so the loop continues.
	/// </summary>
	public void pressRandomButton ()
	{
		Button[] buttons = FindObjectsOfType<Button> ();
		if (buttons.Length == 0) {
			waitAndCheck ();
			return;
		}
		List<Button> buttonList = new List<Button> ();
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons [i].name.ToLower () == "ContinueWithAdButton".ToLower ()) {
				// don't add this ad button
				continue;
			}
			if (buttons [i].name.ToLower () == "EarnCoinsButton".ToLower ()) {
				// don't add this ad button
				continue;
			}
			if (buttons [i].name.ToLower () == "options") {
				if (SystemHelper.stringsMatch (buttons [i].name, "ProModeIsOff")) {
					if (!EnvironmentController.boolForKey ("autoTest Pro Mode")) {
						continue;
					}
				}
				buttonList.Add (buttons [i]);
			} else if (buttons [i].name.ToLower () == "share") {
				buttonList.Add (buttons [i]);
			} else if (buttons [i].name.ToLower () == "restart") {
				// add more if we find this guy
				buttonList.Add (buttons [i]);
				buttonList.Add (buttons [i]);
			} else if (buttons [i].name.ToLower () == "scoresactive") {
				buttonList.Add (buttons [i]);
			} else if (buttons [i].name.ToLower () == "scoresinactive") {
				buttonList.Add (buttons [i]);
			} else {
				// add 5 entries so others like the back button will probably get hit
				buttonList.Add (buttons [i]);
				buttonList.Add (buttons [i]);
				buttonList.Add (buttons [i]);
				buttonList.Add (buttons [i]);
				buttonList.Add (buttons [i]);
			}
		}

		if (buttonList.Count == 0) {
			waitAndCheck ();
			return;
		}

		Button randomButton = buttonList [UnityEngine.Random.Range (0, buttonList.Count)];
		MDebug.LogGreen ("[AUTOPLAYER] pressRandom " + randomButton.name);
		pressButton (randomButton);
	}

	/// <summary>
	/// The loot table yields a button name, which then goes through the same name lookup and random
	/// fallback.
	/// </summary>
	public void pressButtonFromLootTable (string tableName)
	{
		string buttonName = LootDropTableController.instance.dropLoot (tableName);
		MDebug.LogGreen ("[AUTOPLAYER] choose button from loot table " + tableName);
		pressButtonWithName (buttonName);
	}

	/// <summary>
	/// Matches names case-insensitively and presses the first hit; with no match it falls back to a
	/// random press so the loop keeps going.
	/// </summary>
	public void pressButtonWithName (string buttonName)
	{
		MDebug.LogGreen ("[AUTOPLAYER] pressButtonWithName " + buttonName);
		Button[] buttons = FindObjectsOfType<Button> ();
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons [i].name.ToLower () == buttonName.ToLower ()) {
				pressButton (buttons [i]);
				return;
			}
		}

		pressRandomButton ();
	}

	/// <summary>
	/// Slides the puppet in world space from where it is to the button over the given time. It then
	/// sends a submit event, which a Button answers by invoking onClick, and checks again after 1.5
	/// seconds.
	/// </summary>
	public void pressButton (Button theButton, float time = 1.0f)
	{

		MDebug.LogGreen ("[AUTOPLAYER] press button: " + theButton.name);
		puppetHolder.SetActive (true);
		Vector3 buttonPos = theButton.transform.position;
		Vector3 startPos = fingerPuppet.position;
		AnimationHelper.lerpMe (this, time, (float lerpValue) => {
			fingerPuppet.position = Vector3.Lerp (startPos, buttonPos, lerpValue);
		}, () => {
			ExecuteEvents.Execute<ISubmitHandler> (theButton.gameObject, new BaseEventData (EventSystem.current), ExecuteEvents.submitHandler);
			waitAndCheck (1.5f);
		});
	}

	/// <summary>
	/// Hides the puppet, clears the fake input and sends touchUp even when no finger was down, then
	/// resets fingerIsDown so the next fingerDown begins a fresh touch.
	/// </summary>
	public void fingerUp ()
	{
		puppetHolder.SetActive (false);
		eventCollector.fakeInputDown = false;
		eventCollector.touchUp ();
		fingerIsDown = false;
	}
}
