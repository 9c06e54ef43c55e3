/*
 * Runs the menu flow for the game's UI canvas. Its button handlers and its game-over, continue,
 * offer, options and popup sequences show and hide named panels through GameController, each with
 * its own delay and sometimes a slot value. A few fields carry state between calls:
 * visitedOptionsFromFitout picks the options back button, suppressMoveOut is a one-shot flag, and
 * showNewOffers and the pax-mode flags shape the game over. The continue flows register press
 * notifications when their banners appear and remove them in the matching hide method. The press
 * handlers charge coins or play a rewarded video before play resumes. bootstrap must run before
 * any flow that parks or shows worldUI.
 */
using UnityEngine;
using Ellavex;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UI.Helpers;

/// <summary>
/// Lives on the menu canvas itself. bootstrap reads a CanvasScaler from this object and treats its
/// transform as a RectTransform, and the flight cursor is kept as the last child of this transform.
/// </summary>
public class MenuController : MonoBehaviour {

	/// <summary>
	/// Label, button and price text for the regular continue-with-coins banner. showContinue fills
	/// the texts and makes the button interactable only when the wallet covers the price.
	/// </summary>
	public Text coinsToContinueLabel;
	public Button coinsToContinueButton;
	public Text coinsToContinueValue;

    /// <summary>
    /// Daily-mission versions of the continue-with-coins controls. showDailyMissionContinue fills
    /// them only when no rewarded video is ready.
    /// </summary>
    public Text coinsToContinueDailyMissionsLabel;
    public Button coinsToContinueDailyMissionsButton;
    public Text coinsToContinueDailyMissionsValue;

    /// <summary>
    /// Amount texts that the free gift, bonus coin and free ticket banner methods write just before
    /// showing their panels.
    /// </summary>
    public Text freeGiftMoneyAmount;
	public Text freeTicketMoneyAmount;
	public Text errorText;

	public GameObject soundIsOffButton;
	public GameObject soundIsOnButton;
	public GameObject soundIsOffLabel;
	public GameObject soundIsOnLabel;

	/// <summary>
	/// Paired on/off buttons and labels. updateShakeDisplay activates one pair and deactivates the
	/// other, based on the CameraShakeEnabled preference.
	/// </summary>
	public GameObject shakeIsOffButton;
	public GameObject shakeIsOnButton;
	public GameObject shakeIsOffLabel;
	public GameObject shakeIsOnLabel;

	/// <summary>
	/// updateGoldModeDisplay deactivates this banner each time either options screen is refreshed.
	/// </summary>
	public GameObject goldModeBanner;
	public GameObject goldModeIsOffButton;
	public GameObject goldModeIsOnButton;
	public GameObject goldModeIsOffLabel;
	public GameObject goldModeIsOnLabel;

	/// <summary>
	/// Active only while the player has no form of ad removal and the biller is ready; see
	/// updateRemoveAdsDisplay.
	/// </summary>
	public GameObject removeAdsBanner;

	/// <summary>
	/// updateControlDisplay shows the button that switches to the other scheme together with the
	/// label of the current one. For example, direct control shows the relative button and the
	/// direct label.
	/// </summary>
	public GameObject changeToDirectButton;
	public GameObject changeToRelativeButton;
	public GameObject directControlLabel;
	public GameObject relativeControlLabel;

	/// <summary>
	/// Exactly one of these is active at a time, matching DifficultyController's current level.
	/// </summary>
	public GameObject difficultyEasyButton;
	public GameObject difficultyMediumButton;
	public GameObject difficultyHardButton;
	public GameObject difficultyExtremeButton;

	/// <summary>
	/// Exactly one of these is active at a time, chosen from the ExplosionQuality preference: 0 is
	/// low, 1 is medium, 3 is off, and any other value is high.
	/// </summary>
	public GameObject explosionQualityHighButton;
	public GameObject explosionQualityMedButton;
	public GameObject explosionQualityLowButton;
	public GameObject explosionQualityOffButton;
    /// <summary>
    /// Shows the stored controller sensitivity, which is replaced with 1.0 when it lies outside
    /// 0.45 to 1.55.
    /// </summary>
    public Slider sensitivitySlider;

	public GameObject giftActivateButton;
	public GameObject giftContinueButton;
	public GameObject demoAnnounce;
	public GameObject quitButton;
	
	/// <summary>
	/// Optional. When assigned, it is bootstrapped by message and kept as the last child of this
	/// canvas.
	/// </summary>
	public Transform flightCursor;
    public UINavFrame navFrame;
    public ScreenSafe screenSafeController;

    public Button moreGamesButton;
    public GameObject moreGamesNoteBadge;
    public Image moreGamesIcon;

    /// <summary>
    /// Found once in bootstrap. The continue and offer screens park it, and runFitOut and the
    /// continue hide methods show it again.
    /// </summary>
    WorldUIParker worldUI;

    /// <summary>
    /// Delays in seconds for recurring panels. The game over menu arrives 0.4 s after its request,
    /// while back buttons, score panels, coin panels and the mystery box banner arrive after 0.1 s.
    /// </summary>
    float globalGameOverMenuTime = 0.4f;
	float globalBackButtonMenuTime = 0.1f;
	float globalScorePanelMenuTime = 0.1f;
	float globalCoinsPanelMenuTime = 0.1f;
	float globalMysteryBoxBannerTime = 0.1f;

	/// <summary>
	/// Result of the last showGameOverWithOffers. On PC, showOffersFromQuestGift reads it to skip
	/// to restartGame when nothing was offered.
	/// </summary>
	bool offersWereShown = false;

	/// <summary>
	/// Set when a pax-mode game over is shown. While it is set, restartGame hides the polaroid and
	/// staggers the merch panels instead of running its popup chain. PaxModeHidePolaroidShowMerch
	/// clears it.
	/// </summary>
	bool shouldShowMerch = false;

	/// <summary>
	/// When true, the next showOffers has OfferController recalculate before showing. showOffers
	/// clears the flag on every call, so later calls reuse the previous offers.
	/// </summary>
	public bool showNewOffers = false;

	/// <summary>
	/// Guards freeGiftWasActivated so the activator acts once per gift. showFreeGift resets it.
	/// </summary>
	bool freeGiftHasBeenActivated = false;

	/// <summary>
	/// Cached on first use by backFromLanguages or closeVideoOptionsFromPrompt. It is looked up
	/// under the VideoOptions panel, inactive children included.
	/// </summary>
	VideoOptions videoOptions;

	/// <summary>
	/// Set to true by showOptionsFromFitout and to false by showOptions. The language, dev-option,
	/// credits, difficulty and ad-cache exits read it to return to the same variant, each with its
	/// own back button.
	/// </summary>
	bool visitedOptionsFromFitout = false;

    /// <summary>
    /// One-shot flag. When set, the next showOptions or showOptionsFromFitout skips
    /// moveOutAllPanels and then clears it, so panels already on screen stay instead of all
    /// animating out.
    /// </summary>
    bool suppressMoveOut;

	#region Pax

	/// <summary>
	/// Read by showMysteryBoxBanner in pax mode. Each flag shows its banner once and is cleared
	/// there.
	/// </summary>
	public bool paxModeShowHighScore = false;
	public bool paxModeShowGoodScore = false;

	// the next requested pilot must not currently be unlocked, or lucrative
	public bool nextNormalPilotUnlockMustBeUnique = false;

	/// <summary>
	/// Set by purchaseGoldMysteryWasBoxPressedRandom just before the ticket machine purchase, in
	/// the same way the unique coin purchase sets nextNormalPilotUnlockMustBeUnique.
	/// </summary>
	public bool nextGoldPilotUnlockMustBeRandom = false;

	#endregion Pax

	/// <summary>
	/// One-time setup. It must precede any flow that touches worldUI, because worldUI is assigned
	/// only here.
	/// </summary>
	void bootstrap(){
		worldUI = FindObjectOfType<WorldUIParker>();

		defineSpecialCaseValues();
        
		TutorialOffers thisTutOffer = FindObjectOfType<TutorialOffers>();

		if(thisTutOffer != null) thisTutOffer.bootstrap();
		setDebugOptions();
        
        // The demo announcement component is fetched without a null check, so the demoAnnounce
        // object must carry a DemoAnnouncementController.
        DemoAnnouncementController demoAnn = demoAnnounce.GetComponent<DemoAnnouncementController>();
        demoAnn.bootstrap();
        var canvasScaler = GetComponent<CanvasScaler>();
        // When the canvas is narrower than the reference width, the reference becomes 750 wide,
        // with a height that keeps the screen's aspect. For a 1080 x 1920 screen that is 750 /
        // 0.5625, about 1333.
        if (((RectTransform)transform).rect.width < canvasScaler.referenceResolution.x) {
            canvasScaler.referenceResolution = new Vector2(750, 750 / (Screen.width / (float)Screen.height));
        }
		// SendMessage reaches any component on the cursor that has a method named bootstrap. Unity
		// logs an error when no component has one.
		if(flightCursor)
			flightCursor.SendMessage("bootstrap");

        if (navFrame)
            navFrame.bootstrap();

        // Registered last, so updateRemoveAdsDisplay runs again once the biller boots. That second
        // run can switch the remove-ads banner on after the menus were first drawn.
        NotificationServer.instance.addObserver(gameObject, "billerDidBoot", updateRemoveAdsDisplay);
	}

	/// <summary>
	/// Unity calls this whenever this transform's children change. Moving the cursor to the last
	/// sibling keeps it drawn over any panel added later, because later UI siblings render on top.
	/// </summary>
	void OnTransformChildrenChanged(){
		if(flightCursor && transform.GetChild (transform.childCount-1) != flightCursor){
			flightCursor.SetAsLastSibling();
		}
	}


	/// <summary>
	/// Switches the QA debug options on or off from the showQAPanel environment flag, when a
	/// DebugOptions component is on this object.
	/// </summary>
	void setDebugOptions(){
		DebugOptions debugOptions = GetComponent<DebugOptions>();
		if(debugOptions != null){
			if(EnvironmentController.boolForKey("showQAPanel"))
				debugOptions.activateDebugOptions();
			else
				debugOptions.deactivateDebugOptions();
		}
	}

	/// <summary>
	/// Clears every panel, lets OfferController check for a win-a-prize state, and then asks
	/// GameController to play a video ad.
	/// </summary>
	public void earnCoinsWasPressed(){
		moveOutAllPanels();
		OfferController.instance.checkForWinAPrize();
		GameController.instance.showVideoAd();
	}

	/// <summary>
	/// Most screen changes start here. Panels whose next move-out was suppressed stay in place
	/// through this call.
	/// </summary>
	public void moveOutAllPanels(){
		GameController.instance.moveOutAllPanels();
	}

	/// <summary>
	/// Decides by the panel's current visibility. A hidden panel is shown after a fixed 0.1 s
	/// delay; a showing panel is hidden.
	/// </summary>
	public void togglePanelWithName(string panelName)
	{
		if (GameController.instance.interfacePanels.panelIsShowing(panelName))
		{
			hidePanelWithName(panelName);
		}
		else
		{
			showPanelWithName(panelName, 0.1f);
		}
	}

	/// <summary>
	/// The sticky flag is set directly on the PanelMover. An unknown name only logs and changes
	/// nothing.
	/// </summary>
	public void setPanelSticky(string panelName, bool shouldStick)
	{
		PanelMover mover = GameController.instance.interfacePanels.panelWithName(panelName);
		if (mover == null)
		{
			MDebug.LogRed("CANNOT FIND PANEL WITH NAME: " + panelName);
			return;
		}
		mover.sticky = shouldStick;
	}

	/// <summary>
	/// Each panel of the offer is shown in the same slot at a rising delay. With interval 0.2 and
	/// three panels they arrive at about 0.2, 0.4 and 0.6 s.
	/// </summary>
	public void showOfferPanel(OfferPanel theOffer, float interval, float slot){

		float time = interval;

		for(int i = 0; i< theOffer.panelsToShow.Count; i++){

			showPanelWithName(theOffer.panelsToShow[i].name, time, slot);
			time+= interval;
		}
		
	}

	/// <summary>
	/// OfferController receives this controller, so it can call back into showOfferPanel and
	/// hideOfferPanel.
	/// </summary>
	public void hideOffers(){
		OfferController.instance.hideOffers(this);
	}

	/// <summary>
	/// Hides every panel the offer lists, all at once.
	/// </summary>
	public void hideOfferPanel(OfferPanel theOffer){

		for(int i = 0; i< theOffer.panelsToShow.Count; i++){
			
			hidePanelWithName(theOffer.panelsToShow[i].name);

		}

	}

	/// <summary>
	/// Forwards to GameController so UI buttons can target this component. The overload with a slot
	/// is used by the offers and the continue banner stacks.
	/// </summary>
	public void showPanelWithName(string panelName, float delay){
		GameController.instance.showPanelWithName(panelName, delay);
	}

	public void showPanelWithName(string panelName, float delay, float slot){

		GameController.instance.showPanelWithName(panelName, delay, slot);
	}

	public void hidePanelWithName(string panelName){
		GameController.instance.hidePanelWithName(panelName);
	}

	/// <summary>
	/// Rebuilds the game over after earning coins. It shows offers, the mystery box banner without
	/// starting its machine, the currency panels, and the game over menu.
	/// </summary>
	public void showOffersFromEarnCoins(){
		MDebug.Log("showOffersFromEarnCoins");
		showOffers();
		showMysteryBoxBanner(false);
		// showMysteryBoxBanner(false) has already requested the game over menu outside pax mode;
		// this call requests it again in every mode.
		showPanelWithName("GameOverMenu", globalGameOverMenuTime);
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
	}

	/// <summary>
	/// Offers and the game over menu appear only inside the callback, so they wait for
	/// AdNetworkController's interstitial step.
	/// </summary>
	public void showOffersFromMysteryMachine(){
		AdNetworkController.instance.showInterstitialAfterMysteryBoxBanner(() => {
			MDebug.Log("showOffersFromMysteryMachine");
			showOffers();
			showPanelWithName("GameOverMenu", globalGameOverMenuTime);
		});
	}

	/// <summary>
	/// Common return path for many back buttons, such as free gift, bonus coins, unlock display,
	/// win a prize, options and leaderboard from game over. Everything moves out, then offers, the
	/// mystery box banner and the currency panels come back.
	/// </summary>
	public void showOffersFromFreeGift(){
		MDebug.Log("showOffersFromFreeGift");
		moveOutAllPanels();
		showOffers();
		showMysteryBoxBanner(false);
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
	}

	/// <summary>
	/// On PC, when showGameOverWithOffers found nothing to offer, restartGame runs after 0.25 s
	/// instead of leaving an empty game over. Otherwise the transparent purple backdrop is added.
	/// </summary>
	public void showOffersFromQuestGift(){
		MDebug.Log("showOffersFromQuestGift");
		moveOutAllPanels();
		showGameOverWithOffers();
		if (!offersWereShown && EnvironmentController.isPCversion()) {
			MDebug.Log("No offers shown after returning from quest gift. Skipping to fitout");
			this.playAfterDelay(0.25f, restartGame);
		} else {
			showPanelWithName("PurpleBackdropTransparent", 0.1f);
		}
	}

	public void showGameOverWithOffers(){
		MDebug.Log("showGameOverWithOffers has been called");

		// hasOffersToShow is read inside showOffers before the offers are displayed, so this
		// records whether any existed.
		offersWereShown = showOffers();
		showPanelWithName("ScorePanel", globalScorePanelMenuTime);
		showPanelWithName("GameOverMenu", globalGameOverMenuTime);
	}

	/// <summary>
	/// Pax mode shows the polaroid and the optional good or high score banners, then arms
	/// shouldShowMerch for restartGame. Otherwise it shows the score panel and the mystery box
	/// banner. It then either starts the machine or shows the game over menu.
	/// </summary>
	public void showMysteryBoxBanner(bool doStartMachine){

		if (ConfigurationController.PaxMode) {

			MDebug.LogChatreuse("end game pax mode");
			showPanelWithName("GameOverMenu", globalGameOverMenuTime);
			showPanelWithName("DeathPolaroidBanner", 0.5f);

			if (this.paxModeShowGoodScore) {

				MDebug.Log("pax mode showing good score");
				showPanelWithName("CameraFlashPanel", 0.1f);
				showPanelWithName("GoodScoreBanner", 0.1f);
				paxModeShowGoodScore = false;
			}
			
		// This is checked independently of the good score flag. When both flags are set, both
		// banners and two camera flash requests appear.
		if (this.paxModeShowHighScore) {

				MDebug.Log("pax mode showing high score");

				showPanelWithName("CameraFlashPanel", 0.1f);
				showPanelWithName("HighScoreBanner", 0.1f);
				paxModeShowHighScore = false;
			}


			// Makes the next restartGame show merch instead of its usual popup chain.
			this.shouldShowMerch = true;

		} else {

			showPanelWithName("ScorePanel", globalScorePanelMenuTime);
			showPanelWithName("MysteryBoxBanner", globalMysteryBoxBannerTime);

			if (doStartMachine) {
				// Invoke calls startMachine by name after 0.7 s, after the banner's own 0.1 s
				// request. If no MysteryBoxController exists, no machine starts and no game over
				// menu is shown.
				MysteryBoxController myMBC = FindObjectOfType<MysteryBoxController>();
				if (myMBC != null) {
					myMBC.Invoke("startMachine", 0.7f);
				}
			} else {
				// Without the machine, the game over menu is shown directly at its usual 0.4 s
				// delay.
				showPanelWithName("GameOverMenu", globalGameOverMenuTime);
			}
		}
	}

	/// <summary>
	/// Reached only from restartGame when pax mode and shouldShowMerch are both true. It swaps the
	/// polaroid banners for merch panels.
	/// </summary>
	private void PaxModeHidePolaroidShowMerch() {
		hidePanelWithName("DeathPolaroidBanner");
		hidePanelWithName("Fullscreen DeathPolaroidBanner");

		float theTime = 0f;

		// Passing true includes inactive MerchAdPanel children. The pre-increment in the loop
		// makes the first panel arrive at 0.333 s, the second at 0.666 s, and so on.
		MerchAdPanel[] adPanels = GetComponentsInChildren<MerchAdPanel>(true);

		foreach (var panel in adPanels) {
			showPanelWithName(panel.name, theTime += 0.333f);
		}

		// Cleared so the next restartGame returns to its normal routing.
		shouldShowMerch = false;
	}

	/// <summary>
	/// Builds the continue offer after a death. The three button notifications are observed here
	/// and released in hideContinue. Each press handler calls hideContinue, so the handlers respond
	/// only while these banners are up.
	/// </summary>
	public void showContinue(bool stillInTutorial = false){
		worldUI.park();
		NotificationServer.instance.addObserver(gameObject, "ContinueWithAdPressedNotification", continueWithAd);
		NotificationServer.instance.addObserver(gameObject, "ContinueWithCoinsPressedNotification", continueWithCoins);
		NotificationServer.instance.addObserver(gameObject, "DoNotContinuePressedNotification", doNotContinuePressed);
		if(stillInTutorial)
			hidePanelWithName("GameTouchControlPanel");
		string coinsLabelText = LocalizationController.stringForKey("CONTINUE_FOR_FREE");
		string coinsLabelText2 = LocalizationController.stringForKey("CONTINUE_WITH_COINS");
		// The price scales with the score; see calculateContinueCoins.
		int contCoins = calculateContinueCoins();
		
		if(stillInTutorial)
			contCoins = 0;


		// With the tutorial price of 0, the coin button is enabled whenever the wallet is not
		// negative.
		bool continueWithCoinsIsAvailable = (contCoins <= EconomyController.playerWallet());
		// Holds whether a rewarded video is ready. It decides whether the ad banner joins the
		// stack, and only outside the tutorial.
		bool continueErrorIsAvailable = AdNetworkController.instance.isVideoAvailable();

		// defines the stack of banners to show (from top to bottom heirarchically)
		List<string> bannerStack = new List<string>();

		// The tutorial uses the free label. Otherwise the <1> marker in the localized text is
		// replaced with the price, for example 250.
		coinsToContinueLabel.text = (stillInTutorial) ? coinsLabelText : coinsLabelText2.Replace("<1>", contCoins.ToString());
		coinsToContinueValue.text = contCoins.ToString();
		
		if (continueWithCoinsIsAvailable) {
			coinsToContinueButton.interactable = true;
		} else {
			coinsToContinueButton.interactable = false;
		}
		
		// The no-touch banner goes with the GameTouchControlPanel being hidden above, in the
		// tutorial case.
		string normalBanner = (stillInTutorial) ? "ContinueBannerNoTouch" : "ContinueBanner";
		bannerStack.Add(normalBanner);

		if (stillInTutorial) {
			bannerStack.Add("ContinueBannerCoins");
		} else {
			if (continueErrorIsAvailable) {
				bannerStack.Add("ContinueBannerAd");
			}
			// The coin banner and the thermometer are always offered outside the tutorial, whether
			// or not a video is ready.
			bannerStack.Add("ContinueBannerCoins");
			bannerStack.Add("ContinueBannerThermometer");
		}

		// set the banners that show in navigation
		SetContinueBannerNavigation(bannerStack, 0.2f);

		// show banners (bottom-to-top priority selection)
		int index = 1;
		float delay = 0.1f;
		// Shows banners from top to bottom, with delays rising by 0.1 s and slots falling from 1.
		// Outside the tutorial with a video ready, ContinueBanner gets about 0.1 s and slot 1, Ad
		// 0.2 s and slot 0, Coins 0.3 s and slot -1, and Thermometer 0.4 s and slot -2.
		for (int i = 0; i < bannerStack.Count; i++) {
			showPanelWithName(bannerStack[i], delay, index);
			delay += 0.1f;
			index--;
		}
	}

	/// <summary>
	/// Runs after the given delay, so the banners have started showing when
	/// PanelUINavigation.current is read. If there is no current navigation, it only logs.
	/// </summary>
	public void SetContinueBannerNavigation(List<string> panelList, float delay) {
		this.playAfterDelay(delay, () => {
			MDebug.Log("[MENUS] Setting continue banner navigation...");

			PanelUINavigation currentPanel = PanelUINavigation.current;
			if (!currentPanel) {
				MDebug.Log("[MENUS] No current Panel UI Navigation found for continue banner navigation.");
				return;
			}

			List<Selectable> bannerButtonList = new List<Selectable>();

			// Only the first three names are used. In the regular continue with a video ready,
			// that leaves out the thermometer; in the tutorial, both entries are used.
			for (int i = 0; i < panelList.Count && i < 3; i++) {
				PanelMover thePanelMover = GameController.instance.interfacePanels.panelWithName(panelList[i]);
				// Takes the first Button under each panel, inactive ones included. A panel with no
				// button adds nothing, so the list can hold fewer than three entries.
				Selectable buttonToAdd = thePanelMover.GetComponentInChildren<Button>(true);
				MDebug.Log("[MENUS] Selectable found for continue banner '" + panelList[i] + ": " + buttonToAdd);
				if (buttonToAdd) {
					bannerButtonList.Add(buttonToAdd);
				}
			}

			// The previous banner button list is replaced outright.
			currentPanel.bannerButtons = bannerButtonList;
		});
	}

	/// <summary>
	/// Daily-mission version of showContinue, with its own notifications, which
	/// hideDailyMissionContinue releases. It offers the ad or the coin continue, never both.
	/// </summary>
	public void showDailyMissionContinue(){
		worldUI.park();
		NotificationServer.instance.addObserver(gameObject, "DailyMissionContinueWithAdPressedNotification", continueWithAdDailyMission);
		NotificationServer.instance.addObserver(gameObject, "DailyMissionContinueWithCoinsPressedNotification", continueWithCoinsDailyMission);
		NotificationServer.instance.addObserver(gameObject, "DailyMissionDoNotContinuePressedNotification", doNotContinuePressedDailyMission);

		string coinsText2 = LocalizationController.stringForKey("CONTINUE_WITH_COINS");
		// The price comes from objective progress, not the run's score; see
		// calculateDailyMissionContinueCoins.
		int contCoins = calculateDailyMissionContinueCoins();
		bool continueErrorIsAvailable = AdNetworkController.instance.isVideoAvailable();

		// defines the stack of banners to show (from top to bottom heirarchically)
		List<string> bannerStack = new List<string>();

		string dailyMissionProgressBanner = "DailyMissionProgressBanner";
		bannerStack.Add(dailyMissionProgressBanner);

		string normalBanner = "DailyMissionsContinueBanner";
		bannerStack.Add(normalBanner);

		bannerStack.Add("PurpleBackdropTransparent");

		if (continueErrorIsAvailable) {
			bannerStack.Add("ContinueBannerDailyMissionAd");
		} else {
			// The coin texts and the button state are refreshed only in this branch. When a video
			// is ready, they keep whatever values they last had.
			bool continueWithCoinsIsAvailable = (contCoins <= EconomyController.playerWallet());
			coinsToContinueDailyMissionsLabel.text = coinsText2.Replace("<1>", contCoins.ToString());
			coinsToContinueDailyMissionsValue.text = contCoins.ToString();

			if (continueWithCoinsIsAvailable) {
				coinsToContinueDailyMissionsButton.interactable = true;
			} else {
				coinsToContinueDailyMissionsButton.interactable = false;
			}

			bannerStack.Add("ContinueBannerDailyMissionsCoins");
		}

		// The stack starts with the progress banner, the continue banner and the backdrop. Those
		// first three are what SetContinueBannerNavigation keeps. With five entries, the slots run
		// 1, 0, -1, -2, -3 at about 0.1 to 0.5 s.
		bannerStack.Add("DailyMissionContinueBannerThermometer");

		// set the banners that show in navigation
		SetContinueBannerNavigation(bannerStack, 0.2f);
		
		// show banners (bottom-to-top priority selection)
		int index = 1;
		float delay = 0.1f;
		for (int i = 0; i < bannerStack.Count; i++) {
			showPanelWithName(bannerStack[i], delay, index);
			delay += 0.1f;
			index--;
		}
	}

	void defineSpecialCaseValues(){

	}

	/// <summary>
	/// Parks the world UI, optionally recalculates, and shows the current offers. The return value
	/// tells whether OfferController had any offers to show.
	/// </summary>
	public bool showOffers(){
		worldUI.park();

		if(showNewOffers)
			OfferController.instance.calculateOffers();

		// Read before showOffers runs and after any recalculation, so the result matches the set
		// being shown.
		bool didShowOffers = OfferController.instance.hasOffersToShow;
		showNewOffers = false;
		OfferController.instance.showOffers(this);
		return didShowOffers;
	}


	/// <summary>
	/// Resets the activation guard and shows the gift display. Only in play mode does it then move
	/// the logo and other panels out and bring in the currency panels, the gift buttons at 0.2 s
	/// and the activator at 1.2 s.
	/// </summary>
	public void showFreeGift(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		freeGiftHasBeenActivated = false;
		FreeGiftDisplay giftDisplay = FindObjectOfType<FreeGiftDisplay>();
		if(giftDisplay != null)
			giftDisplay.show(true);
		// Outside play mode, the method stops after the gift display is shown.
		if(!Application.isPlaying)
		return;
		GameController.instance.logoMover.moveOut();

		moveOutAllPanels();

		showPanelWithName("CoinsPanel", globalCoinsPanelMenuTime);
		showPanelWithName("TicketsPanel", globalCoinsPanelMenuTime);

		showPanelWithName("FreeGiftButtons", 0.2f);
		showPanelWithName("FreeGiftActivator", 1.2f);
		
		OfferController.instance.checkForWinAPrize();
	}


	public void claimFreeGift(){
		showFreeGift();
	}

	/// <summary>
	/// Grants today's daily reward. Mystery rewards hand over to the mystery controller; coin
	/// rewards show the coins panel and a coin explosion.
	/// </summary>
	public void claimDailyReward(){
        GameController.instance.logoMover.moveOut();

        moveOutAllPanels();

		// Read before dailyRewardDidActivate raises it. With 3 rewards already collected, day 3's
		// reward is granted and the count then becomes 4.
		int numRewards = EconomyController.playerTotalDailyRewards();

		DailyReward todaysReward = EconomyController.instance.rewardForDay(numRewards);

		EconomyController.dailyRewardDidActivate();

        NotificationServer.instance.postNotification("DailyRewardWasCollected");

		OfferController.instance.checkForWinAPrize();
        // UI is handled inside DailyRewardMysteryController - this just starts the mystery animation
        if (todaysReward.isMystery)
        {
			// Without a mystery controller, the reward is still activated and the notification
			// posted, but nothing is shown.
			DailyRewardMysteryController mysteryControl = FindObjectOfType<DailyRewardMysteryController>();
			if(mysteryControl == null)
				return;
			mysteryControl.unlockMystery (todaysReward.mysteryID);
		} else {
			showPanelWithName("coinsPanel", 0.5f);

			BonusCoinExploder bonusExplode = FindObjectOfType<BonusCoinExploder>();
			
			// By here the activation has raised the count, so one is subtracted to seed with the
			// same day number as the reward panel.
			int daysCount = EconomyController.playerTotalDailyRewards() - 1;
			
			if(bonusExplode != null)
				bonusExplode.explodeCoinsWithAmountDisplayAndContinue(todaysReward.tweakedCoinAmount(daysCount.ToString()));
		}
	}

	/// <summary>
	/// The bonus variant adds continue buttons after 1.25 s, so the amount banner is seen first.
	/// </summary>
	public void showBonusMoneyBanner(int amount){
		freeGiftMoneyAmount.text = amount.ToString();
		showPanelWithName("FreeGiftMoney", 0.1f);
		showPanelWithName("BonusCoinContinueButtons", 1.25f);
	}

    public void showFreeGiftMoneyBanner(int amount)
    {
        freeGiftMoneyAmount.text = amount.ToString();
        showPanelWithName("FreeGiftMoney", 0.1f);
    }

	public void showFreeTicketMoneyBanner(int amount)
    {
		freeTicketMoneyAmount.text = amount.ToString();
        showPanelWithName("FreeTicketMoney", 0.1f);
    }

    /// <summary>
    /// Only the first call after showFreeGift acts; repeated taps are ignored until the next gift.
    /// </summary>
    public void freeGiftWasActivated()
    {
		if(freeGiftHasBeenActivated)
			return;
		freeGiftHasBeenActivated = true;
        hidePanelWithName("FreeGiftActivator");
		FreeGiftDisplay giftDisplay = FindObjectOfType<FreeGiftDisplay>();
		if(giftDisplay != null)
			giftDisplay.activateFreeGift();
    }
	
	/// <summary>
	/// Hides the unlock display if one exists, then returns to the game over layout.
	/// </summary>
	public void backFromUnlockDisplay(){
		UnlockDisplayController unLockDisp = FindObjectOfType<UnlockDisplayController>();
		if (unLockDisp != null)
			unLockDisp.hide();

		showOffersFromFreeGift();
	}
	
	/// <summary>
	/// Either prize machine may be absent, and each is hidden only when it exists.
	/// </summary>
	public void backFromWinAPrize(){
		PrizeController coinMachine = PrizeController.coinMachine;
		if (coinMachine != null)
			coinMachine.hidePrizes();
		if(PrizeController.goldenTicketMachine)
			PrizeController.goldenTicketMachine.hidePrizes();

		showOffersFromFreeGift();
	}

	/// <summary>
	/// Same cleanup as backFromWinAPrize, but it ends on the fitout screen with the logo moved back
	/// in at the top.
	/// </summary>
	public void backToFitoutFromWinAPrize(){
		var coinMachine = PrizeController.coinMachine;
		if (coinMachine != null)
			coinMachine.hidePrizes();
		if (PrizeController.goldenTicketMachine)
			PrizeController.goldenTicketMachine.hidePrizes();

		runFitOut();
		GameController.instance.logoMover.moveInAtTop();
	}

	public void backFromFreeGift(){
		FreeGiftDisplay giftDisplay = FindObjectOfType<FreeGiftDisplay>();
		if (giftDisplay != null)
			giftDisplay.hide();

		showOffersFromFreeGift();
	}

	/// <summary>
	/// FreeGiftDidEnd is posted after the return to game over has been requested.
	/// </summary>
	public void continueFromFreeGift(){
		backFromFreeGift();

		NotificationServer.instance.postNotification("FreeGiftDidEnd");
	}
	
	public void continueFromBonusCoins(){
		backFromFreeGift();
	}

	/// <summary>
	/// Clears any pending gift amount, shows the world UI again, and rebuilds the fitout screen
	/// with the top score panel.
	/// </summary>
	public void runFitOut(){
		EconomyController.instance.soonToBeGiftWalletAmount = 0;
		worldUI.show();
		DailyRewardMysteryController.checkForYuley();
		moveOutAllPanels();
		// showGameHUD moves panels out again, then brings in the touch controls and currency
		// panels ahead of the fitout rows.
		showGameHUD(false);
		showFitout();
		showPanelWithName("TopScorePanel", globalScorePanelMenuTime);
	}

    public void swapTopScoreForScore()
    {
		showPanelWithName("ScorePanel", globalScorePanelMenuTime);
        hidePanelWithName("TopScorePanel");
    }

	/// <summary>
	/// Moves everything out, then shows the touch controls after 0.5 s and the currency panels
	/// after 0.1 s.
	/// </summary>
	public void showGameHUD(bool showDailyMissionUI = false){
		moveOutAllPanels();
		showPanelWithName("GameTouchControlPanel", 0.5f);
		showPanelWithName("CoinsPanel", globalCoinsPanelMenuTime);
		showPanelWithName("TicketsPanel", globalCoinsPanelMenuTime);
	}

	/// <summary>
	/// Tells special overlays to show, then brings in the fitout button rows and the finger
	/// animation.
	/// </summary>
	public void showFitout(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldShowNotification");
		showPanelWithName("FitoutTopButtons", 0.2f);
		showPanelWithName("FitoutMiddleButtons", 0.2f);
		showPanelWithName("FingerAnimation", 0.3f);
		showPanelWithName("FitoutBottomButtons", 0.2f);
	}

	/// <summary>
	/// Returns to character selection, clearing the carousel flag, when the prizes were opened from
	/// the carousel. Otherwise it returns to the fitout screen.
	/// </summary>
	public void backFromPrizes(){
		PrizeMachineChoice.instance.Hide();
		if (PrizeController.visitedPrizesFromCarousel) {
			PrizeController.visitedPrizesFromCarousel = false;
			FindObjectOfType<CharacterSelectionController>().show();

		} else {
			GameController.instance.showFitOutScreen();
		}
	}
	
	public void backFromOptions(){
		showOffersFromFreeGift();
	}

	public void backToFitoutFromOptions(){
		moveOutAllPanels();
		runFitOut();
	}

	public void backFromDailyMissions(){
		moveOutAllPanels();
		showFitoutAfterRestart();
	}

	public void backFromDailyMissionsDetail(){
		hidePanelWithName("DailyMissionDetailBackButton");
		hidePanelWithName("DailyMissionDetailPanel");
		showPanelWithName("DailyMissionsBackButton", 0.1f);
	}

	public void backFromAchievenents(){
		// Ignored while AchievementsPanel is showing rewards.
		if(AchievementsPanel.showingRewards)
			return;
		moveOutAllPanels();
		showFitoutAfterRestart();
	}

	/// <summary>
	/// Whether the game-over back button is showing tells a leaderboard opened from game over apart
	/// from one opened from fitout. showInGameLeaderboardFromGameOver shows that button.
	/// </summary>
	public void backFromLeaderboard(){
		if (GameController.instance.interfacePanels.panelIsShowing("LeaderboardFromGameOverBackButton")) {
			// this leaderboard was opened from game over
			backToGameOverFromLeaderboard();
			return;
		}

		moveOutAllPanels();
		showFitoutAfterRestart();
	}

	public void backToGameOverFromLeaderboard(){
		showOffersFromFreeGift();
	}

	/// <summary>
	/// Leaves the language or video screen for the options variant last visited.
	/// </summary>
	public void backFromLanguages(){
		if(!videoOptions)
			videoOptions = GameController.instance.interfacePanels.panelWithName("VideoOptions").GetComponentInChildren<VideoOptions>(true);
		// When VideoOptions reports unapplied changes, this returns and the screen stays, so the
		// exit goes through closeVideoOptionsFromPrompt instead.
		if(videoOptions.CheckForUnappliedOptions())
			return;
        // The pink backdrop's next move-out is skipped, so it survives the move-out inside the
        // options methods. It is then requested again at 0.4 s.
        suppressPanelNextMoveOut("PinkBackdrop");
        if (visitedOptionsFromFitout) {
            showOptionsFromFitout();
        }
        else {
            showOptions();
        }
        
        showPanelWithName("PinkBackdrop", 0.4f);
	}

	/// <summary>
	/// Applies the changes only when asked, then returns to the options variant last visited, the
	/// same way backFromLanguages does.
	/// </summary>
	public void closeVideoOptionsFromPrompt(bool apply){
		if(!videoOptions)
			videoOptions = GameController.instance.interfacePanels.panelWithName("VideoOptions").GetComponentInChildren<VideoOptions>(true);
		if(apply)
			videoOptions.Apply();
        suppressPanelNextMoveOut("PinkBackdrop");
		if(visitedOptionsFromFitout)
			showOptionsFromFitout();
		else
			showOptions();

        showPanelWithName("PinkBackdrop", 0.4f);
	}

	public void backFromCredits(){

		if(visitedOptionsFromFitout)
			showOptionsFromFitout();
		else
			showOptions();
	}

	/// <summary>
	/// Returns to the options variant last visited, then saves the economy data.
	/// </summary>
	public void backFromDifficulty(){

		if(visitedOptionsFromFitout)
			showOptionsFromFitout();
		else
			showOptions();
		EconomyController.save();	
	}

	public void backFromGameOverDifficulty(){
		showFitoutAfterRestart();
	}

	/// <summary>
	/// Hides the detail panel and its back button and brings back the list's back button. The
	/// difficulty panel itself stays on screen.
	/// </summary>
	public void backFromDifficultyDetail(){
		hidePanelWithName("DifficultyDetailPanel");
		hidePanelWithName("DifficultyDetailBackButton");
		showPanelWithName("DifficultyBackButton", 0.1f);
	}

    /// <summary>
    /// Both methods forward to the named PanelMover and do nothing for an unknown name. They skip
    /// only that panel's next move, for example to keep a backdrop in place through
    /// moveOutAllPanels.
    /// </summary>
    public void suppressPanelNextMoveIn(string panelName){
        PanelMover mover = GameController.instance.interfacePanels.panelWithName(panelName);
        if(mover)
            mover.suppressNextMoveIn();
    }

    public void suppressPanelNextMoveOut(string panelName){
        PanelMover mover = GameController.instance.interfacePanels.panelWithName(panelName);
        if(mover)
            mover.suppressNextMoveOut();
    }

    public void replayCurrentMission(){
		GameController.instance.replayMission();
	}
	
	public void fromDailyMissionFailScreen(){
		GameController.instance.ClearGame();

		// In full widescreen, the player is also moved back to the fitout position before the
		// missions list opens.
		if(DebugSettings.fullWidescreenIsOn){
		GameController.instance.player.playerMovement.movePlayerToFitout(null);
		}
		showDailyMissionsFromMissionEnd();
	}
	
	public void fromDailyMissionCompleteScreen(){
		GameController.instance.ClearGame();
		showDailyMissionsFromMissionEnd();
	}

    #region What's New

    /// <summary>
    /// Closing What's New restores the top fitout buttons and posts CheckForTicketConversion.
    /// </summary>
    public void backFromWhatsNew()
    {
		hidePanelWithName("WhatsNewPanel");
		showPanelWithName("FitoutTopButtons", 0.1f);

		NotificationServer.instance.postNotification("CheckForTicketConversion");
	}

	#endregion


    #region PANEL SHOW/HIDE FUNCTIONS

    /// <summary>
    /// The pink backdrop's next move-out is skipped, so it stays through moveOutAllPanels, and the
    /// show call after it only requests it again.
    /// </summary>
    public void showLanguages(){
        suppressPanelNextMoveOut("PinkBackdrop");
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
        
		moveOutAllPanels();
		showPanelWithName("PinkBackdrop", 0.2f);
		showPanelWithName("LanguagesPanel", 0.25f);
		showPanelWithName("LanguageBackButton", globalBackButtonMenuTime);
	}
	
	public void hideLanguages(){
		hidePanelWithName("LanguagesPanel");
		hidePanelWithName("LanguageBackButton");

        // Makes the options screen reopen over the current panels instead of moving everything
        // out.
        suppressMoveOut = true;

        if (visitedOptionsFromFitout) {
			showOptionsFromFitout();
		} else {
			showOptions();
		}
	}

	public void showDebugStatus(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		
		moveOutAllPanels();

		showPanelWithName("BlueBackdrop", 0.1f);
		showPanelWithName("DebugStatusPanel", 0.2f);
		showPanelWithName("CreditsBackButton", globalBackButtonMenuTime);
	}

	/// <summary>
	/// Each dev panel requires the showQAPanel flag; without it, the press does nothing.
	/// </summary>
	public void showDevOptions(){
		if (EnvironmentController.boolForKey("showQAPanel")) {
			suppressPanelNextMoveOut("PinkBackdrop");
			moveOutAllPanels();
			showPanelWithName("PinkBackdrop", 0.1f);
			showPanelWithName("DebugOptionsPanel", 0.1f);
			showPanelWithName("DebugOptionsBackButton", globalBackButtonMenuTime);
		}
	}
	
	public void backFromDevOptions(){
        suppressPanelNextMoveOut("PinkBackdrop");
        if (visitedOptionsFromFitout){
			showOptionsFromFitout();
		} else {
			showOptions();
		}
	}

	/// <summary>
	/// The further dev panels share one back button, which returns to the dev options list.
	/// </summary>
	public void backFromFurtherDevOptions(){
		showDevOptions();
	}

	public void showDevCoinOptions(){
		if (EnvironmentController.boolForKey("showQAPanel")) {
			suppressPanelNextMoveOut("PinkBackdrop");
			moveOutAllPanels();
			showPanelWithName("PinkBackdrop", 0.1f);
			showPanelWithName("DebugCoinsPanel", 0.1f);
			showPanelWithName("DebugFurtherOptionsBackButton", globalBackButtonMenuTime);
		}
	}

	public void showDevTicketOptions(){
		if (EnvironmentController.boolForKey("showQAPanel")) {
			suppressPanelNextMoveOut("PinkBackdrop");
			moveOutAllPanels();
			showPanelWithName("PinkBackdrop", 0.1f);
			showPanelWithName("DebugTicketsPanel", 0.1f);
			showPanelWithName("DebugFurtherOptionsBackButton", globalBackButtonMenuTime);
		}
	}

	public void showDevXpOptions(){
		if (EnvironmentController.boolForKey("showQAPanel")) {
			suppressPanelNextMoveOut("PinkBackdrop");
			moveOutAllPanels();
			showPanelWithName("PinkBackdrop", 0.1f);
			showPanelWithName("DebugXpPanel", 0.1f);
			showPanelWithName("DebugFurtherOptionsBackButton", globalBackButtonMenuTime);
		}
	}
	
	public void showDevTimeOptions(){
		if (EnvironmentController.boolForKey("showQAPanel")) {
			suppressPanelNextMoveOut("PinkBackdrop");
			moveOutAllPanels();
			showPanelWithName("PinkBackdrop", 0.1f);
			showPanelWithName("DebugTimePanel", 0.1f);
			showPanelWithName("DebugFurtherOptionsBackButton", globalBackButtonMenuTime);
		}
	}

	public void showCredits(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");

        moveOutAllPanels();

		showPanelWithName("BlueBackdrop", 0.1f);
		showPanelWithName("CreditsPanel", 0.2f);
		// The back button matches how options were reached, so leaving credits returns to the same
		// place.
		if (visitedOptionsFromFitout) {
			showPanelWithName("CreditsBackButtonToFitout", globalBackButtonMenuTime);
		} else {
			showPanelWithName("CreditsBackButton", globalBackButtonMenuTime);
		}
	}

	public void showDifficulties(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
        moveOutAllPanels();

		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("DifficultyPanel", 0.2f);
		showPanelWithName("DifficultyBackButton", globalBackButtonMenuTime);
	}

	/// <summary>
	/// Same as showDifficulties, but with the back button that leads to backFromGameOverDifficulty.
	/// </summary>
	public void showDifficultiesFromGameOver(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		moveOutAllPanels();

		
		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("DifficultyPanel", 0.2f);
		showPanelWithName("DifficultyFromGameOverBackButton", globalBackButtonMenuTime);
	}

	public void showFireModes(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		moveOutAllPanels();
		
		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("FireModePanel", 0.2f);
		showPanelWithName("FireModeBackButton", globalBackButtonMenuTime);

		// Records, as a player string, that fire modes have been opened.
		EconomyController.setPlayerStringForKey("HasUsedFireModes", "Yes");
	}

	/// <summary>
	/// Shows the daily mission success screen, then adds optional banners based on the current
	/// character and the ticket balance.
	/// </summary>
	public void showDailyMissionCompleteScreen(){
		showPanelWithName("DailyMissionCompleteButtons", 0f);
		showPanelWithName("DailyMissionsCompleteBanner", 0.1f);
		showPanelWithName("DailyMissionsTicketImageBanner", 0.1f);
		showPanelWithName("DailyMissionProgressBanner", 0.1f);
		showPanelWithName("PurpleBackdropTransparent", 0f);

		string HeadId = GameController.instance.currentCharacterKey;
		// A locked character gets the unlock banner when it can be purchased, and the secret
		// banner when it cannot.
		if(!EconomyController.itemIsUnlocked(HeadId)){
			if(GameController.instance.specials.characterSettings[HeadId].canBePurchased()){
				showPanelWithName("DailyMissionsUnlockCharacterBanner", 0.1f);
			} else {
				showPanelWithName("DailyMissionsSecretCharacterBanner", 0.1f);
			}
		}

		// The win-prize banner appears when the golden tickets cover the configured machine price,
		// with equal counting as enough.
		int numberOfTickets = EnvironmentController.intForKey("priceToUseTicketMachine");
		if(EconomyController.playerGoldenTickets() >= numberOfTickets)
			showPanelWithName("DailyMissionsWinPrizeBanner", 0.1f);
	}

	public void showDailyMissionFailedScreen(){
		showPanelWithName("DailyMissionFailedButtons", 0f);
		showPanelWithName("DailyMissionsFailScreen", 0.1f);
		showPanelWithName("DailyMissionProgressBanner", 0.1f);
	}

	#endregion

	#region OPTIONS

	/// <summary>
	/// DirectControl defaults to 1, so a player who never chose is shown as using direct control.
	/// </summary>
	private void updateControlDisplay(){
		if (PlayerPrefs.GetInt("DirectControl", 1) == 1)
		{
			changeToRelativeButton.SetActive(true);
			directControlLabel.SetActive(true);
			changeToDirectButton.SetActive(false);
			relativeControlLabel.SetActive(false);
		}
		else
		{
			changeToRelativeButton.SetActive(false);
			directControlLabel.SetActive(false);
			changeToDirectButton.SetActive(true);
			relativeControlLabel.SetActive(true);
		}
	}

	/// <summary>
	/// CameraShakeEnabled defaults to 1, so shake reads as on until it is turned off.
	/// </summary>
	private void updateShakeDisplay(){

		bool yesNo = PlayerPrefs.GetInt("CameraShakeEnabled",1).parseBool();
		if(yesNo)
		{
			shakeIsOnButton.SetActive(true);
			shakeIsOnLabel.SetActive(true);
			shakeIsOffButton.SetActive(false);
			shakeIsOffLabel.SetActive(false);
		}
		else
		{
			shakeIsOnButton.SetActive(false);
			shakeIsOnLabel.SetActive(false);
			shakeIsOffButton.SetActive(true);
			shakeIsOffLabel.SetActive(true);
		}
	}

	private void updateGoldModeDisplay(){
		goldModeBanner.SetActive(false);
	}

	private void updateRemoveAdsDisplay(){
		
		// The banner is hidden if any of these hold: legacy removal, an owned ad-removal purchase,
		// a PC build, or a biller that is not ready. It therefore appears only once the biller is
		// ready and no removal applies.
		bool playerHasRemovedAds = EconomyController.playerHasLegacyAdRemoval() || EconomyController.playerOwnsAdRemovalIAP() || EnvironmentController.isPCversion() || !EconomyController.instance.billerIsReady;
		removeAdsBanner.SetActive(!playerHasRemovedAds);

	}

	/// <summary>
	/// The preference defaults to 2, which falls to the final branch and shows high. Any other
	/// unlisted value also shows high.
	/// </summary>
	private void updateExplosionQualityDisplay(){
		if (PlayerPrefs.GetInt("ExplosionQuality", 2) == 0)
		{
			explosionQualityLowButton.SetActive(true);
			explosionQualityMedButton.SetActive(false);
			explosionQualityHighButton.SetActive(false);
			explosionQualityOffButton.SetActive(false);
		}
		else if (PlayerPrefs.GetInt("ExplosionQuality", 2) == 1)
		{
			explosionQualityMedButton.SetActive(true);
			explosionQualityHighButton.SetActive(false);
			explosionQualityLowButton.SetActive(false);
			explosionQualityOffButton.SetActive(false);
		}
		else if (PlayerPrefs.GetInt("ExplosionQuality", 2) == 3)
		{
			explosionQualityOffButton.SetActive(true);
			explosionQualityHighButton.SetActive(false);
			explosionQualityLowButton.SetActive(false);
			explosionQualityMedButton.SetActive(false);
		}
		else
		{
			explosionQualityHighButton.SetActive(true);
			explosionQualityLowButton.SetActive(false);
			explosionQualityMedButton.SetActive(false);
			explosionQualityOffButton.SetActive(false);
		}
	}

	/// <summary>
	/// A level outside the four known values leaves the buttons as they were and logs an error.
	/// </summary>
	private void updateDifficultyDisplay(){
		DifficultyLevel currentDifficulty = DifficultyController.instance.currentDifficulty;
		if(currentDifficulty == DifficultyLevel.Easy){
			difficultyEasyButton.SetActive(true);
			difficultyMediumButton.SetActive(false);
			difficultyHardButton.SetActive(false);
			difficultyExtremeButton.SetActive(false);
		} else if(currentDifficulty == DifficultyLevel.Medium){
			difficultyEasyButton.SetActive(false);
			difficultyMediumButton.SetActive(true);
			difficultyHardButton.SetActive(false);
			difficultyExtremeButton.SetActive(false);
		} else if(currentDifficulty == DifficultyLevel.Hard){
			difficultyEasyButton.SetActive(false);
			difficultyMediumButton.SetActive(false);
			difficultyHardButton.SetActive(true);
			difficultyExtremeButton.SetActive(false);
		} else if(currentDifficulty == DifficultyLevel.Extreme){
			difficultyEasyButton.SetActive(false);
			difficultyMediumButton.SetActive(false);
			difficultyHardButton.SetActive(false);
			difficultyExtremeButton.SetActive(true);
		} else {
			MDebug.LogError("[MenuController] Somehow the difficulty level is different to what's on the difficulty buttons.");
		}
	}

    private void updateSensitivityDisplay() {
        float sensitivity = EconomyController.playerFloatForKey("controllerSensitivity", 1.0f);
        // Out-of-range values are replaced rather than clamped: a stored 2.0 shows as 1.0, not
        // 1.55.
        if (sensitivity < 0.45f || sensitivity > 1.55f) sensitivity = 1.0f;
        sensitivitySlider.value = sensitivity;
    }

	/// <summary>
	/// Refreshes the shake, control and explosion displays, then shows the daily reward panels over
	/// the pink backdrop.
	/// </summary>
	public void showDailyRewards(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");		
		updateShakeDisplay();
		updateControlDisplay();
		updateExplosionQualityDisplay();
		
		moveOutAllPanels();

		showPanelWithName("PinkBackdrop", 0.1f);
		showPanelWithName("DailyRewardPanel", 0.1f);
		showPanelWithName("DailyRewardButtons", 0.1f);
	}

	/// <summary>
	/// Refreshes every option display from stored values before showing, so the panel reflects
	/// changes made elsewhere.
	/// </summary>
	public void showOptions(){
		visitedOptionsFromFitout = false;
		
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		NotificationServer.instance.postNotification("SoundOptionButtonsShouldShow");
		updateShakeDisplay();
		updateGoldModeDisplay();
		updateRemoveAdsDisplay();
		updateControlDisplay();
		updateExplosionQualityDisplay();
		updateDifficultyDisplay();
        updateSensitivityDisplay();

        // Consumes the one-shot flag set by hideLanguages or hideAdCacheConfirmation.
        if (!suppressMoveOut){
            moveOutAllPanels();
        }

        suppressMoveOut = false;

		showPanelWithName("PinkBackdrop", 0.1f);
		showPanelWithName("OptionsPanel", 0.1f);
		showPanelWithName("OptionsBackButton", globalBackButtonMenuTime);
	}

	/// <summary>
	/// Identical to showOptions, except it marks the fitout route and uses the back button that
	/// returns to fitout.
	/// </summary>
	public void showOptionsFromFitout(){
		visitedOptionsFromFitout = true;
		
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		NotificationServer.instance.postNotification("SoundOptionButtonsShouldShow");
		updateShakeDisplay();
		updateGoldModeDisplay();
		updateRemoveAdsDisplay();
		updateControlDisplay();
		updateExplosionQualityDisplay();
		updateDifficultyDisplay();
        updateSensitivityDisplay();

        if (!suppressMoveOut) {
            moveOutAllPanels();
        }

        suppressMoveOut = false;

		showPanelWithName("PinkBackdrop", 0.1f);
		showPanelWithName("OptionsPanel", 0.1f);
		showPanelWithName("OptionsBackButtonToFitout", globalBackButtonMenuTime);
	}

    /// <summary>
    /// Reuses the to-fitout options back button.
    /// </summary>
    public void showMoreGames()
    {
        moveOutAllPanels();

        showPanelWithName("PinkBackdrop", 0.1f);
        showPanelWithName("MoreGamesPanel", 0.1f);
        showPanelWithName("OptionsBackButtonToFitout", globalBackButtonMenuTime);
    }

    /// <summary>
    /// Video options share LanguageBackButton with the languages screen. That button leads to
    /// backFromLanguages and its unapplied-changes check.
    /// </summary>
    public void showVideoOptions(){
        suppressPanelNextMoveOut("PinkBackdrop");
        NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");

		moveOutAllPanels();
		showPanelWithName("PinkBackdrop", 0.1f);
		showPanelWithName("VideoOptions", 0.15f);
		showPanelWithName("LanguageBackButton", globalBackButtonMenuTime);
	}

    public void showKeyboardControls()
    {
        suppressPanelNextMoveOut("PinkBackdrop");
        NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");

		moveOutAllPanels();
        showPanelWithName("PinkBackdrop", 0.1f);
        showPanelWithName("KeyboardControls", 0.15f);
        showPanelWithName("LanguageBackButton", globalBackButtonMenuTime);
    }

	/// <summary>
	/// Full widescreen uses the fullscreen polaroid banner. Either banner appears together with the
	/// dark drop at the same delay.
	/// </summary>
	public void showSharePolaroidPanel(float delay){

		showPanelWithName("darkDrop", delay);
		if(DebugSettings.fullWidescreenIsOn){
			showPanelWithName("Fullscreen DeathPolaroidBanner", delay);
		} else {
			showPanelWithName("DeathPolaroidBanner", delay);
		}
	}

	/// <summary>
	/// Hides both polaroid variants and both skip buttons, then continues through skipDeathPressed,
	/// which starts the mystery box machine only when fromHighScore is true.
	/// </summary>
	public void hideSharePolaroidPanel(bool fromHighScore = false){
		hidePanelWithName("DeathPolaroidBanner");
		hidePanelWithName("Fullscreen DeathPolaroidBanner");
		hidePanelWithName("darkDrop");
		hidePanelWithName("SkipDeathPhoto");
		hidePanelWithName("SkipDeathPhotoHighScore");

		skipDeathPressed(fromHighScore);
	}

    public void showSupportDataPanel() {
        showPanelWithName("supportDarkDrop", 0.0f);
        showPanelWithName("SupportDataPanel", 0.1f);
    }

	public void showAdCacheConfirmation() {
		moveOutAllPanels();
		showPanelWithName("PinkBackdrop", 0.1f);
		showPanelWithName("ClearAdCacheConfirmationPanel", 0.15f);
	}

	/// <summary>
	/// Like hideLanguages, it returns to options without moving the remaining panels out.
	/// </summary>
	public void hideAdCacheConfirmation() {
		hidePanelWithName("ClearAdCacheConfirmationPanel");

        suppressMoveOut = true;

        if (visitedOptionsFromFitout) {
			showOptionsFromFitout();
		} else {
			showOptions();
		}
	}

	public void shareThisPolaroid(SharePolariod thePolaroid){
		GameController.instance.shareSuppliedPolaroid(thePolaroid);
	}

	public void showShareFailPanel(float delay = 0){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("ShareErrorPanel", delay);
	}

	public void showNoSpaceFailPanel(float delay = 0){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("ShareSpaceErrorPanel", delay);
	}

	public void showNoSaveSpaceFailPanel(float delay){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("SaveSpaceErrorPanel", delay);
	}

	public void showRedeemErrorPanel(float delay = 0){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("RedeemErrorPanel", delay);
	}
	
	public void showRedeemAlreadyClaimedPanel(float delay = 0){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("RedeemAlreadyClaimed", delay);
	}
    
	public void showRedeemSuccessPanel(float delay = 0){
		showPanelWithName("darkDrop", delay);
		showPanelWithName("RedeemSuccessPanel", delay);
	}

	public void hideShareFailPanel(){
		hidePanelWithName("ShareErrorPanel");
		hidePanelWithName("darkDrop");
	}

	public void showLocalNotificationsPanel(float delay){
		// The dark drop is requested 0.1 s before the panel, so a delay of 0.3 gives 0.2 s for the
		// drop and 0.3 s for the panel.
		showPanelWithName("darkDrop", delay - 0.1f);
		showPanelWithName("LocalNotificationsPanel", delay);
	}

	public void hideLocalNotificationsPanel(){
		hidePanelWithName("LocalNotificationsPanel");
		hidePanelWithName("darkDrop");
	}

	/// <summary>
	/// Hides every regular continue banner, shows the world UI again, and unregisters the three
	/// press notifications that showContinue added.
	/// </summary>
	public void hideContinue(){

        hidePanelWithName("ContinueBanner");
        hidePanelWithName("ContinueBannerNoTouch");
        hidePanelWithName("ContinueBannerAd");
        hidePanelWithName("ContinueBannerCoins");
        hidePanelWithName("ContinueBannerThermometer");
        hidePanelWithName("ContinueQuestProgressBanner");

		worldUI.show();
		NotificationServer.instance.removeObserver(gameObject, "ContinueWithAdPressedNotification");
		NotificationServer.instance.removeObserver(gameObject, "ContinueWithCoinsPressedNotification");
		NotificationServer.instance.removeObserver(gameObject, "DoNotContinuePressedNotification");
	}

	/// <summary>
	/// Also removes the transparent purple backdrop that the daily mission stack shows.
	/// </summary>
	public void hideDailyMissionContinue(){

		hidePanelWithName("ContinueBanner");
		hidePanelWithName("ContinueBannerNoTouch");
		hidePanelWithName("ContinueBannerDailyMissionAd");
		hidePanelWithName("ContinueBannerDailyMissionsCoins");
		hidePanelWithName("DailyMissionContinueBannerThermometer");
		hidePanelWithName("ContinueQuestProgressBanner");
		hidePanelWithName("PurpleBackdropTransparent");

		worldUI.show();
		NotificationServer.instance.removeObserver(gameObject, "DailyMissionContinueWithAdPressedNotification");
		NotificationServer.instance.removeObserver(gameObject, "DailyMissionContinueWithCoinsPressedNotification");
		NotificationServer.instance.removeObserver(gameObject, "DailyMissionDoNotContinuePressedNotification");
	}

	/// <summary>
	/// The high and good score screens differ only in their banner. Each fires confetti when a coin
	/// machine exists, then shows the flash, the skip button, and the polaroid variant for the
	/// screen mode at 0.5 s.
	/// </summary>
	public void showHighScore(){
		moveOutAllPanels();

		PrizeController coinMachine = PrizeController.coinMachine;
		if (coinMachine != null)
			coinMachine.startConfettiCloud();

        showPanelWithName("CameraFlashPanel", 0.1f);
		showPanelWithName("HighScoreBanner", 0.1f);
		showPanelWithName("SkipDeathPhotoHighScore", 0.1f);
        
		if(DebugSettings.fullWidescreenIsOn){
			showPanelWithName("Fullscreen DeathPolaroidBanner", 0.5f);
		} else {
			showPanelWithName("DeathPolaroidBanner", 0.5f);
		}
	}

	public void showGoodScore(){
		moveOutAllPanels();
		
		PrizeController coinMachine = PrizeController.coinMachine;
		if (coinMachine != null)
			coinMachine.startConfettiCloud();
		showPanelWithName("CameraFlashPanel", 0.1f);
		showPanelWithName("GoodScoreBanner", 0.1f);
		showPanelWithName("SkipDeathPhotoHighScore", 0.1f);
		
		if(DebugSettings.fullWidescreenIsOn){
			showPanelWithName("Fullscreen DeathPolaroidBanner", 0.5f);
		} else {
			showPanelWithName("DeathPolaroidBanner", 0.5f);
		}
	}
	
	
	public void showAchievements(){
		moveOutAllPanels();
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("AchievementsPanel", 0.1f);
		showPanelWithName("AchievementsBackButton", 0.1f);
	}

	public void showInGameLeaderboard(){
		moveOutAllPanels();
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("LeaderboardPanel", 0.1f);
		showPanelWithName("LeaderboardBackButton", 0.1f);
	}

	public void showInGameLeaderboardFromGameOver(){
		moveOutAllPanels();
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
		showPanelWithName("OrangeBackdrop", 0.1f);
		showPanelWithName("LeaderboardPanel", 0.1f);
		showPanelWithName("LeaderboardFromGameOverBackButton", 0.1f);
	}

	public void showDailyMissions(){
		moveOutAllPanels();
		PrizeMachineChoice.instance.Hide();
		showPanelWithName("CoinsPanel", 0.1f);
		showPanelWithName("TicketsPanel", 0.1f);
		showPanelWithName("PurpleBackdrop", 0.1f);
		showPanelWithName("DailyMissionsPanel", 0.1f);
		showPanelWithName("DailyMissionsBackButton", 0.1f);
	}

	/// <summary>
	/// The flag is set before the panel opens, so the list opens on the mission just played.
	/// </summary>
	public void showDailyMissionsFromMissionEnd(){
		DailyMissionsPanel.instance.openOnLastDisplayedMission = true;
		showDailyMissions();
	}

	public void showDailyMissionsOfflinePopup(){
		showPanelWithName("DailyMissionsOfflinePopup", 0.1f);
		showPanelWithName("DarkDrop", 0.1f);
	}

	public void hideDailyMissionsOfflinePopup(){
		hidePanelWithName("DailyMissionsOfflinePopup");
		hidePanelWithName("DarkDrop");
		moveOutAllPanels();
		showFitoutAfterRestart();
	}

	public void hideDailyMissions(){
		hidePanelWithName("PinkBackdrop");
		hidePanelWithName("DailyMissionsPanel");
		hidePanelWithName("DailyMissionsBackButton");
	}

	#endregion

	/// <summary>
	/// Keeps the transparent purple backdrop through the move-out, then hands over to the score
	/// machine.
	/// </summary>
	public void doNotContinuePressed(){
		MDebug.Log("DO NOT CONTINUE PRESSED");
		suppressPanelNextMoveOut("PurpleBackdropTransparent");
		moveOutAllPanels();

		GameController.instance.startScoreMachine();
	}

	/// <summary>
	/// The price is the score times the configured coins per point.
	/// </summary>
	public int calculateContinueCoins(){
		float coinsToContinueScale = EnvironmentController.floatForKey ("coins per point to continue");
		int playerScore = EconomyController.playerScore();
		// Mathf.RoundToInt sends halves to the even integer. A score of 1234 at 0.5 costs 617, and
		// 1235 at 0.5 gives 617.5, which rounds to 618.
		int contCoins = Mathf.RoundToInt(playerScore * coinsToContinueScale);
		return contCoins;
	}

	/// <summary>
	/// The price is the whole percent of the objective reached, multiplied by the configured coins
	/// per percent.
	/// </summary>
	public int calculateDailyMissionContinueCoins(){
		int coinsPerPercentageToContinue = EnvironmentController.intForKey ("coinsPerPercentageToContinue");

		Objective currentObjective = ObjectiveController.instance.currentObjective;
		int goalScore = currentObjective.goalScore;

		int playerCurrentObjectiveScore = ObjectiveController.instance.objectiveCurrentScore;

		float playerCompletionPercentage = (float)playerCurrentObjectiveScore / (float)goalScore;

		// The cast truncates toward zero. 25 of 100 gives 25 percent, so 4 coins per percent costs
		// 100. 1 of 3 gives 33 percent, with the fraction dropped.
		int intCompletionPercentage = (int)(playerCompletionPercentage * 100);

		int coinsToContinue = intCompletionPercentage * coinsPerPercentageToContinue;

		return coinsToContinue;
	}
	
	/// <summary>
	/// Like doNotContinuePressed, but it reports a failed daily mission instead of starting the
	/// score machine.
	/// </summary>
	public void doNotContinuePressedDailyMission(){
		MDebug.Log("DO NOT CONTINUE PRESSED");
		suppressPanelNextMoveOut("PurpleBackdropTransparent");
		moveOutAllPanels();
		GameController.instance.playerDidFailDailyMission();
	}

	public void continueWithCoins(){
		// The price is worked out again at press time from the current score (free in the tutorial,
		// as showContinue offers it), and the wallet is debited with no new affordability check here.
		int contCoins = GameController.instance.shouldShowTutorial() ? 0 : calculateContinueCoins();
		// The continue is counted before the wallet changes. Incrementing the wallet by the
		// negative price is the debit.
		EconomyController.incrementContinuesPurchasedPerSession();
		EconomyController.incrementWallet(-contCoins);
		
		// hideContinue runs before play resumes, which releases the press notifications and shows
		// the world UI again.
		hideContinue();
		if(EnvironmentController.boolForKey("developmentBuild"))
			DebugStatusController.pushConsoleLine("[PLAYER] Continue with coins");
		GameController.instance.startContinue();
		showPanelWithName("PauseButtonPanel", 1f);
	}

	/// <summary>
	/// The banners close before the video plays, and play resumes only in continueAdDidComplete.
	/// </summary>
	public void continueWithAd(){
		hideContinue();
		NotificationServer.instance.postNotification("VideoAdWillShowNotification");
		showPanelWithName("darkDropAds", 0f);
		if(EnvironmentController.boolForKey("autoplay is active")){
			showPanelWithName("PregameLoadScreen", 0f);
		}
		MDebug.Log("CONTINUE WITH AD!");
		// continueAdDidComplete is handed over as the reward callback, with DefaultRewardedVideo
		// as the placement name.
		AdNetworkController.instance.showVideoAd(continueAdDidComplete, "DefaultRewardedVideo");
		// The pause button is requested with a 1 s delay right away, not after the ad.
		showPanelWithName("PauseButtonPanel", 1f);
	}

	/// <summary>
	/// Callback from the rewarded video. It saves first, records the segment and the ad counts,
	/// removes the ad cover, starts the countdown and resumes from pause.
	/// </summary>
	public void continueAdDidComplete(int currencyEarned){
		MDebug.Log("continueAdDidComplete!");
		EconomyController.save();

		SegmentController.setPlayerInSegment(PlayerSegment.continueAdWatcher);
		SegmentController.watchedContinueAd();

		hidePanelWithName("darkDropAds");
		if(EnvironmentController.boolForKey("autoplay is active")){
			hidePanelWithName("PregameLoadScreen");
		}
		NotificationServer.instance.postNotification("VideoAdWasCompletedNotification");
		showPanelWithName("ThreeTwoOneCountdown", 0f);
		if(EnvironmentController.boolForKey("developmentBuild"))
			DebugStatusController.pushConsoleLine("[PLAYER] Continue with Ad");
		EconomyController.incrementAdsPerSession();
		EconomyController.incrementContinuesWithAdsPerSession();
		GameController.instance.startContinueFromPause();
	}

	/// <summary>
	/// The price is recomputed at press time from current progress. Both GameController continue
	/// calls are made; this path passes false and the ad path passes true.
	/// </summary>
	public void continueWithCoinsDailyMission(){
		int contCoins = calculateDailyMissionContinueCoins();
		EconomyController.incrementContinuesPurchasedPerSession();
		EconomyController.incrementWallet(-contCoins);
		
		hideDailyMissionContinue();
		if(EnvironmentController.boolForKey("developmentBuild"))
			DebugStatusController.pushConsoleLine("[PLAYER] Continue with coins");
		GameController.instance.startContinue();
		GameController.instance.startContinueDailyMission(false);
		
		showPanelWithName("PauseButtonPanel", 1f);
		// The mission date is sent to analytics as day/month/two-digit year, with the payment type
		// as the last argument.
		ShootySkiesAnalyticsController.instance.logEventMissionContinueAccepted(DailyMissionController.instance.currentDailyMission.quest, DailyMissionController.instance.currentDailyMission.date.ToString("dd/MM/yy"), "coin");
	}
	
	public void continueWithAdDailyMission(){
		hideDailyMissionContinue();
		NotificationServer.instance.postNotification("VideoAdWillShowNotification");
		showPanelWithName("darkDropAds", 0f);
		if(EnvironmentController.boolForKey("autoplay is active")){
			showPanelWithName("PregameLoadScreen", 0f);
		}
		MDebug.Log("CONTINUE WITH AD!");
		AdNetworkController.instance.showVideoAd(continueAdDailyMissionDidComplete, "DailyMissionsContinue");
		showPanelWithName("PauseButtonPanel", 1f);
		ShootySkiesAnalyticsController.instance.logEventMissionContinueAccepted(DailyMissionController.instance.currentDailyMission.quest, DailyMissionController.instance.currentDailyMission.date.ToString("dd/MM/yy"), "ad");
	}
	
	/// <summary>
	/// Mirrors continueAdDidComplete with the daily mission segment, and resumes only through
	/// startContinueDailyMission(true).
	/// </summary>
	public void continueAdDailyMissionDidComplete(int currencyEarned){
		MDebug.Log("continueAdDidComplete!");
		EconomyController.save();

		SegmentController.setPlayerInSegment(PlayerSegment.dailyMissionsContinueAdWatcher);
		SegmentController.watchedDailyMissionsContinueAd();

		hidePanelWithName("darkDropAds");
		if(EnvironmentController.boolForKey("autoplay is active")) {
			hidePanelWithName("PregameLoadScreen");
		}
		NotificationServer.instance.postNotification("VideoAdWasCompletedNotification");
		showPanelWithName("ThreeTwoOneCountdown", 0f);
		if(EnvironmentController.boolForKey("developmentBuild"))
			DebugStatusController.pushConsoleLine("[PLAYER] Continue with Ad");
		EconomyController.incrementAdsPerSession();
		EconomyController.incrementContinuesWithAdsPerSession();
		GameController.instance.startContinueDailyMission(true);
	}

	/// <summary>
	/// Each settings press writes the preference, posts a change notification for listeners, and
	/// then redraws the buttons from the stored value.
	/// </summary>
	public void turnShakeOnWasPressed(){
		PlayerPrefs.SetInt("CameraShakeEnabled", 1);
		NotificationServer.instance.postNotification("CameraShakePreferencesDidChangeNotification");
		updateShakeDisplay();
	}
	
	public void turnShakeOffWasPressed(){
		PlayerPrefs.SetInt("CameraShakeEnabled", 0);
		NotificationServer.instance.postNotification("CameraShakePreferencesDidChangeNotification");
		updateShakeDisplay();
	}

	public void turnGoldModeOnWasPressed(){
		PlayerPrefs.SetInt("GoldModeEnabled", 1);
		NotificationServer.instance.postNotification("GoldModePreferencesDidChangeNotification");
		updateGoldModeDisplay();
	}
	
	public void turnGoldModeOffWasPressed(){
		PlayerPrefs.SetInt("GoldModeEnabled", 0);
		NotificationServer.instance.postNotification("GoldModePreferencesDidChangeNotification");
		updateGoldModeDisplay();
	}

	public void changeToDirectControlWasPressed(){
		PlayerPrefs.SetInt("DirectControl", 1);
		NotificationServer.instance.postNotification("ControlStylePreferencesDidChangeNotification");
		updateControlDisplay();
	}
	
	public void changeToRelativeControlWasPressed(){
		PlayerPrefs.SetInt("DirectControl", 0);
		NotificationServer.instance.postNotification("ControlStylePreferencesDidChangeNotification");
		updateControlDisplay();
	}

	public void turnSoundOnWasPressed(){
		SoundController.instance.turnSoundOn();
	}

	public void turnSoundOffWasPressed(){
		SoundController.instance.turnSoundOff();
	}

	public void gameOverEarnWasPressed(){
		earnCoinsWasPressed();
	}

	#region IN APP PURCHASE

	/// <summary>
	/// Covers the screen with the dark drop while restoring, and the callbacks show the success or
	/// error panel. save is called as soon as restorePurchases returns.
	/// </summary>
	public void restorePurchasesWasPressed(){
		Action success = () => {
			showPanelWithName("RestoreSuccessPanel", 0f);
		};

		Action failure = () => {
			showPanelWithName("RestoreErrorPanel", 0f);
		};

		showPanelWithName("darkDrop", 0f);
		EconomyController.instance.restorePurchases(success, failure);
		EconomyController.save();
	}

	/// <summary>
	/// Covers the screen with the dark drop and starts the ad-removal purchase. On success, the
	/// item is unlocked locally and the banner is redrawn; on failure, the tickets error panel is
	/// shown.
	/// </summary>
	public void removeAdsWasPressed(){
        GameController.instance.showPanelWithName("darkDropTickets", 0f);
		EconomyController.instance.inAppPurchase("remove_ads_iap", (id) =>
		{
			MDebug.LogLtBlue("Successfully purchased ad removal IAP");
            GameController.instance.showPanelWithName("AdRemovalConfirmPanel", 0.1f);
            
			EconomyController.unlockItem("remove_ads_iap");
			updateRemoveAdsDisplay();
		}, (id) =>
		{
            GameController.instance.showPanelWithName("PurchaseTicketsErrorPanel", 0f);
		});

        // Hidden as soon as the purchase request is made, independent of its result.
        GameController.instance.hidePanelWithName("GameOverRemoveAds");
	}
	#endregion

	/// <summary>
	/// Each explosion setting stores its code (2 high, 1 medium, 0 low, 3 off) and applies it to
	/// LODController at once. It also records the choice as made by the player, not by the
	/// difficulty.
	/// </summary>
	public void turnExplosionsToHigh(){
		PlayerPrefs.SetInt("ExplosionQuality", 2);
		LODController.instance.ExplosionQuality = LODController.DeviceQualityLevel.High;
		EconomyController.setPlayerStringForKey("HasChangedExplosionDetailByDifficulty", "NO");
		EconomyController.setPlayerStringForKey("HasChangedExplosionDifficultyByPlayer", "YES");
		updateExplosionQualityDisplay();
	}
	
	public void turnExplosionsToMedium(){
		PlayerPrefs.SetInt("ExplosionQuality", 1);
		LODController.instance.ExplosionQuality = LODController.DeviceQualityLevel.Medium;
		EconomyController.setPlayerStringForKey("HasChangedExplosionDetailByDifficulty", "NO");
		EconomyController.setPlayerStringForKey("HasChangedExplosionDifficultyByPlayer", "YES");
		updateExplosionQualityDisplay();
	}
	
	public void turnExplosionsToLow(){
		PlayerPrefs.SetInt("ExplosionQuality", 0);
		LODController.instance.ExplosionQuality = LODController.DeviceQualityLevel.Low;
		EconomyController.setPlayerStringForKey("HasChangedExplosionDetailByDifficulty", "NO");
		EconomyController.setPlayerStringForKey("HasChangedExplosionDifficultyByPlayer", "YES");
		updateExplosionQualityDisplay();
	}

    public void turnExplosionsOff() {
        PlayerPrefs.SetInt("ExplosionQuality", 3);
        LODController.instance.ExplosionQuality = LODController.DeviceQualityLevel.Off;
        EconomyController.setPlayerStringForKey("HasChangedExplosionDetailByDifficulty", "NO");
        EconomyController.setPlayerStringForKey("HasChangedExplosionDifficultyByPlayer", "YES");
        updateExplosionQualityDisplay();
    }

    /// <summary>
    /// Uses the same range rule as updateSensitivityDisplay, so an out-of-range value is stored as
    /// 1.0.
    /// </summary>
    public void setControllerSensitivity(float sensitivity) {
        if (sensitivity < 0.45f || sensitivity > 1.55f) sensitivity = 1.0f;
        EconomyController.setPlayerFloatForKey("controllerSensitivity", sensitivity);
    }

	/// <summary>
	/// Final step of most post-game routes: the fitout screen, plus removal of the ad cover.
	/// </summary>
	void showFitoutAfterRestart(){
		GameController.instance.showFitOutScreen();

		hidePanelWithName("darkDropAds");

	}
	/// <summary>
	/// Picks at most one popup after a game, in priority order. Pax merch comes first, then on PC
	/// only the other-platform popup, then an interstitial, vote yes, tell your friends, latest
	/// thing and other platform. Plain fitout is the fallback.
	/// </summary>
	public void restartGame(){
		if (ConfigurationController.PaxMode && shouldShowMerch) {
			PaxModeHidePolaroidShowMerch();
		} else if (EnvironmentController.isPCversion()) {
			// Reads as available OR (editor AND P held), so holding P in the editor forces the
			// popup.
			if (EconomyController.playOnOtherPlatformPopupAvailable() || Application.isEditor && Input.GetKey(KeyCode.P)) {
				suppressPanelNextMoveOut("PurpleBackdropTransparent");
				moveOutAllPanels();
				showPanelWithName("PlayOnOtherPlatformPanel", 0f);
				MDebug.Log("Showing the panel!");
				// Popups store their show time as a local-time string, which the availability
				// checks can read later.
				EconomyController.setPlayerStringForKey("last other platform popup", CloudTime.UtcTime().ToLocalTime().ToString());
			} else {
				showFitoutAfterRestart();
			}
		} else if(AdNetworkController.instance.canShowInterstitial()) {
			
			// showFitoutAfterRestart and a lambda that removes the ad cover and restores the
			// volume are passed to the ad controller, which decides when each one runs.
			AdNetworkController.instance.showInterstitialBeforeFitout(showFitoutAfterRestart, () => {
				hidePanelWithName("darkDropAds");
				if(SoundController.instance != null){
					SoundController.instance.turnUpVolumeAfterAd();
				}
			});
		} else if (EconomyController.showVoteYesPopup()) {
			moveOutAllPanels();
                showPanelWithName("VoteYes", 0f);
                EconomyController.setPlayerStringForKey("HasShownVoteYesPopup", "YES");
		} else if (EconomyController.ifShareWithFriendsAvailable()) {
			moveOutAllPanels();
			showPanelWithName("TellYourFriends", 0f);
			EconomyController.setPlayerStringForKey("tell your friends popup", CloudTime.UtcTime().ToLocalTime().ToString());
		}
		else if (EconomyController.latestThingPopupAvailable()) {
			moveOutAllPanels();
			showPanelWithName("LatestThingPanel", 0f);
			MDebug.Log("Showing the panel!");
			EconomyController.setPlayerStringForKey("last latest thing popup", CloudTime.UtcTime().ToLocalTime().ToString());
		} else if (EconomyController.playOnOtherPlatformPopupAvailable()) {
			moveOutAllPanels();
			showPanelWithName("PlayOnOtherPlatformPanel", 0f);
			MDebug.Log("Showing the panel!");
			EconomyController.setPlayerStringForKey("last other platform popup", CloudTime.UtcTime().ToLocalTime().ToString());
        } else {
			showFitoutAfterRestart();
		}
	}

	public void shareButtonWasPressed(){
		moveOutAllPanels();
		showPanelWithName("DeathPolaroidBanner", 0.1f);
		showPanelWithName("SkipDeathPhoto", 0.2f);
	}

	public void tryCharacterWasPressed(string headID){
		CharacterSelectionController theCSC = FindObjectOfType<CharacterSelectionController>();

		theCSC.tryoutCharacter(headID);
	}
	
	#region Rating functions

	/// <summary>
	/// Opens the rating link from the environment key; an empty value does nothing.
	/// </summary>
	public void rateUsOnAppStoreWasPressed(){
		string ratingurl = EnvironmentController.stringForKey("ratingurl");

		if(string.IsNullOrEmpty(ratingurl))
			return;
		
		MDebug.Log("Returned URL for rating  = " + ratingurl);
		if(ratingurl.StartsWith("itms-apps"))
		{
			MDebug.LogBlue ("[URL] Open: " + ratingurl);
		} else {
			if(!ratingurl.StartsWith("http"))
				ratingurl = "http://" + ratingurl;
			
			MDebug.LogBlue ("[URL] Open: " + ratingurl);
		}
		Application.OpenURL(ratingurl);
		Debug.Log("HEY WE SHOULD BE RATING US");
		// The rated flag is keyed by major version, so it is tracked separately for each major
		// version.
		EconomyController.setPlayerStringForKey("player_has_rated"+ConfigurationController.majorVersion(), "YES");
		
	}
	
	#endregion

	#region Latest Thing functions
	
	/// <summary>
	/// Marks the offer as seen before opening the link. It returns to fitout only when asked, and
	/// the default is not to.
	/// </summary>
	public void latestThingOfferWasPressed(bool returnToFitout = false) {

		EconomyController.setPlayerStringForKey("player_has_seen_questy", "YES");

		string latestthingurl = EnvironmentController.stringForKey("questy_url");
		if(latestthingurl.StartsWith("itms-apps")){
			MDebug.LogBlue ("[URL] Open: " + latestthingurl);
		} else {
			
			if(!latestthingurl.StartsWith("http"))
				latestthingurl = "http://" + latestthingurl;
			
			MDebug.LogBlue ("[URL] Open: " + latestthingurl);
		}
		Application.OpenURL(latestthingurl);
		hidePanelWithName("LatestThingPanel");
    if(returnToFitout)
			showFitoutAfterRestart();
	}

    #endregion


    #region Play On Other Platform functions

    /// <summary>
    /// The platform links follow the same prefix rule as the rating link, but without an itms-apps
    /// case. They return to fitout by default.
    /// </summary>
    public void playOnSteamWasPressed(bool returnToFitout = true) {

		EconomyController.setPlayerStringForKey("player_has_seen_platform_link", "YES");

        string poopplatformurl = EnvironmentController.stringForKey("shooty_steam_url");

        if (!poopplatformurl.StartsWith("http"))
            poopplatformurl = "http://" + poopplatformurl;

        MDebug.LogBlue("[URL] Open: " + poopplatformurl);
        Application.OpenURL(poopplatformurl);
       
        hidePanelWithName("PlayOnOtherPlatformPanel");
        if (returnToFitout) {
        	showFitoutAfterRestart();
        }
    }

    public void playOnIOSWasPressed(bool returnToFitout = true) {

		EconomyController.setPlayerStringForKey("player_has_seen_platform_link", "YES");

        string poopplatformurl = EnvironmentController.stringForKey("shooty_appstore_url");

        if (!poopplatformurl.StartsWith("http"))
            poopplatformurl = "http://" + poopplatformurl;

        MDebug.LogBlue("[URL] Open: " + poopplatformurl);
        Application.OpenURL(poopplatformurl);
        hidePanelWithName("PlayOnOtherPlatformPanel");
        if (returnToFitout) {
        	showFitoutAfterRestart();
        }
    }

    public void playOnGooglePlayWasPressed(bool returnToFitout = true) {

		EconomyController.setPlayerStringForKey("player_has_seen_platform_link", "YES");

        string poopplatformurl = EnvironmentController.stringForKey("shooty_googleplay_url");

        if (!poopplatformurl.StartsWith("http"))
            poopplatformurl = "http://" + poopplatformurl;

        MDebug.LogBlue("[URL] Open: " + poopplatformurl);
        Application.OpenURL(poopplatformurl);
        hidePanelWithName("PlayOnOtherPlatformPanel");
        if (returnToFitout) {
            showFitoutAfterRestart();
        }
    }

    #endregion
	
	#region Charming OFfer functions

	/// <summary>
	/// The sign-up is recorded after the link opens.
	/// </summary>
	public void charmingKeepButtonPressed(){
		
		string latestthingurl = EnvironmentController.stringForKey("charming_keep_url");
		
		MDebug.Log("Returned URL for rating  = " + latestthingurl);
		if(latestthingurl.StartsWith("itms-apps")){
			MDebug.LogBlue ("[URL] Open: " + latestthingurl);
		} else {
			
			if(!latestthingurl.StartsWith("http"))
				latestthingurl = "http://" + latestthingurl;
			
			MDebug.LogBlue ("[URL] Open: " + latestthingurl);
		}
		Application.OpenURL(latestthingurl);
		
		EconomyController.setPlayerStringForKey("player_has_signed_up_charming", "YES");
		
	}

	/// <summary>
	/// The share flag is keyed by major version, like the rating flag.
	/// </summary>
	public void shareWithFriendsPressed(){
		var version = ConfigurationController.majorVersion ();
		EconomyController.setPlayerStringForKey("shared_with_friend" + version, "YES");
		hidePanelWithName("TellYourFriends");
		showFitoutAfterRestart();
	}
	
	#endregion
	
	#region Latest thing and Other Platform back buttons
	
	/// <summary>
	/// Dismissals are counted per major version, and the sixth one, a count above 5, sets the stop
	/// flag.
	/// </summary>
	public void backFromLatestThingPanel(){
		hidePanelWithName("LatestThingPanel");

		var version = ConfigurationController.majorVersion();

		int dismisses = EconomyController.playerIntForKey ("LatestThingDismissed" + version, 0);
		dismisses++;
		EconomyController.setPlayerIntForKey ("LatestThingDismissed" + version, dismisses);

		if(dismisses > 5)
			EconomyController.setPlayerStringForKey ("LatestThingStopShowing" + version, "YES");
		
		showFitoutAfterRestart();
	}

	/// <summary>
	/// Here the fourth dismissal, a count above 3, sets the stop flag.
	/// </summary>
	public void backFromOtherPlatformPanel(){
		hidePanelWithName("PlayOnOtherPlatformPanel");

		var version = ConfigurationController.majorVersion();

		int dismisses = EconomyController.playerIntForKey ("OtherPlatformDismissed" + version, 0);
		dismisses++;
		EconomyController.setPlayerIntForKey ("OtherPlatformDismissed" + version, dismisses);

		if(dismisses > 3)
			EconomyController.setPlayerStringForKey ("OtherPlatformStopShowing" + version, "YES");
		
		showFitoutAfterRestart();
	}
	
	public void backFromKeyboardControls(){
		hidePanelWithName("KeyboardControls");
	}
	
	public void backFromVoteYesPopup(){
		hidePanelWithName("VoteYes");
		showFitoutAfterRestart();
	}
	#endregion
	#region Character Detail functions

	/// <summary>
	/// Entries from fitout move the logo out first. Both the coin and ticket machine entries hide
	/// special overlays before handing over.
	/// </summary>
	public void showCoinMachineFromFitout(){
		GameController.instance.logoMover.moveOut();
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController coinMachine = PrizeController.coinMachine;
		coinMachine.winAPrizeWasPressedFromFitout();
	}
	
	public void winAPrizeButtonWasPressed(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController coinMachine = PrizeController.coinMachine;
		coinMachine.winAPrizeWasPressed();
	}

	public void showTicketMachineFromFitout(){
		GameController.instance.logoMover.moveOut();
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");

		PrizeController ticketMachine = PrizeController.goldenTicketMachine;
		ticketMachine.winAPrizeWasPressedFromFitout();
	}

	public void winAPrizeButtonWasPressedFromDailyMissions(){
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController ticketMachine = PrizeController.goldenTicketMachine;
		ticketMachine.winAPrizeWasPressed();
	}

	#endregion Character Detail functions

    #region Mystery Purchases

	/// <summary>
	/// Coin machine purchase. The unique variant below sets nextNormalPilotUnlockMustBeUnique
	/// before the same call, so it is already true while the purchase runs.
	/// </summary>
	public void purchaseMysteryWasBoxPressed() {
		MDebug.LogBlue("purchaseMysteryWasBoxPressed (Random)");
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController coinMachine = PrizeController.coinMachine;
		coinMachine.purchaseMysteryBoxPressed();
	}

	public void purchaseMysteryWasBoxPressedUnique() {
		MDebug.LogBlue("purchaseMysteryWasBoxPressedUnique");
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController coinMachine = PrizeController.coinMachine;
		nextNormalPilotUnlockMustBeUnique = true;
		coinMachine.purchaseMysteryBoxPressed();
	}

	public void purchaseGoldMysteryWasBoxPressed() {
		MDebug.LogBlue("purchaseGoldMysteryWasBoxPressed (Unique)");
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController ticketMachine = PrizeController.goldenTicketMachine;
		ticketMachine.purchaseMysteryBoxPressed();
	}

	public void purchaseGoldMysteryWasBoxPressedRandom() {
		MDebug.LogBlue("purchaseGoldMysteryWasBoxPressedRandom");
		NotificationServer.instance.postNotification("SpecialPanelsOverlayShouldHideNotification");
		PrizeController ticketMachine = PrizeController.goldenTicketMachine;
		nextGoldPilotUnlockMustBeRandom = true;
		ticketMachine.purchaseMysteryBoxPressed();
	}
    #endregion
	public void replayTutorialWasPressed(){
		// deprecated
	}

	/// <summary>
	/// Ignored outside game mode.
	/// </summary>
	public void pauseGame(){
		if(!GameController.instance.isInGameMode())
			return;

		NotificationServer.instance.postNotification("PauseGameNotification");
		hidePanelWithName("PauseButtonPanel");
		showPanelWithName("PausedGamePanel", 0f);
	}
	
	/// <summary>
	/// The countdown starts at once, and the pause button returns after 4 s.
	/// </summary>
	public void unpauseGame(){
		showPanelWithName("ThreeTwoOneCountdown", 0f);
		showPanelWithName("PauseButtonPanel", 4f);
		hidePanelWithName("PausedGamePanel");
	}
	
	/// <summary>
	/// Hides the pause panel and Container, then sends makeYourPeace to the player object by
	/// message.
	/// </summary>
	public void endGameFromPause(){
		hidePanelWithName("PausedGamePanel");
		hidePanelWithName("Container");
		GameController.instance.player.SendMessage("makeYourPeace");
	}

	/// <summary>
	/// In full widescreen, the transparent purple backdrop stays through the move-out.
	/// </summary>
	public void skipDeathPressed(bool doRunMachine){
		if(DebugSettings.fullWidescreenIsOn)
			suppressPanelNextMoveOut("PurpleBackdropTransparent");
		moveOutAllPanels();
		showMysteryBoxBanner(doRunMachine);

	}

    /// <summary>
    /// Shows the message in the developer error panel with no delay.
    /// </summary>
    public void showException(string message) {
        errorText.text = message;
        showPanelWithName("DevErrorPanel", 0);
    }

    public void showAdFreePopup() {
	}

	public void backFromAdFreePopup(){
		hidePanelWithName ("AdRemovalPopup");
		return;
	}

    // HIDDEN UI

    public void exitButtonWasPressed(){
        // Asks for confirmation instead of quitting at once.
        showPanelWithName("QuitConfirmationPanel", 0.01f);
    }
}
