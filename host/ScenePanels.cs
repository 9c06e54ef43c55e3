// The main scene's interface: the canvas with MenuController and PanelHelper, the panels the code moves by name,
// and their buttons, each wired to the handler its name implies.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class ScenePanels
    {
        /// <summary>
        /// These statics are filled by Build and read after it: for example, SceneMain's boot list
        /// reads cockpit. They hold the objects of the most recent Build.
        /// </summary>
        public static CoinShop coinShop;
        public static GoldenTicketShop ticketShop;
        public static Cockpit cockpit;
        public static readonly List<OfferPanel> offers = new List<OfferPanel>();

        /// <summary>
        /// Build sets canvas and prefabs first, and P, Entry and every section builder read them.
        /// Calling any of those before Build leaves them working on null.
        /// </summary>
        static Transform canvas, prefabs;
        /// <summary>
        /// The cache is keyed by panel name, so every section that asks for the same name gets the
        /// same PanelMover.
        /// </summary>
        static readonly Dictionary<string, PanelMover> panels = new Dictionary<string, PanelMover>();

        /// <summary>
        /// Returns the named panel, creating it under the canvas on first request. The title key is
        /// used only when the panel is created, so a later call with a key adds no title. For
        /// example, Options creates RestoreSuccessPanel, and Plain's P("RestoreSuccessPanel") then
        /// returns that same panel untouched.
        /// </summary>
        static PanelMover P(string name, string textKey = null)
        {
            PanelMover p;
            if (panels.TryGetValue(name, out p)) return p;
            p = Kit.Panel(canvas, name);
            panels[name] = p;
            if (textKey != null) Kit.Localized(p.transform, "Title", textKey);
            return p;
        }

        /// <summary>
        /// Adds a named button under the panel with the given click action. A Label child is added
        /// only when a key is passed, so buttons built without one have no localized text here.
        /// </summary>
        static Button B(PanelMover panel, string name, UnityAction action, string labelKey = null)
        {
            var b = Kit.Btn(panel.transform, name, action);
            if (labelKey != null) Kit.Localized(b.transform, "Label", labelKey);
            return b;
        }

        // A button that posts a notification (DecoupledButtonClickEvent), as the continue banners do.
        static void Notifier(PanelMover panel, string name, string notification, string labelKey)
        {
            // The button gets no click action of its own; its only response is the notification
            // its added component posts.
            var b = B(panel, name, null, labelKey);
            b.gameObject.AddComponent<DecoupledButtonClickEvent>().notification = notification;
        }

        public static GameObject Build(GameController gc, PlayerController player, CharacterSelectionController carousel, Transform prefabRoot)
        {
            prefabs = prefabRoot;
            // Clearing both caches means a second Build starts on the new canvas instead of
            // reusing panels or offers from an earlier one.
            panels.Clear();
            offers.Clear();
            var root = Kit.Ui("Canvas", null);
            canvas = root.transform;
            var rect = (RectTransform)canvas;
            // The canvas size and the scaler's reference resolution both take the screen size at
            // build time. A later resize does not change these two numbers.
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            root.AddComponent<GraphicRaycaster>();
            var helper = root.AddComponent<PanelHelper>();
            root.AddComponent<BackButtonHandler>();   // the controller's Menu button; it reads the PanelHelper beside it
            var menu = root.AddComponent<MenuController>();
            // GameController gets the menu, the panel helper and the canvas rect here. SceneMain
            // reads gc.interfacePanels and gc.menuController back after Build returns.
            gc.menuController = menu;
            gc.interfacePanels = helper;
            gc.gameUIRect = rect;
            var demo = Kit.Ui("DemoAnnounce", canvas);
            var demoText = Kit.Label(demo.transform, "DemoText");
            // The announcer's text component is added to DemoText, and GetComponent on that same
            // object fetches it again to set its key. Both lines therefore act on one component.
            demo.AddComponent<DemoAnnouncementController>().text = demoText.gameObject.AddComponent<LocalizedUIDemoText>();
            demoText.GetComponent<LocalizedUIDemoText>().key = "DEMO_VERSION";
            menu.demoAnnounce = demo;
            var worldUI = Kit.Ui("WorldUI", canvas);
            ((RectTransform)worldUI.transform).sizeDelta = rect.sizeDelta;
            worldUI.AddComponent<WorldUIParker>();
            gc.earnedCoinsText = Kit.Label(canvas, "EarnedCoinsText");
            var logo = Kit.MakeUi<LogoMover>("LogoMover", canvas);
            // The logo is a child of the mover, while its backdrop is a sibling placed straight on
            // the canvas.
            logo.logo = Kit.MakeUi<Image>("Logo", logo.transform).transform;
            logo.backdrop = Kit.MakeUi<Image>("LogoBackdrop", canvas);
            gc.logoMover = logo;

            // The first section to ask for a name creates that panel, so the order of these calls
            // decides who builds what. For example, Hangar creates FitoutBottomButtons, and
            // GameOver later puts QuitPanel inside it.
            Boot(gc);
            Hangar(gc, menu, carousel);
            Round(gc, menu, player);
            GameOver(gc, menu);
            Options(gc, menu);
            Shops(gc, menu);
            BackButtons(gc, menu, carousel);
            Store(gc, menu, carousel);
            Pilots(gc, menu, carousel);
            Daily(gc, menu);
            // Plain runs after the sections, so it only creates listed names that no section has
            // made yet.
            Plain();
            SceneAchievements.Build(canvas, menu);
            // SceneLanguages finds LanguagesPanel by name, which Options created above, so this
            // call must stay after Options.
            SceneLanguages.Build(canvas);
            SceneSupportInput.Build(canvas, menu);
            DevMenu(gc, menu);
            SceneNavigation.Build(canvas, menu);
            Slots();
            return root;
        }

        static void Boot(GameController gc)
        {
            // The loading screen's title: the game's title from the config.
            Kit.Label(P("PregameLoadScreen").transform, "Title").gameObject.AddComponent<ConfigText>();
            // DevBuildPanel is only created here, with no title or buttons.
            P("DevBuildPanel");
        }

        static void Hangar(GameController gc, MenuController menu, CharacterSelectionController carousel)
        {
            var top = P("FitoutTopButtons");
            B(top, "options", menu.showOptionsFromFitout, "OPTIONS");
            // The lambda runs Leaderboards at click time, so usingInGameLeaderboard is read when
            // the button is pressed, not when it is built.
            B(top, "scoresactive", () => Leaderboards(menu.showInGameLeaderboard), "LEADERBOARD");
            B(top, "AchievementsOSButton", null, "ACHIEVEMENTS");

            var middle = P("FitoutMiddleButtons");
            B(middle, "PilotButton", carousel.showButtonWasPressed, "PILOTS");
            DailyFitout(middle, menu);
            // The equipped boost (the boost carousel's saved choice): its picture, and its countdown while rented.
            var boost = Kit.MakeUi<FitoutPanelUpgradeSlot>("UpgradeSlot", middle.transform);
            // FindObjectOfType returns the SlotItemController that SceneMain.Build made before
            // calling this Build.
            boost.slotItemController = Object.FindObjectOfType<SlotItemController>();
            boost.displayImage = Kit.MakeUi<RawImage>("BoostPicture", boost.transform);
            boost.timerContainer = Kit.Ui("Timer", boost.transform);
            boost.timerText = Kit.Label(boost.timerContainer.transform, "TimeLeft");

            var bottom = P("FitoutBottomButtons");
            var buttons = bottom.gameObject.AddComponent<FitoutPanelBottomButtons>();
            // The play button calls the FitoutPanelBottomButtons component added to this panel,
            // not the MenuController.
            B(bottom, "PlayButton", buttons.PlayButtonWasPressed, "PLAY");
            B(bottom, "CoinMachineButton", menu.showCoinMachineFromFitout, "WIN_A_PRIZE");
            // The ticket and achievements buttons each have an empty placeholder beside them, and
            // the bottom-buttons component is given both the button and its placeholder.
            buttons.ticketMachineButton = B(bottom, "TicketMachineButton", menu.showTicketMachineFromFitout, "TICKET_SHOP").gameObject;
            buttons.ticketMachineButtonPlaceholder = Kit.Ui("TicketMachinePlaceholder", bottom.transform);
            buttons.achievementsButton = B(bottom, "AchievementsButton", menu.showAchievements, "ACHIEVEMENTS").gameObject;
            buttons.achievementsButtonPlaceholder = Kit.Ui("AchievementsPlaceholder", bottom.transform);
            // The kiosk's start button, shown only in the kiosk build, kept selected there.
            var kiosk = Kit.Ui("KioskButtons", bottom.transform);
            kiosk.AddComponent<EnableOnlyInPaxMode>();
            var kioskNavigation = bottom.gameObject.AddComponent<SetButtonNavigationInPaxMode>();
            // The start button calls StartGame on the navigation component added to the bottom
            // panel, which also keeps this button as its only entry.
            kioskNavigation.buttons = new[] { Kit.Btn(kiosk.transform, "StartGameButton", kioskNavigation.StartGame) };
            Kit.Localized(kioskNavigation.buttons[0].transform, "Label", "TAP_TO_START");
            kioskNavigation.resetHighlightInterval = 1f;

            P("TopScorePanel");
            var whatsNew = P("WhatsNewPanel");
            whatsNew.gameObject.AddComponent<CancelPanelInPaxMode>();
            var news = whatsNew.gameObject.AddComponent<WhatsNewPanel>();
            news.image = Kit.MakeUi<Image>("Picture", whatsNew.transform);
            // Text is the Localized label for whats_new_31.
            news.text = Kit.Localized(whatsNew.transform, "Text", "whats_new_31");
            B(whatsNew, "backbutton", menu.backFromWhatsNew, "CLOSE");
            P("FingerAnimation").gameObject.AddComponent<FingerAnimator>();
        }

        static void Round(GameController gc, MenuController menu, PlayerController player)
        {
            var touch = P("GameTouchControlPanel");
            touch.willMoveInNotification = "GameTouchInputWillMoveInNotification";
            touch.willMoveOutNotification = "GameTouchInputWillMoveOutNotification";
            ((RectTransform)touch.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // The full-screen Image gives the GraphicRaycaster a graphic to hit, so touches
            // anywhere on the panel reach the UIEventCollector on the same object.
            touch.gameObject.AddComponent<Image>();
            touch.gameObject.AddComponent<UIEventCollector>();
            touch.sticky = false;

            // The pause button has no label key, so it gets no localized text here.
            B(P("PauseButtonPanel"), "PauseButton", menu.pauseGame);
            var paused = P("PausedGamePanel", "PAUSED");
            B(paused, "ResumeButton", menu.unpauseGame, "CONTINUE");
            // Ending the round also lifts the player's pause (as the countdown's end does), so a continue or the next round plays.
            B(paused, "EndGameButton", menu.endGameFromPause, "QUIT_CONFIRM").gameObject.AddComponent<DecoupledButtonClickEvent>().notification = "UnpauseGameNotification";
            B(paused, "options", menu.showOptions, "OPTIONS");
            var countdown = P("ThreeTwoOneCountdown");
            countdown.gameObject.AddComponent<HideSelfAfterSeconds>();   // 3 s, then play goes on
            // Moving out, the countdown posts the same UnpauseGameNotification that the end-game
            // button posts.
            countdown.willMoveOutNotification = "UnpauseGameNotification";
            P("CoinsPanel");
            P("TicketsPanel");
            // The round's score, in the label its Score component writes.
            var score = P("ScorePanel").gameObject.AddComponent<Score>();
            // The score label is a child of the ScorePanel object that carries the Score
            // component.
            score.label = Kit.Label(score.transform, "Score");
            P("QuestProgressBanner");
            P("ObjectiveScorePanel");
            P("BossHealthBanner").gameObject.AddComponent<BossHealthBanner>();
            var intro = P("TutorialInputIntroPanel", "TUTORIAL_MOVE");
            Kit.Localized(intro.transform, "Shoot", "TUTORIAL_SHOOT").substituteControllerFireIcon = true;   // the desktop text's <1>: the fire button's glyph
            B(intro, "dismiss button", gc.hideTutorialInputIntro, "CONTINUE");
            P("PinkBackdrop");

            var cont = P("ContinueBanner", "CONTINUE");
            // Every continue choice below is a notification name, so no banner holds a reference
            // to the code that handles the choice.
            Notifier(cont, "dismiss button", "DoNotContinuePressedNotification", "NO_THANKS");
            var noTouch = P("ContinueBannerNoTouch", "CONTINUE_FOR_FREE");
            // The no-touch banner's button posts the same coins notification as
            // ContinueBannerCoins.
            Notifier(noTouch, "ContinueButton", "ContinueWithCoinsPressedNotification", "CONTINUE");
            var coins = P("ContinueBannerCoins");
            Notifier(coins, "ContinueWithCoinsButton", "ContinueWithCoinsPressedNotification", "CONTINUE");
            // Passing true makes GetComponentInChildren include inactive objects. The only button
            // under this banner at this point is the one Notifier has just made.
            menu.coinsToContinueButton = coins.GetComponentInChildren<Button>(true);
            menu.coinsToContinueLabel = Kit.Label(coins.transform, "CoinsLabel");
            // Only the normal coins label gets LocalizedUIFont; the daily-mission coins label
            // below does not.
            menu.coinsToContinueLabel.gameObject.AddComponent<LocalizedUIFont>();   // the code writes its text; it takes the language's font
            menu.coinsToContinueValue = Kit.Label(coins.transform, "CoinsValue");
            Notifier(P("ContinueBannerAd"), "ContinueWithAdButton", "ContinueWithAdPressedNotification", "CONTINUE_FOR_FREE");
            // false is used for the normal continue banner here, and true for the daily-mission
            // banner further down.
            Thermometer(P("ContinueBannerThermometer"), false);
            var mission = P("DailyMissionsContinueBanner", "CONTINUE");
            Notifier(mission, "dismiss button", "DailyMissionDoNotContinuePressedNotification", "NO_THANKS");
            var missionCoins = P("ContinueBannerDailyMissionsCoins");
            Notifier(missionCoins, "ContinueWithCoinsButton", "DailyMissionContinueWithCoinsPressedNotification", "CONTINUE");
            menu.coinsToContinueDailyMissionsButton = missionCoins.GetComponentInChildren<Button>(true);
            menu.coinsToContinueDailyMissionsLabel = Kit.Label(missionCoins.transform, "CoinsLabel");
            menu.coinsToContinueDailyMissionsValue = Kit.Label(missionCoins.transform, "CoinsValue");
            Notifier(P("ContinueBannerDailyMissionAd"), "ContinueWithAdButton", "DailyMissionContinueWithAdPressedNotification", "CONTINUE_FOR_FREE");
            // This is the same countdown as ContinueBannerThermometer, flagged for the
            // daily-mission run.
            Thermometer(P("DailyMissionContinueBannerThermometer"), true);
        }

        // The continue countdown: its digit shrinks each second; past zero the round goes on to scoring.
        static void Thermometer(PanelMover panel, bool forDailyMissions)
        {
            var thermometer = panel.gameObject.AddComponent<ContinuePanelThermometer>();
            thermometer.counter = Kit.Label(panel.transform, "Counter");
            // scaler is the counter's own transform, so the shrinking acts on the digit itself.
            thermometer.scaler = thermometer.counter.transform;
            thermometer.forDailyMissions = forDailyMissions;
        }

        // The leaderboard buttons open the game's own board where the platform shows it in the game, else the platform's board.
        static void Leaderboards(UnityAction showInGameBoard)
        {
            // LeaderboardController.instance is read at press time and must exist by then, or this
            // line throws a NullReferenceException.
            if (LeaderboardController.instance.usingInGameLeaderboard) showInGameBoard();
            else LeaderboardController.instance.showLeaderboards();
        }

        static void GameOver(GameController gc, MenuController menu)
        {
            var over = P("GameOverMenu", "GAME_OVER");
            B(over, "Restart", menu.restartGame, "RESTART");
            B(over, "options", menu.showOptions, "OPTIONS");
            // The share sheet is the mobile players' (ShareController has no desktop branch); no sharing at the kiosk.
            if (Application.isMobilePlatform)
            {
                var share = B(over, "share", menu.shareButtonWasPressed, "SHARE");
                share.gameObject.AddComponent<DisableInPaxMode>().nonSelfTarget = share.gameObject;
            }
            // This button passes the from-game-over board, unlike the hangar's scoresactive
            // button, which passes showInGameLeaderboard.
            B(over, "scoresinactive", () => Leaderboards(menu.showInGameLeaderboardFromGameOver), "LEADERBOARD");
            P("HighScoreBanner", "HIGH_SCORE");
            P("GoodScoreBanner", "GOOD_SCORE");
            var mystery = P("MysteryBoxBanner", "MYSTERY_BOX");
            // The banner's machine (on an object always active, found while the banner is still hidden) fills the
            // banner's label toward the box's price, then brings up the game-over menu.
            Kit.MakeUi<MysteryBoxController>("MysteryBoxMachine", canvas).progressLabel = Kit.Label(mystery.transform, "Progress");
            B(mystery, "BuyPrize", menu.purchaseMysteryWasBoxPressed, "WIN_A_PRIZE");
            B(P("GameOverEarnCoins"), "EarnCoinsButton", menu.gameOverEarnWasPressed, "EARN_COINS");
            // SkipDeathPhoto restarts the game, whereas SkipDeathPhotoHighScore below calls
            // hideSharePolaroidPanel(true) instead.
            B(P("SkipDeathPhoto"), "skip", menu.restartGame, "SKIP");
            // The kiosk's merchandise panel, shown after a game over in the kiosk build.
            var merch = P("MerchAdPanel");
            merch.gameObject.AddComponent<MerchAdPanel>();
            Kit.MakeUi<Image>("Merch", merch.transform);
            B(P("SkipDeathPhotoHighScore"), "skip", () => menu.hideSharePolaroidPanel(true), "SKIP");
            // The level-up after a round (pilot XP on): the pilot's level icons and picture; it moves out by itself and
            // the game over goes on (LevelUpPanel.panelDidMoveOut).
            var levelUp = P("EndOfGame LevelUpPanel");
            var levelUpPanel = levelUp.gameObject.AddComponent<LevelUpPanel>();
            levelUpPanel.characterHeadHolder = Kit.MakeUi<RawImage>("Pilot", levelUp.transform);
            levelUpPanel.wingsHolder = Kit.MakeUi<CharacterLevelUI>("Level", levelUp.transform);
            // Six icons, LevelIcon0 to LevelIcon5, are made under the wings holder, filling the
            // array in index order.
            levelUpPanel.wingsHolder.levelIcons = new GameObject[6];
            for (int i = 0; i < 6; i++) levelUpPanel.wingsHolder.levelIcons[i] = Kit.MakeUi<Image>("LevelIcon" + i, levelUpPanel.wingsHolder.transform).gameObject;
            // This gets the same HideSelfAfterSeconds component as the countdown, with its default
            // delay.
            levelUp.gameObject.AddComponent<HideSelfAfterSeconds>();
            var gift = P("FreeGiftButtons", "FREE_GIFT");
            B(gift, "ClaimButton", menu.claimFreeGift, "YES");
            B(gift, "ContinueButton", menu.continueFromFreeGift, "CONTINUE");
            B(P("DailyRewardButtons", "DAILY_REWARD"), "ClaimButton", menu.claimDailyReward, "YES");
            var other = P("PlayOnOtherPlatformPanel");
            // OnOtherStores turns each link on for every marketplace, and then the link's own
            // marketplace flag is cleared. For example, the Steam link is off only on the Steam
            // player.
            OnOtherStores(B(other, "PlayOnGooglePlayButton", () => menu.playOnGooglePlayWasPressed())).gpgsPlayer = false;
            OnOtherStores(B(other, "PlayOnIOSButton", () => menu.playOnIOSWasPressed())).iOSPlayer = false;
            OnOtherStores(B(other, "PlayOnSteamButton", () => menu.playOnSteamWasPressed())).steamPlayer = false;
            B(other, "dismiss button", menu.backFromOtherPlatformPanel, "NO_THANKS");
            var latest = P("LatestThingPanel");
            B(latest, "LatestThingButton", () => menu.latestThingOfferWasPressed(true), "YES");   // the link, then the hangar
            B(latest, "dismiss button", menu.backFromLatestThingPanel, "NO_THANKS");
            var vote = P("VoteYes");
            B(vote, "RateUsButton", menu.rateUsOnAppStoreWasPressed, "RATE_US");
            B(vote, "dismiss button", menu.backFromVoteYesPopup, "NO_THANKS");
            B(P("TellYourFriends"), "share", menu.shareWithFriendsPressed, "SHARE");
            var adFree = P("REMOVE_ADS");
            B(adFree, "RemoveAdsButton", menu.removeAdsWasPressed, "REMOVE_ADS");
            B(adFree, "dismiss button", menu.backFromAdFreePopup, "NO_THANKS");
            P("KeyboardControls");   // its back is the shared LanguageBackButton the code shows with it
            // The quit panel sits in the hangar's bottom buttons and shows with them (sticky, shown in the scene), so Esc in
            // the hangar asks to quit (FitoutPanelBottomButtons.Update).
            var quitPanel = Kit.Panel(P("FitoutBottomButtons").transform, "QuitPanel");
            // QuitPanel is made with Kit.Panel rather than P, so it is not in the name cache, and
            // its parent is FitoutBottomButtons rather than the canvas.
            quitPanel.gameObject.SetActive(true);
            quitPanel.sticky = true;
            var quit = P("QuitConfirmationPanel", "QUIT_CONFIRM");
            B(quit, "YesButton", Application.Quit, "YES");
            // No hides the confirmation by name through GameController; Yes ends the application.
            B(quit, "NoButton", () => gc.hidePanelWithName("QuitConfirmationPanel"), "NO");
        }

        // A store's link to its game, shown on the stores the game is played from (the caller clears its own).
        static ActivateOnMarketplaces OnOtherStores(Button link)
        {
            var stores = link.gameObject.AddComponent<ActivateOnMarketplaces>();
            // Every marketplace flag is set, including unknownPlayer, so a link stays on for every
            // marketplace except those its caller clears.
            stores.iOSPlayer = stores.gpgsPlayer = stores.amazonPlayer = stores.steamPlayer = stores.itchPlayer = stores.unknownPlayer = true;
            return stores;
        }

        static void Options(GameController gc, MenuController menu)
        {
            var o = P("OptionsPanel", "OPTIONS");
            // Each setting is a pair of buttons, and the one that shows the current state calls
            // the handler that switches it the other way. For example, SoundOnButton calls
            // turnSoundOffWasPressed.
            menu.soundIsOnButton = B(o, "SoundOnButton", menu.turnSoundOffWasPressed).gameObject;
            menu.soundIsOffButton = B(o, "SoundOffButton", menu.turnSoundOnWasPressed).gameObject;
            menu.shakeIsOnButton = B(o, "ShakeOnButton", menu.turnShakeOffWasPressed).gameObject;
            menu.shakeIsOffButton = B(o, "ShakeOffButton", menu.turnShakeOnWasPressed).gameObject;
            menu.goldModeBanner = Kit.Ui("GoldModeBanner", o.transform);
            menu.goldModeIsOnButton = Kit.Btn(menu.goldModeBanner.transform, "GoldModeOnButton", menu.turnGoldModeOffWasPressed).gameObject;
            menu.goldModeIsOffButton = Kit.Btn(menu.goldModeBanner.transform, "GoldModeOffButton", menu.turnGoldModeOnWasPressed).gameObject;
            menu.changeToDirectButton = B(o, "DirectControlButton", menu.changeToDirectControlWasPressed).gameObject;
            menu.changeToRelativeButton = B(o, "RelativeControlButton", menu.changeToRelativeControlWasPressed).gameObject;
            // The shown button names the current level; pressing it steps to the next one down (off wraps to high).
            menu.explosionQualityHighButton = B(o, "ExplosionsHighButton", menu.turnExplosionsToMedium).gameObject;
            menu.explosionQualityMedButton = B(o, "ExplosionsMediumButton", menu.turnExplosionsToLow).gameObject;
            menu.explosionQualityLowButton = B(o, "ExplosionsLowButton", menu.turnExplosionsOff).gameObject;
            // Off's button goes to high, which closes the cycle high → medium → low → off.
            menu.explosionQualityOffButton = B(o, "ExplosionsOffButton", menu.turnExplosionsToHigh).gameObject;
            B(o, "LanguageButton", menu.showLanguages, "LANGUAGE");
            B(o, "CreditsButton", menu.showCredits, "CREDITS");
            B(o, "RestorePurchasesButton", menu.restorePurchasesWasPressed, "RESTORE_PURCHASES");
            foreach (string result in new[] { "RestoreSuccessPanel", "RestoreErrorPanel" })
            {
                // The result's close button hides it and the backdrop the restore put up.
                var hider = P(result).gameObject.AddComponent<ErrorPanelHider>();
                // darkDrop, one of the plain panels, is hidden together with the result panel.
                hider.panelsToHide = new[] { result, "darkDrop" };
                // P(result) returns the panel made above, so the close button and the hider share
                // one object.
                B(P(result), "dismiss button", hider.hidePanel, "CLOSE");
            }
            // removeAdsBanner holds the button's own object, not a separate banner.
            menu.removeAdsBanner = B(o, "RemoveAdsButton", menu.removeAdsWasPressed, "REMOVE_ADS").gameObject;
            B(o, "ReplayTutorialButton", menu.replayTutorialWasPressed);
            B(o, "FireModeButton", menu.showFireModes);
            // The controller sensitivity, saved as it moves (the code keeps it between 0.45 and 1.55).
            menu.sensitivitySlider = Kit.MakeUi<Slider>("SensitivitySlider", o.transform);
            // The slider runs from 0.5 to 1.5 and starts at 1.
            menu.sensitivitySlider.minValue = 0.5f;
            menu.sensitivitySlider.maxValue = 1.5f;
            menu.sensitivitySlider.value = 1f;
            // The listener is added after the start value is set, so setting 1 here does not call
            // setControllerSensitivity.
            menu.sensitivitySlider.onValueChanged.AddListener(menu.setControllerSensitivity);
            B(o, "ClearAdCacheButton", menu.showAdCacheConfirmation);
            var ball = Kit.MakeUi<BallModeBanner>("BallModeBanner", o.transform);
            // theBanner is the component's own object, and both button/label pairs are its
            // children.
            ball.theBanner = ball.gameObject;
            ball.ballModeIsOnButton = Kit.Btn(ball.transform, "BallModeOnButton", ball.turnBallModeOffWasPressed).gameObject;
            ball.ballModeIsOnLabel = Kit.Ui("BallModeOnLabel", ball.transform);
            ball.ballModeIsOffButton = Kit.Btn(ball.transform, "BallModeOffButton", ball.turnBallModeOnWasPressed).gameObject;
            ball.ballModeIsOffLabel = Kit.Ui("BallModeOffLabel", ball.transform);
            B(o, "KeyboardControlsButton", menu.showKeyboardControls);
            // The window's video options: on the desktop players only.
            var videoButton = B(o, "VideoOptionsButton", menu.showVideoOptions).gameObject.AddComponent<ActivateOnPlatforms>();
            // Only the Windows and macOS flags are set here; every other platform flag keeps its
            // default.
            videoButton.windowsPlayer = videoButton.macOSPlayer = true;
            Video(menu);
            B(o, "SupportDataButton", menu.showSupportDataPanel);
            menu.quitButton = B(o, "QuitButton", menu.exitButtonWasPressed).gameObject;
            Difficulty(menu);
            // These two panels get their titles here. SceneLanguages fills LanguagesPanel later in
            // Build.
            P("LanguagesPanel", "LANGUAGE");
            P("CreditsPanel", "CREDITS");
            var ads = P("ClearAdCacheConfirmationPanel");
            B(ads, "YesButton", gc.clearAdCache, "YES");
            B(ads, "NoButton", menu.hideAdCacheConfirmation, "NO");
        }

        static void Shops(GameController gc, MenuController menu)
        {
            var coins = P("CoinShop", "COIN_SHOP");
            coinShop = coins.gameObject.AddComponent<CoinShop>();
            coinShop.entryParent = Kit.Ui("Entries", coins.transform).transform;
            // Entry templates are built under the Prefabs root, not under the shop.
            coinShop.entryPrefab = Entry("CoinShopEntry");
            // Each shop has two packs: 1000 and 5000 coins here, and 10 and 50 golden tickets
            // below.
            coinShop.SKUs = new List<ShopSKU> { Sku("coinpack_small", "coin", 1000), Sku("coinpack_large", "coin", 5000) };
            // The coin shop and its title are separate panels, so this back button hides both by
            // name.
            B(P("CoinShopTitle"), "CoinShopBack", () => { gc.hidePanelWithName("CoinShop"); gc.hidePanelWithName("CoinShopTitle"); }, "BACK");
            var tickets = P("GoldenTicketShop", "TICKET_SHOP");
            ticketShop = tickets.gameObject.AddComponent<GoldenTicketShop>();
            ticketShop.entryParent = Kit.Ui("Entries", tickets.transform).transform;
            ticketShop.entryPrefab = Entry("TicketShopEntry");
            ticketShop.SKUs = new List<ShopSKU> { Sku("ticketpack_small", "goldenTicket", 10), Sku("ticketpack_large", "goldenTicket", 50) };
            // The ticket shop's back button calls the shop's own Hide and also carries a
            // BackButton component.
            B(tickets, "TicketShopBackButton", () => ticketShop.Hide(), "BACK").gameObject.AddComponent<BackButton>();

            // The landscape HUD: always on (not a panel the code moves); its mission display sits on ObjectiveScorePanel.
            cockpit = Kit.MakeUi<Cockpit>("Cockpit", canvas);
            cockpit.specialWeapons = Kit.MakeUi<CockpitSpecialWeapons>("SpecialWeapons", cockpit.transform);
            // Its gun slots, one per gun of the firing sequence the guns report.
            var guns = Kit.MakeUi<CockpitGunBattery>("GunBattery", cockpit.transform);
            // The battery gets four slots, GunSlot0 to GunSlot3, and each one gets an Image
            // background on its own object.
            guns.gunSlots = new CockpitGunSlot[4];
            for (int i = 0; i < guns.gunSlots.Length; i++) 
            {
                guns.gunSlots[i] = Kit.MakeUi<CockpitGunSlot>("GunSlot" + i, guns.transform);
                guns.gunSlots[i].background = guns.gunSlots[i].gameObject.AddComponent<Image>();
            }
        }

        /// <summary>
        /// Builds a shop row template under Prefabs: a buy button with no action, plus amount and
        /// price labels.
        /// </summary>
        static ShopEntry Entry(string name)
        {
            var entry = Kit.MakeUi<ShopEntry>(name, prefabs);
            entry.button = Kit.Btn(entry.transform, "BuyButton", null);
            entry.amountLabel = Kit.Label(entry.transform, "Amount");
            entry.priceLabel = Kit.Label(entry.transform, "Price");
            return entry;
        }

        /// <summary>
        /// Each SKU holds exactly one item and is named by its id. For example, coinpack_small
        /// holds 1000 of coin.
        /// </summary>
        static ShopSKU Sku(string id, string item, int count)
        {
            var sku = ScriptableObject.CreateInstance<ShopSKU>();
            sku.name = id;
            sku.items.Add(new ShopSKU.Item { itemID = item, count = count });
            return sku;
        }

        static void BackButtons(GameController gc, MenuController menu, CharacterSelectionController carousel)
        {
            // Each entry pairs a back-button panel name with its handler. FireModeBackButton
            // shares backFromOptions with OptionsBackButton, and both credits panels use
            // backFromCredits.
            var backs = new Dictionary<string, UnityAction>
            {
                { "AchievementsBackButton", menu.backFromAchievenents },
                { "CharacterSelectBackButton", carousel.backButtonWasPressed },
                { "CreditsBackButton", menu.backFromCredits },
                { "CreditsBackButtonToFitout", menu.backFromCredits },
                { "DailyMissionDetailBackButton", menu.backFromDailyMissionsDetail },
                { "DailyMissionsBackButton", menu.backFromDailyMissions },
                { "DebugFurtherOptionsBackButton", menu.backFromFurtherDevOptions },
                { "DebugOptionsBackButton", menu.backFromDevOptions },
                { "DifficultyBackButton", menu.backFromDifficulty },
                { "DifficultyDetailBackButton", menu.backFromDifficultyDetail },
                { "DifficultyFromGameOverBackButton", menu.backFromGameOverDifficulty },
                { "FireModeBackButton", menu.backFromOptions },
                { "FreeGiftBackButton", menu.backFromFreeGift },
                { "LanguageBackButton", menu.backFromLanguages },
                { "LeaderboardBackButton", menu.backFromLeaderboard },
                { "LeaderboardFromGameOverBackButton", menu.backToGameOverFromLeaderboard },
                { "OptionsBackButton", menu.backFromOptions },
                { "OptionsBackButtonToFitout", menu.backToFitoutFromOptions },
                { "PrizeBackButton", menu.backFromPrizes },
                { "WinAPrizeBackButton", menu.backFromWinAPrize },
                { "WinAPrizeBackButtonToFitout", menu.backToFitoutFromWinAPrize },
            };
            // Buttons not listed here are named backbutton. For example, LanguageBackButton gets a
            // button called LanguageBack, while OptionsBackButton gets one called backbutton.
            var names = new Dictionary<string, string>
            {
                { "LanguageBackButton", "LanguageBack" }, { "CreditsBackButton", "creditsCloseButton" },
                { "CreditsBackButtonToFitout", "creditsCloseButton" },
            };
            // Dictionary enumeration order is not a documented guarantee, so code should not rely
            // on the order in which these panels are created.
            foreach (var pair in backs)
            {
                string buttonName;
                if (!names.TryGetValue(pair.Key, out buttonName)) buttonName = "backbutton";
                // Going through P, a back panel that an earlier section already made gets this
                // button added, not a second panel.
                B(P(pair.Key), buttonName, pair.Value, "BACK");
            }
        }

        // The other panels the code shows and hides by name (DATA §6), each a PanelMover.
        static readonly string[] plainPanels =
        {
            "AchievementRewardPanel", "AchievementUnlockedBanner", "AchievementsInfoPanel", "AchievementsPanel",
            "AdRemovalConfirmPanel", "AdRemovalPopup", "BallModeHighScorePanel", "BallModeScorePanel", "BlueBackdrop",
            "BonusCoinContinueButtons", "BonusXPDisplayAmount", "BouncingBallController", "CameraFlashPanel",
            "CarouselEventDrop", "CarouselSharePanel", "CharacterCreditsPanel", "CharacterDetailButtons",
            "CharacterSelectButtons", "CharacterSelectName", "CharacterSelectionWorldBanner", "CoinBackdrop",
            "CoinDoublerInfoPanel", "Container", "ContinueQuestProgressBanner", "DailyMissionCompleteButtons",
            "DailyMissionDebugButtons", "DailyMissionDetailPanel", "DailyMissionFailedButtons", "DailyMissionProgressBanner",
            "DailyMissionsCompleteBanner", "DailyMissionsFailScreen", "DailyMissionsInfoPanel", "DailyMissionsOfflinePopup",
            "DailyMissionsPanel", "DailyMissionsSecretCharacterBanner", "DailyMissionsTicketImageBanner",
            "DailyMissionsUnlockCharacterBanner", "DailyMissionsWinPrizeBanner", "DailyRewardPanel", "darkDrop",
            "darkDropAds", "darkDropTickets", "DeathPolaroidBanner", "Fullscreen DeathPolaroidBanner", "DebugCoinsPanel",
            "DebugOptionsPanel", "DebugStatusPanel", "DebugTicketsPanel", "DebugTimePanel", "DebugXpPanel",
            "DevConsolePanel", "DevErrorPanel", "DifficultyDetailPanel", "DifficultyInfoPanel", "EndOfGame LevelUpPanel",
            "fakeAdBackdrop", "fakeAdPanel", "FireModePanel", "FreeGiftActivator", "FreeGiftMoney", "FreeTicketMoney",
            "GameOverBuyTheTry_0", "GameOverBuyTheTry_1", "GameOverBuyTheTry_2", "GetMoreCoinsPanel", "GoldPrizeButtons",
            "InfoPanelBackButton", "ItemSelectBackButton", "ItemSelectFromBoostBackButton", "ItemSelectPanelButtons",
            "ItemSelectPanelName", "LeaderboardErrorPanel", "LeaderboardInfoPanel",
            "LeaderboardPanel", "LevelProgressBanner", "LevelUpLozenge", "LocalNotificationsPanel", "MoreGamesPanel",
            "NewPilotInfoPanel", "NotEnoughCoinsPanel", "NotEnoughTicketsPanel", "OrangeBackdrop", 
            "PrizeButtons", "PrizeChoiceButtons", "PurchaseErrorPanel", "PurchaseTicketsErrorPanel", "PurpleBackdrop",
            "PurpleBackdrop2", "PurpleBackdropTransparent", "QuitConfirmationPanel", "RedeemAlreadyClaimed",
            "RedeemErrorPanel", "RedeemSuccessPanel", "RestoreErrorPanel", "RestoreSuccessPanel", "SaveSpaceErrorPanel",
            "SecretUnlockBanner", "ShareErrorPanel", "ShareSpaceErrorPanel", "supportDarkDrop", "SupportDataErrorPanel",
            "SupportDataPanel", "SupportDataSentPanel", "TapGoldPilot", "TicketDoublerInfoPanel",
            "UnappliedVideoOptionsPanel", "UnlockDisplayButtons", "VideoOptions", 
        };

        /// <summary>
        /// Creates every listed name not made yet, with no title or buttons. Names that earlier
        /// sections built keep their content, such as QuitConfirmationPanel with its YES and NO
        /// buttons.
        /// </summary>
        static void Plain()
        {
            foreach (string name in plainPanels) P(name);
            // The ball's panels cancel their move-in unless ball mode is on.
            foreach (string name in new[] { "BouncingBallController", "BallModeScorePanel", "BallModeHighScorePanel" })
                P(name).gameObject.AddComponent<BallModeTooltip>();
        }
    }
}
